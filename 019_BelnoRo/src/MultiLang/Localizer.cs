namespace MultiLang
{
    /// <summary>
    /// Resolves localized strings from the MultiLang resources embedded in this assembly; lookups
    /// use the calling thread's current UI culture.
    /// </summary>
    class Localizer
    {
        // Description: This file is one of the tools that supports multilanguage

        // Procedures
        //      ml_UseCulture: Sets the UI culture used for the string lookup
        //      ml_String: Returns the string related to its StringID and the current culture
        //      ml_resource: Returns the resource related to its StringID

        static private string RootNamespace;

        static private System.Resources.ResourceManager ResMgr;
        public static string[] SupportedCultures;

        static Localizer()
        {
            RootNamespace = "BelnoRo.Devices.DemoAnalyzer";
            SupportedCultures = new[] { "en-US" };

            // RootNamespace is a constant here, so only the first branch runs; the resource base
            // name must match the namespace the resources were embedded under.
            if (RootNamespace.Length > 0)
            {
                ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
            }
            else
            {
                ResMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
            }
        }

        /// <summary>
        /// Affects only the calling thread; other threads keep their own UI culture for lookups.
        /// </summary>
        static public void ml_UseCulture(System.Globalization.CultureInfo ci)
        {
            // set the CurrentUICulture to what user wants
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }


        // =======================================================
        //  ml_String()
        // 
        //  RETURNS:
        //      The text string corresponding to StringID and the current UI culture.
        // 
        // Purpose: 
        //   Main function for all localized texts in the app
        // =======================================================
        static public string ml_string(int StringID, string Text)
        {
            // The Text argument is ignored; the result depends only on StringID and the current UI
            // culture.
            return ml_resource(StringID);
        }


        // =======================================================
        //  ml_resource()
        // 
        // Return resource(key) 
        // ========================================================
        static public string ml_resource(int StringID)
        {
            // Resource keys are the ID prefixed with an underscore, so ID 12 looks up "_12"; a
            // missing key yields null.
            return ResMgr.GetString("_" + StringID);
        }
    }
}
