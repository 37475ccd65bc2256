namespace BelnoRo.BMS.TI_BQ27000 {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie Ihre .ResX-Datei und führen dann ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.BMS.TI_BQ27000.Resource", typeof(Resource).Assembly);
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
        ///   Sucht eine lokalisierte Zeichenfolge, die AI ähnelt.
        /// </summary>
        public static string AI {
            get {
                return ResourceManager.GetString("AI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print-Einstellungen ähnelt.
        /// </summary>
        public static string catPrintSettings {
            get {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CSOC ähnelt.
        /// </summary>
        public static string CSOC {
            get {
                return ResourceManager.GetString("CSOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CTRL ähnelt.
        /// </summary>
        public static string CTRL {
            get {
                return ResourceManager.GetString("CTRL", resourceCulture);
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Flags/Register 1 ähnelt.
        /// </summary>
        public static string descPrintFlagsRegister1 {
            get {
                return ResourceManager.GetString("descPrintFlagsRegister1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Remaining Capacity ähnelt.
        /// </summary>
        public static string descPrintNAC {
            get {
                return ResourceManager.GetString("descPrintNAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Average Current ähnelt.
        /// </summary>
        public static string DescriptionPrintAI {
            get {
                return ResourceManager.GetString("DescriptionPrintAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Cycle Count ähnelt.
        /// </summary>
        public static string DescriptionPrintCYCT {
            get {
                return ResourceManager.GetString("DescriptionPrintCYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print RSOC ähnelt.
        /// </summary>
        public static string DescriptionPrintRSOC {
            get {
                return ResourceManager.GetString("DescriptionPrintRSOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Temperature ähnelt.
        /// </summary>
        public static string DescriptionPrintTemp {
            get {
                return ResourceManager.GetString("DescriptionPrintTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Voltage ähnelt.
        /// </summary>
        public static string DescriptionPrintVoltage {
            get {
                return ResourceManager.GetString("DescriptionPrintVoltage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Flags ähnelt.
        /// </summary>
        public static string FLAGS {
            get {
                return ResourceManager.GetString("FLAGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MODE ähnelt.
        /// </summary>
        public static string MODE {
            get {
                return ResourceManager.GetString("MODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NAC ähnelt.
        /// </summary>
        public static string NAC {
            get {
                return ResourceManager.GetString("NAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Average Current ähnelt.
        /// </summary>
        public static string NamePrintAI {
            get {
                return ResourceManager.GetString("NamePrintAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Battery ID ähnelt.
        /// </summary>
        public static string namePrintBatteryID {
            get {
                return ResourceManager.GetString("namePrintBatteryID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Cycle Count ähnelt.
        /// </summary>
        public static string NamePrintCYCT {
            get {
                return ResourceManager.GetString("NamePrintCYCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print FLAGS Register (0x08) ähnelt.
        /// </summary>
        public static string namePrintFlagsRegister {
            get {
                return ResourceManager.GetString("namePrintFlagsRegister", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Remaining Capacity ähnelt.
        /// </summary>
        public static string namePrintNAC {
            get {
                return ResourceManager.GetString("namePrintNAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print RSOC ähnelt.
        /// </summary>
        public static string NamePrintRSOC {
            get {
                return ResourceManager.GetString("NamePrintRSOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Battery temperature ähnelt.
        /// </summary>
        public static string NamePrintTemp {
            get {
                return ResourceManager.GetString("NamePrintTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Print Battery Voltage ähnelt.
        /// </summary>
        public static string NamePrintVoltage {
            get {
                return ResourceManager.GetString("NamePrintVoltage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die TI BQ27000 ähnelt.
        /// </summary>
        public static string nodeName {
            get {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die RSOC ähnelt.
        /// </summary>
        public static string RSOC {
            get {
                return ResourceManager.GetString("RSOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die TEMP ähnelt.
        /// </summary>
        public static string TEMP {
            get {
                return ResourceManager.GetString("TEMP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die VOLT ähnelt.
        /// </summary>
        public static string VOLT {
            get {
                return ResourceManager.GetString("VOLT", resourceCulture);
            }
        }
    }
}
