using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;


namespace MultiLang
{
     /// <summary>
     /// Multi-Language object, manages the resource access and provides methods to set the language.
     /// RootNameSpaceLocation: namespace.ResourceFileName
     /// The current resourcefile is namespace.RootNameSpace.MultiLang.resx
     /// The first parameter is the location of the root namespace; the second the name of the executing assembly
     /// </summary>
     internal class MultiLangResources
     {
          /// <summary>
          /// The root namespace
          /// </summary>
          private static string RootNamespace;
          /// <summary>
          /// The localized resource manager
          /// </summary>
          private static ResourceManager ResMgr;

          /// <summary>
          /// The languages currently supported.
          /// This can be used to test the local language support of the current machine.
          /// This approach could also edited by xml files (->resx extra culture)
          /// </summary>
          public static string[] SupportedCultures = new string[]{ "de" , "nl", "en-US", "zh-CN" };

          /// <summary>
          /// Static constructor. Stores the application namespace in the constructor.
          /// Wenn the namespace is empty the resource file is located directly in the 
          /// executables folder. </summary>
          static MultiLangResources()
          {
               // The namespace is fixed here, so the base name built below always starts with this
               // assembly's default namespace.
               RootNamespace = "BelnoRo.Measurements.DelayMeasurement";

               // RootNamespace is assigned a non-empty literal just above, so only the namespace
               // branch runs.
               if (RootNamespace.Length > 0)
               // use namespace name to locate multilang resource
               {
                    // The base name must match the embedded resource name "namespace.MultiLang"; a
                    // mismatch only shows when GetString throws MissingManifestResourceException.
                    ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
               }
               else
               // look for resources in the executable folder
               {
                    ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
               }
          }

          /// <summary>
          /// The core method to set a string in the current CultureInfo
          /// Provide the desired CultureInfo as string to this method and it will delegate
          /// the the call to the CurrentUICulture
          /// </summary>
          /// <param name="ci">Specific culture info string, e.g. en-GB</param>
          public static void ml_UseCulture(CultureInfo ci)
          {
               // This sets the UI culture of the calling thread only, so lookups from other
               // threads keep their own culture.
               Thread.CurrentThread.CurrentUICulture = ci;
          }



          /// <summary>
          /// Gets the localized string from the current resource
          /// </summary>
          /// <param name="StringID">string ID</param>
          /// <param name="Text">standard text</param>
          /// <returns>localized text if found, standard text otherwise</returns>
          public static string ml_string(int StringID, string Text)
          {
               // A missing key gives null from GetString, so the caller's default text is used;
               // for example, ID 12 with no "_12" entry returns Text unchanged.
               return ml_resource(StringID) ?? Text;
          }

          /// <summary>
          /// Gets the localized string from the current resource
          /// </summary>
          /// <param name="StringID">string ID</param>
          /// <returns>localized text if found, null otherwise</returns>
          public static string ml_resource(int StringID)
          {
               // Keys are stored with a leading underscore because resx names cannot begin with a
               // digit, so ID 12 looks up "_12".
               return ResMgr.GetString("_" + StringID.ToString());
          }



     }
}
