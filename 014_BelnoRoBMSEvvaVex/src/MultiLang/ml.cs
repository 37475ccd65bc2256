/*
 * Looks up localized strings by numeric ID, using the key underscore plus the number, so ID 12
 * reads "_12". The lookup uses the calling thread's UI culture, which ml_UseCulture sets for the
 * current thread only.
 */
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Globalization;

namespace MultiLang
{
    internal class ml
    {
        public static string[] SupportedCultures;
        private static string RootNamespace;
        private static ResourceManager ResMgr;

        static ml()
        {
            RootNamespace = "BelnoRo.BMS.EvvaVex";
            SupportedCultures = new string[]
            {
                "de",
                "nl",
                "en-US",
                "zh-CN"
            };
            if (RootNamespace.Length > 0)
            {
                // The base name is the root namespace plus ".MultiLang"; the bare name is used
                // only when the namespace is empty.
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
                return;
            }
            ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            string res = ResMgr.GetString("_" + StringID.ToString());
			return res;
        }
    }
}
