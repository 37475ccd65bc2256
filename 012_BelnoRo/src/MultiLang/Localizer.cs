using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace MultiLang
{
    /// <summary>
    /// Looks up translated strings by their numeric id.
    /// </summary>
    class Localizer
    {
        /// <summary>
        /// Prefixed to ".MultiLang" to form the base name of the embedded resource that holds the
        /// numbered strings.
        /// </summary>
        private static string RootNamespace;
        private static ResourceManager ResMgr;
        public static string[] SupportedCultures = {"de", "nl", "en-US", "zh-CN"};

        static Localizer()
        {
            RootNamespace = "BelnoRo.BMS.TI_BQ2031H";
            
            // Here we are setting up the resource files to be ready to find the right strings
            if (RootNamespace.Length > 0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang",Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang",Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Sets only the calling thread's UI culture, so later lookups on other threads are
        /// unaffected.
        /// </summary>
        static public void ml_UseCulture(CultureInfo ci)
        {
            // Here is where we set the current locale
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Text is not used; the result comes only from the resource table.
        /// </summary>
        static public string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        static public string ml_resource(int StringID)
        {
            // Keys are the id with a leading underscore, so id 12 is looked up as "_12".
            return ResMgr.GetString("_" + StringID );
        }

    }
}
