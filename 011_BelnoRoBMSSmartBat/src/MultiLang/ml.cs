#region Using directives

using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

#endregion

namespace MultiLang
{
    ///
    /// Internal 'ml' helper class for more convenient access to multi-language support.
    ///

    class ml
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;

        /// 
        /// Enumerate all supported language.
        /// 

        static public string[] SupportedCultures = new string[] { "de", "nl", "en-US", "zh-CN" };

        static ml()
        {
            RootNamespace = "BelnoRo.BMS.SmartBat";

            // With an empty root namespace the base name would start with a dot, so the plain name
            // is used instead.
            if (RootNamespace.Length > 0)
            {
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else
            {
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }
        /// 
        /// Allow to TEMPORARY change the UI culture of the current thread.
        /// 


        static public void ml_UseCulture(CultureInfo ci)
        {
            // Only the calling thread is affected, and the culture stays in place until it is set
            // again.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// 
        /// Return the localized version of the string with the given ID.
        /// 

        static public string ml_string(int StringID, string Text)
        {
            // The Text argument is ignored; only the resource with this ID is returned.
            return ml_resource(StringID);
        }

        /// 
        /// Return the localized resource string with the given ID.
        /// 

        static public string ml_resource(int StringID)
        {
            // The key is the ID with a leading underscore, so ID 42 looks up resource "_42"; the
            // lookup uses the current thread's UI culture.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}//ml
