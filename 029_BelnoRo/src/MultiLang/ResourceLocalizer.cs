/*
 * Looks up localized strings by numeric ID from the MultiLang resources of the executing assembly,
 * prefixed with the root namespace when one is set. The calling thread's UI culture, settable
 * through ml_UseCulture, chooses the language, and ml_string ignores its text argument.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace MultiLang
{
    internal class ResourceLocalizer
    {
        public static string[]         SupportedCultures = { "de", "nl", "en-US", "zh-CN" };

        private static string          RootNamespace     = "BelnoRo.Measurements.SingleDynamicLoad";

        private static ResourceManager ResMgr;

        static ResourceLocalizer()   // static constructor is called exactly once, before the type is first used
        {
            if (RootNamespace.Length > 0)  ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else                           ResMgr = new ResourceManager("MultiLang",                  Assembly.GetExecutingAssembly());
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // An ID maps to a resource name with a leading underscore, so 42 looks up "_42".
            return ResMgr.GetString("_" + StringID);
        }
    }
}
