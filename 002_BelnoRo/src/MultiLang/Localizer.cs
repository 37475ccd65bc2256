/*
 * Static lookup of localized strings from an embedded resource set, keyed by an underscore plus a
 * numeric ID and resolved for the current thread's UI culture.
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
        
        /// <summary>
        /// Not read by any lookup method here.
        /// </summary>
        public static string[] SupportedCultures = new string[]{
            "de", "nl", "en-US", "zh-CN" 
        };

        /// <summary>
        /// The root namespace is fixed, so the resource base name is always
        /// "BelnoRo.Backups.FileCopier.MultiLang".
        /// </summary>
        static Localizer()
        {
            RootNamespace = "BelnoRo.Backups.FileCopier";
            if (RootNamespace.Length > 0) {
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else {
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            // Only the calling thread's UI culture changes, and later lookups on that thread use
            // it.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        /// <summary>
        /// ID 12 looks up the key "_12"; a key with no entry gives null.
        /// </summary>
        public static string ml_resource(int StringID)
        {
            // Lookup up resource from file
            return ResMgr.GetString("_" + StringID);
        }        
    }
}
