namespace BelnoRo.BMS.PrilaLix {
    using System;
    
    
    /// <summary>
    ///   A strongly typed resource class for the texts of Resource.resx that the code names.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager(ResourceStrings.ResourcePath, typeof(Resource).Assembly);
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
        ///   Looks up a localized string similar to Current [A].
        /// </summary>
        public static string AI {
            get {
                return ResourceManager.GetString("AI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cycle count.
        /// </summary>
        public static string CYCT {
            get {
                return ResourceManager.GetString("CYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remaining capacity [Ah].
        /// </summary>
        public static string NAC {
            get {
                return ResourceManager.GetString("NAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protanium PrilaLix.
        /// </summary>
        public static string nodeName {
            get {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relative state of charge [%].
        /// </summary>
        public static string RSOC {
            get {
                return ResourceManager.GetString("RSOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temperature [°C].
        /// </summary>
        public static string TEMP {
            get {
                return ResourceManager.GetString("TEMP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Voltage [V].
        /// </summary>
        public static string VOLT {
            get {
                return ResourceManager.GetString("VOLT", resourceCulture);
            }
        }
    }
}
