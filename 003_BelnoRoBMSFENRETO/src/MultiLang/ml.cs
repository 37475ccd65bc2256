using System;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace MultiLang
{
    /// <summary>
    /// Class for managing the language specific resources
    /// </summary>
    class ml
    {

        /// <summary>
        /// Combined with ".MultiLang" to form the embedded resource base name.
        /// </summary>
        private static String RootNamespace;    // Namespace of our applications
        private static ResourceManager ResMgr;  // Resourcemanager to get the multilang strings
        /// <summary>
        /// Cultures offered to the user; any other culture falls back through the resource
        /// manager's parent chain.
        /// </summary>
        public static String[] SupportedCultures = { "de", "nl", "en-US", "zh-CN"};

        static ml()
        {
            RootNamespace = "BelnoRo.BMS.FENRETO";
            if (RootNamespace.Length > 0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }


        /// <summary>
        /// Activate user culture at run-time
        /// </summary>
        /// <param name="ci">CultureInfo</param>
        public static void ml_UseCulture(CultureInfo ci)
        {
            // Affects only the calling thread, so strings fetched on other threads keep their own
            // culture.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// The Text argument is ignored; a missing ID yields null, not this text.
        /// </summary>
        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        /// <summary>
        /// Get the string resource for a given ID, return null if not found
        /// </summary>
        /// <param name="StringID"></param>
        /// <returns>Multilang string</returns>
        public static string ml_resource(int StringID)
        {
            // Resource keys are the ID with a leading underscore, e.g. 42 looks up "_42".
            return ResMgr.GetString("_" + StringID.ToString());
        }

    }
}
