using System.Threading;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace BelnoRo.BMS.Briletec
{
    //*** MultiLang - START code [version SF191109_x64.] (DO NOT EDIT) ***

    class ml
    {
        private static string RootNamespace;
        private static System.Resources.ResourceManager ResMgr;

        public static string[] SupportedCultures = new string[] {"en-US", "de", "nl", "zh-CN"};
        
        //-------------------------
        static ml()
        {
            RootNamespace = "BelnoRo.BMS.Briletec";

            if (RootNamespace.Length > 0)
              ResMgr = new System.Resources.ResourceManager(RootNamespace+".MultiLang", Assembly.GetExecutingAssembly());
            else
              ResMgr = new System.Resources.ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        //-------------------------
        public static void ml_UseCulture(System.Globalization.CultureInfo ci)
        {
          Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, string Text)
        {
          return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
          return ResMgr.GetString("_"+StringID.ToString());
        }
    }
}
/*MULTILANG_EXTEND_OBJECTS
ml:string,resource
MULTILANG_EXTEND_FORMS
MessageBox.Show
*/
/*<AUTO_UPDATED>e1aaa7ef0b3141a0cd665d062959e61c</AUTO_UPDATED>*/
//*** MultiLang - END ***
