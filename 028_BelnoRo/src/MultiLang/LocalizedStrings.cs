/*
 * Looks up translated strings by numeric ID from resources embedded in the executing assembly,
 * using the current thread's UI culture.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MultiLang
{
    internal class LocalizedStrings
    {
        private static string RootNamespace;

        private static ResourceManager ResMgr;

        public static string[] SupportedCultures;

        static LocalizedStrings()
        {
            LocalizedStrings.RootNamespace = "BelnoRo.Measurements.ImpedanceMeasurement";
            LocalizedStrings.SupportedCultures = new string[4]
            {
        "de",
        "nl",
        "en-US",
        "zh-CN"
            };
            if (LocalizedStrings.RootNamespace.Length > 0)
            {
                // The base name is the root namespace plus ".MultiLang", so the embedded resources
                // must be named to match.
                LocalizedStrings.ResMgr = new ResourceManager(LocalizedStrings.RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else
            {
                LocalizedStrings.ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            // GetString without a culture argument uses the thread's UI culture, so this changes
            // later lookups on the calling thread only.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            // The result depends only on StringID; Text has no effect on it.
            return LocalizedStrings.ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // Keys are the ID prefixed with an underscore, so 42 becomes "_42"; a missing key
            // gives null.
            return LocalizedStrings.ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
