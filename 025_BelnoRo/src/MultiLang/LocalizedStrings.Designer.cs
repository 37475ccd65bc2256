namespace MultiLang
{
    using System.Reflection;
    using System.Threading;
    using System.Globalization;
    using System.Resources;

    internal class LocalizedStrings
    {
        private static string RootNamespace;
        private static System.Resources.ResourceManager ResMgr;
        public static string[] SupportedCultures = new string[] { "de", "nl", "en-US", "zh-CN" };

        static LocalizedStrings()
        {
            RootNamespace = "BelnoRo.Measurements.ConstantResistanceMeasurement";
            if ((RootNamespace.Length > 0))
              ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
            else
              ResMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
        }

        public static void ml_UseCulture(System.Globalization.CultureInfo ci)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
