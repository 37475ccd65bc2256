namespace BelnoRo.BMS.Galmetra {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.BMS.Galmetra.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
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
        ///   Sucht eine lokalisierte Zeichenfolge, die PrintSettings ähnelt.
        /// </summary>
        public static string catPrintSettings {
            get {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CYCT ähnelt.
        /// </summary>
        public static string CYCT {
            get {
                return ResourceManager.GetString("CYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Batteriezyklenanzahl ähnelt.
        /// </summary>
        public static string DescriptionPrintCYCT {
            get {
                return ResourceManager.GetString("DescriptionPrintCYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Akkuladungsverlust ähnelt.
        /// </summary>
        public static string DescriptionPrintFCC {
            get {
                return ResourceManager.GetString("DescriptionPrintFCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Firmware-Version ähnelt.
        /// </summary>
        public static string DescriptionPrintFW_Version {
            get {
                return ResourceManager.GetString("DescriptionPrintFW_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seriennummer ähnelt.
        /// </summary>
        public static string DescriptionPrintSNR {
            get {
                return ResourceManager.GetString("DescriptionPrintSNR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Funktionszustand (aktuelle Kapazität in Prozent gegenüber Nennkapazität) ähnelt.
        /// </summary>
        public static string DescriptionPrintSOH {
            get {
                return ResourceManager.GetString("DescriptionPrintSOH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FCC ähnelt.
        /// </summary>
        public static string FCC {
            get {
                return ResourceManager.GetString("FCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FW_Version ähnelt.
        /// </summary>
        public static string FW_Version {
            get {
                return ResourceManager.GetString("FW_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausgabe der Batterielidentifikation ähnelt.
        /// </summary>
        public static string namePrintBatteryID {
            get {
                return ResourceManager.GetString("namePrintBatteryID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Batteriezyklenanzahl ähnelt.
        /// </summary>
        public static string NamePrintCYCT {
            get {
                return ResourceManager.GetString("NamePrintCYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Akkuladungsverlust ähnelt.
        /// </summary>
        public static string NamePrintFCC {
            get {
                return ResourceManager.GetString("NamePrintFCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Firmware-Version ähnelt.
        /// </summary>
        public static string NamePrintFW_Version {
            get {
                return ResourceManager.GetString("NamePrintFW_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seriennummer ähnelt.
        /// </summary>
        public static string NamePrintSNR {
            get {
                return ResourceManager.GetString("NamePrintSNR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Funktionszustand (aktuelle Kapazität in Prozent gegenüber Nennkapazität) ähnelt.
        /// </summary>
        public static string NamePrintSOH {
            get {
                return ResourceManager.GetString("NamePrintSOH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Galmetra ähnelt.
        /// </summary>
        public static string nodeName {
            get {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SNR ähnelt.
        /// </summary>
        public static string SNR {
            get {
                return ResourceManager.GetString("SNR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SOH ähnelt.
        /// </summary>
        public static string SOH {
            get {
                return ResourceManager.GetString("SOH", resourceCulture);
            }
        }
    }
}
