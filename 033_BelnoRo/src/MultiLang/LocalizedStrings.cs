/*
 * Returns translated strings by numeric ID from one ResourceManager, built in the static
 * constructor over resources embedded in the executing assembly. Lookups use the calling thread's
 * UI culture, which ml_UseCulture sets.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    class LocalizedStrings
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;

        public static string[] SupportedCultures = new string[] { "de", "nl", "en-US", "zh-CN" };

        static LocalizedStrings()
        {
            RootNamespace = @"BelnoRo.Measurements.StopMeasurement";
            // RootNamespace is a non-empty literal, so this branch builds the base name
            // BelnoRo.Measurements.StopMeasurement.MultiLang.
            if (RootNamespace.Length > 0)
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static String ml_string(int StringID, String Text)
        {
            return ml_resource(StringID);
        }

        public static String ml_resource(int StringID)
        {
            // Keys are the ID prefixed with an underscore, e.g. ID 12 reads resource "_12".
            return ResMgr.GetString("_" + StringID.ToString());
        }

    }
}
