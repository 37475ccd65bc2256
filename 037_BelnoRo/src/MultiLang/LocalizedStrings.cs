/*
 * Looks up localized strings by numeric ID from a resource set embedded in the executing assembly,
 * under the current thread's UI culture.
 */
namespace MultiLang
{
    using System.Globalization;
    using System.Resources;
    using System.Threading;

    internal class LocalizedStrings
    {
        private static string RootNamespace;

        // Fields
        private static ResourceManager ResMgr;
        public static string[] SupportedCultures;

        // Methods
        static LocalizedStrings()
        {
            RootNamespace = "BelnoRo.StorageApi";
            SupportedCultures = new string[] { "en-US" };
            string name = "MultiLang";
            // RootNamespace is assigned just above, so the prefixed resource name
            // BelnoRo.StorageApi.MultiLang is the one built.
            if (RootNamespace.Length > 0)
            {
                ResMgr = new ResourceManager(RootNamespace + "." + name, System.Reflection.Assembly.GetExecutingAssembly());
            }
            else
            {
                ResMgr = new ResourceManager(name, System.Reflection.Assembly.GetExecutingAssembly());
            }
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            // Text is not used; the result comes only from the ID, e.g. 12 looks up key "_12", and
            // is null if that key is missing.
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
