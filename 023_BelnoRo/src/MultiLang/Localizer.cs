/*
 * Looks up localized strings by numeric ID from a resource set in the executing assembly. The set
 * is named after RootNamespace plus ".MultiLang", or just "MultiLang" when RootNamespace is empty.
 * The static constructor builds the ResourceManager once. Lookups follow the current thread's UI
 * culture, which ml_UseCulture sets.
 */
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace MultiLang
{
    internal class Localizer
    {

        static private string RootNamespace = "BelnoRo.Measurements.ConstantCurrentMeasurement";
        
        static Localizer()
        {
            if (RootNamespace.Length > 0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        static private ResourceManager ResMgr;

        public static string[] SupportedCultures = {"de", "nl", "en-US", "zh-CN"};


        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            // Text is not used, so the result comes only from the resource for StringID.
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // Resource keys are the ID with a leading underscore, so ID 12 looks up "_12".
            return ResMgr.GetString("_" + StringID);
        }

    }
}
