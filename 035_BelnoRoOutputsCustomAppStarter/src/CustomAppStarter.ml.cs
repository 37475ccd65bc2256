namespace BelnoRo.Outputs.CustomAppStarter
{
    /// <summary>
    /// Resolves message strings by numeric id. The base name is fixed when the static constructor
    /// runs, and lookups follow the current thread's UI culture.
    /// </summary>
    internal class ml //!CR MsgUnit=BelnoRo.Outputs.CustomAppStarter-di.msg, OutputLang=Auto
    { // ml = Multi-Language = MsgSys I

        private static string RootNamespace = "BelnoRo.Outputs.CustomAppStarter";

        private static System.Resources.ResourceManager ResMgr;

        /// <summary>
        /// List of all supported Cultures (Languages) of this application, Default first.
        /// </summary>
        public static string[] SupportedCultures =    //!CR OutputCultures culture1  
             new string[] { "de", "nl", "en-US", "zh-CN", };
        //!CR /OutputCultures


        static ml()
        {
            // With an empty root namespace, the embedded resource is expected at the assembly
            // root, as "MultiLang" without a prefix.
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
        /// Set application to specific culture.
        /// </summary>
        /// <param name="ci"></param>
        public static void ml_UseCulture(System.Globalization.CultureInfo ci)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }



        /// <summary>
        /// The Text argument is ignored. Only the id selects the string.
        /// </summary>
        public static string ml_string(int StringID, string Text)    //!CR UnchangeObsolete
        {
            return  ml_resource(StringID);
        }





        public static string ml_resource(int StringID)
        {
            // Keys are the id with an underscore prefix, so id 12 looks up "_12". A missing key
            // gives null from GetString.
            return  ResMgr.GetString("_" + StringID);
        }
    }
}
