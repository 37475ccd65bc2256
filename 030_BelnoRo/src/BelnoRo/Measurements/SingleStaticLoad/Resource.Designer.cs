namespace BelnoRo.Measurements.SingleStaticLoad {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BelnoRo.Measurements.SingleStaticLoad.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Constant_Power {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Constant_Power", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal resistance at {0:0.0} A: {1:0.000} Ω (max. {2:0.000} Ω)..
        /// </summary>
        public static string FinishedInternalResistance {
            get {
                return ResourceManager.GetString("FinishedInternalResistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impedance (max. {0} Ω).
        /// </summary>
        public static string Impedance {
            get {
                return ResourceManager.GetString("Impedance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Constant current discharge that measures the internal resistance at 10, 65, 75 and 85 % of the rated capacity..
        /// </summary>
        public static string PluginDescription {
            get {
                return ResourceManager.GetString("PluginDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Constant Current with Resistance.
        /// </summary>
        public static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
    }
}
