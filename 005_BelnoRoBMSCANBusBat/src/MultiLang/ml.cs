namespace MultiLang
{
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Threading;

    /// <summary>
    /// This module provides easy access to the multilanguage string functionality
    /// </summary>
    internal class ml
    {
        private static readonly string RootNamespace;
        private static readonly ResourceManager ResMgr;
        public static string[] SupportedCultures;

        /// <summary>
        /// Initializes the <see cref="ml"/> class.
        /// </summary>
        static ml()
        {
            RootNamespace = "BelnoRo.BMS.CANBus_Bat";
            SupportedCultures = new[] { "de", "nl", "en-US", "zh-CN" };

            // The resource base name is the root namespace plus ".MultiLang", so changing
            // RootNamespace without renaming the embedded resource makes every lookup miss.
            if (RootNamespace.Length > 0) {
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            } else {
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }

        /// <summary>
        /// Uses the culture.
        /// </summary>
        /// <param name="ci">The ci.</param>
        public static void ml_UseCulture(CultureInfo ci)
        {
            // Only the calling thread's UI culture changes, so lookups made on other threads keep
            // their own culture.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// get the multilanguage string
        /// </summary>
        /// <param name="StringID">Numerical text ID</param>
        /// <param name="Text">The text (english), if the resource is not avaibale in the given language (this should not happen)</param>
        /// <returns>Multi language Text</returns>
        public static string ml_string(int StringID, string Text)
        {
            // The English Text argument is never used as a fallback; a missing resource key yields
            // whatever ResourceManager.GetString returns for it.
            return ml_resource(StringID);
        }

        /// <summary>
        /// Resources the specified string identifier.
        /// </summary>
        /// <param name="StringID">The string identifier.</param>
        /// <returns>a language dependent Resource</returns>
        public static string ml_resource(int StringID)
        {
            // Resource keys are the numeric ID prefixed with an underscore, for example ID 42 is
            // looked up as "_42".
            return ResMgr.GetString("_" + StringID);
        }
    }
}
