/*
 * Exposes localized strings for the plug-in's settings categories, names and descriptions through
 * static properties, each looking up a fixed key in one shared resource manager. The manager is
 * created the first time ResourceManager is read and is reused afterwards. Every string property
 * passes the Culture value to the lookup, so setting Culture changes which localization later
 * reads return. While Culture is null, lookups use the current thread's UI culture.
 */
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Outputs.CustomAppStarter.GUI;
using BelnoRo.Outputs.CustomAppStarter.Settings;

namespace BelnoRo.Outputs.CustomAppStarter
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        /// <summary>
        /// Cached manager that stays null until ResourceManager is first read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override for every lookup below; null leaves the choice to the current UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="このクラスを使用するツールから参照されます。")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the manager is built on first use rather than when the type
                // loads.
                if (resourceMan == null) {
                    // The base name must match the full name of the embedded resource in this
                    // assembly, otherwise the first GetString call throws
                    // MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("BelnoRo.Outputs.CustomAppStarter.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property reads the key of the same name; GetString returns null when neither the
        /// chosen culture nor the neutral fallback contains that key.
        /// </summary>
        public static string catAppSettings {
            get {
                return ResourceManager.GetString("catAppSettings", resourceCulture);
            }
        }
        
        public static string catCustomAppSettings {
            get {
                return ResourceManager.GetString("catCustomAppSettings", resourceCulture);
            }
        }

        public static string descAppArguments {
            get {
                return ResourceManager.GetString("descAppArguments", resourceCulture);
            }
        }
        
        public static string descAppName {
            get {
                return ResourceManager.GetString("descAppName", resourceCulture);
            }
        }
        
        public static string descAppPath {
            get {
                return ResourceManager.GetString("descAppPath", resourceCulture);
            }
        }
        
        public static string descCustomApps {
            get {
                return ResourceManager.GetString("descCustomApps", resourceCulture);
            }
        }
        
        public static string nameAppArguments {
            get {
                return ResourceManager.GetString("nameAppArguments", resourceCulture);
            }
        }
        
        public static string nameAppName {
            get {
                return ResourceManager.GetString("nameAppName", resourceCulture);
            }
        }
        
        public static string nameAppPath {
            get {
                return ResourceManager.GetString("nameAppPath", resourceCulture);
            }
        }
        
        public static string nameCustomApps {
            get {
                return ResourceManager.GetString("nameCustomApps", resourceCulture);
            }
        }
    }
}
