/*
 * Looks up localized strings by integer ID in the "BelnoRo.Installer.MultiLang" resources embedded
 * in the executing assembly.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    internal class Localizer
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;
        public static string[] SupportedCultures;

        static Localizer()
        {
            RootNamespace = "BelnoRo.Installer";
            SupportedCultures = new string[1] {"en-US"};
            if (RootNamespace.Length > 0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// ResourceManager.GetString uses the current UI culture, so this changes which translation
        /// later lookups return on this thread.
        /// </summary>
        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            // The Text argument is ignored, and the result comes only from the resource entry.
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // ID 42 reads key "_42", and a missing key gives null.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
