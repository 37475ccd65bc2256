using System;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace MultiLang
{
    internal class ml
    {
        private static String RootNamespace;
        private static System.Resources.ResourceManager ResMgr;
        public static String[] SupportedCultures = { "en-US", "nl", "de" };

        /// <summary>
        /// The resource base name is the root namespace plus ".MultiLang", so the embedded resource
        /// file must keep that name for lookups to resolve.
        /// </summary>
        static ml()
        {
            RootNamespace = "BelnoRo.BMS.FirmwareUpdateLibrary";
            if (RootNamespace.Length > 0)
                ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
            else
                ResMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Text is ignored; only StringID selects the string, so the passed text never acts as a
        /// fallback.
        /// </summary>
        public static string ml_string(int StringID, string Text)  // Gets the string of the current culture by StringID
        {
            return ml_resource(StringID);
        }
        public static string ml_resource(int StringID) // Gets the string of the current culture by StringID
        {
            // Keys are the ID prefixed with an underscore, e.g. ID 12 looks up "_12" in the
            // current UI culture.
            return ResMgr.GetString("_" + Convert.ToString(StringID));
        }


    }
}
