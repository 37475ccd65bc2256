namespace MultiLang
{
    /// <summary>
    /// Resolves UI strings from the embedded MultiLang resource table, keyed by designer ID, for
    /// the cultures listed below.
    /// </summary>
    internal class Localizer
    {
        static Localizer()
        {
            RootNamespace = "BelnoRo.Measurements.SingleStaticLoad";
            SupportedCultures = new string[] { "de", "nl", "en-US", "zh-CN" };
            // With an empty root namespace the resource base name is plain "MultiLang"; otherwise
            // it is prefixed, e.g. "BelnoRo.Measurements.SingleStaticLoad.MultiLang".
            if ((RootNamespace.Length > 0))
                ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
            else ResMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
        }

        private static string RootNamespace;
        private static System.Resources.ResourceManager ResMgr;

        //Set it to null when project does not implement some languages.
        public static string[] SupportedCultures;

        /// <summary>
        /// Set the CultureInformation for all UI-Elements.
        /// </summary>
        /// <param name="ci">CultureInformation for UI-Elements.</param>
        public static void ml_UseCulture(System.Globalization.CultureInfo ci)
        {
            // Only the calling thread changes; other threads keep their own UI culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Shortcut to get a UI-String via string table.
        /// </summary>
        /// <param name="StringID">Visualstudio-Designer-ID for UI-Element</param>
        /// <param name="Text">Fallback-Text</param>
        /// <returns>UI-String via string table or Fallback-Text</returns>
        public static string ml_string(int StringID, string Text)
        {
            // A missing key makes the lookup return null, so the caller's fallback text is used
            // instead.
            return ml_resource(StringID) ?? Text;
        }

        /// <summary>
        /// Shortcut to get a string via string table.
        /// </summary>
        /// <param name="StringID">Visualstudio-Designer-ID </param>
        /// <returns>String via string table</returns>
        public static string ml_resource(int StringID)
        {
            // Keys are the ID prefixed with an underscore, e.g. 42 becomes "_42".
            return ResMgr.GetString(("_" + StringID.ToString()));
        }
    }
}
