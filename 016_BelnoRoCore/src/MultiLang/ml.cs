/*
 * Looks up localized strings by numeric ID in the assembly's embedded resource set
 * BelnoRo.Core.MultiLang. The lookup uses the current thread's UI culture, which ml_UseCulture
 * sets.
 */
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;

namespace MultiLang
{
    internal class ml
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;

        public static string[] SupportedCultures = new string[1] { "en-US" };

        static ml()
        {
            RootNamespace = "BelnoRo.Core";
                                    // RootNamespace is assigned just above and is non-empty, so
                                    // the prefixed resource name is used.
                                    if(RootNamespace.Length>0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }
        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Text plays no part; the result is the resource lookup alone.
        /// </summary>
        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // ID 42 is looked up as key "_42"; GetString returns null when no resource has that
            // key.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
