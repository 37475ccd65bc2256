namespace BelnoRo.BMS.Briletec {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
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
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.BMS.Briletec.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes les
        ///   recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        
        public static string AbsoluteStateOfCharge {
            get {
                return ResourceManager.GetString("AbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        public static string AdvicedChargeCurrent {
            get {
                return ResourceManager.GetString("AdvicedChargeCurrent", resourceCulture);
            }
        }
        
        public static string AdvicedChargeVoltage {
            get {
                return ResourceManager.GetString("AdvicedChargeVoltage", resourceCulture);
            }
        }
        
        public static string AverageCurrent {
            get {
                return ResourceManager.GetString("AverageCurrent", resourceCulture);
            }
        }
        
        public static string AverageRuntimeTillEmpty {
            get {
                return ResourceManager.GetString("AverageRuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string AverageTimeToEmpty {
            get {
                return ResourceManager.GetString("AverageTimeToEmpty", resourceCulture);
            }
        }
        
        public static string AverageTimeToFull {
            get {
                return ResourceManager.GetString("AverageTimeToFull", resourceCulture);
            }
        }
        
        public static string BatteryCutOffVoltage {
            get {
                return ResourceManager.GetString("BatteryCutOffVoltage", resourceCulture);
            }
        }
        
        public static string BatteryEmptyVoltage {
            get {
                return ResourceManager.GetString("BatteryEmptyVoltage", resourceCulture);
            }
        }
        
        public static string BatteryFullVoltage {
            get {
                return ResourceManager.GetString("BatteryFullVoltage", resourceCulture);
            }
        }
        
        public static string BatteryLowVoltageCutOffReset {
            get {
                return ResourceManager.GetString("BatteryLowVoltageCutOffReset", resourceCulture);
            }
        }
        
        public static string BatteryMode {
            get {
                return ResourceManager.GetString("BatteryMode", resourceCulture);
            }
        }
        
        public static string BMSProtocol {
            get {
                return ResourceManager.GetString("BMSProtocol", resourceCulture);
            }
        }
        
        public static string BMSVersion {
            get {
                return ResourceManager.GetString("BMSVersion", resourceCulture);
            }
        }
        
        public static string catPrintSettings {
            get {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        public static string ChargeOverloadCurrentCutOff {
            get {
                return ResourceManager.GetString("ChargeOverloadCurrentCutOff", resourceCulture);
            }
        }
        
        public static string ChargeOverVoltageCutOffVoltageReset {
            get {
                return ResourceManager.GetString("ChargeOverVoltageCutOffVoltageReset", resourceCulture);
            }
        }
        
        public static string ChargeOverVoltageCutOffVoltageSet {
            get {
                return ResourceManager.GetString("ChargeOverVoltageCutOffVoltageSet", resourceCulture);
            }
        }
        
        public static string code5A {
            get {
                return ResourceManager.GetString("code5A", resourceCulture);
            }
        }
        
        public static string codeA5 {
            get {
                return ResourceManager.GetString("codeA5", resourceCulture);
            }
        }
        
        public static string codeA7 {
            get {
                return ResourceManager.GetString("codeA7", resourceCulture);
            }
        }
        
        public static string codeAA {
            get {
                return ResourceManager.GetString("codeAA", resourceCulture);
            }
        }
        
        public static string codeB1 {
            get {
                return ResourceManager.GetString("codeB1", resourceCulture);
            }
        }
        
        public static string codeB2 {
            get {
                return ResourceManager.GetString("codeB2", resourceCulture);
            }
        }
        
        public static string codeB3 {
            get {
                return ResourceManager.GetString("codeB3", resourceCulture);
            }
        }
        
        public static string codeB4 {
            get {
                return ResourceManager.GetString("codeB4", resourceCulture);
            }
        }
        
        public static string codeFF {
            get {
                return ResourceManager.GetString("codeFF", resourceCulture);
            }
        }
        
        public static string Current {
            get {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }
        
        public static string CycleCount {
            get {
                return ResourceManager.GetString("CycleCount", resourceCulture);
            }
        }
        
        public static string descPrintBatteryEmptyVoltage {
            get {
                return ResourceManager.GetString("descPrintBatteryEmptyVoltage", resourceCulture);
            }
        }
        
        public static string descPrintBatteryFullVoltage {
            get {
                return ResourceManager.GetString("descPrintBatteryFullVoltage", resourceCulture);
            }
        }
        
        public static string descPrintCurrent {
            get {
                return ResourceManager.GetString("descPrintCurrent", resourceCulture);
            }
        }
        
        public static string descPrintCycleCount {
            get {
                return ResourceManager.GetString("descPrintCycleCount", resourceCulture);
            }
        }
        
        public static string descPrintFullChargedCapacity {
            get {
                return ResourceManager.GetString("descPrintFullChargedCapacity", resourceCulture);
            }
        }
        
        public static string descPrintLast10CutOffReasons {
            get {
                return ResourceManager.GetString("descPrintLast10CutOffReasons", resourceCulture);
            }
        }
        
        public static string descPrintLastCutOffReason {
            get {
                return ResourceManager.GetString("descPrintLastCutOffReason", resourceCulture);
            }
        }
        
        public static string descPrintNumberOfChargeEvents {
            get {
                return ResourceManager.GetString("descPrintNumberOfChargeEvents", resourceCulture);
            }
        }
        
        public static string descPrintReadInput {
            get {
                return ResourceManager.GetString("descPrintReadInput", resourceCulture);
            }
        }
        
        public static string descPrintRemainingCapacity {
            get {
                return ResourceManager.GetString("descPrintRemainingCapacity", resourceCulture);
            }
        }
        
        public static string descPrintTemperature {
            get {
                return ResourceManager.GetString("descPrintTemperature", resourceCulture);
            }
        }
        
        public static string descPrintVoltage {
            get {
                return ResourceManager.GetString("descPrintVoltage", resourceCulture);
            }
        }
        
        public static string DesignedCapacityAh {
            get {
                return ResourceManager.GetString("DesignedCapacityAh", resourceCulture);
            }
        }
        
        public static string DesignedVoltage {
            get {
                return ResourceManager.GetString("DesignedVoltage", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string DischargeOverloadCurrentCutOffReset {
            get {
                return ResourceManager.GetString("DischargeOverloadCurrentCutOffReset", resourceCulture);
            }
        }
        
        public static string DischargeOverloadCurrentCutOffSet {
            get {
                return ResourceManager.GetString("DischargeOverloadCurrentCutOffSet", resourceCulture);
            }
        }
        
        public static string FiwmareVersion {
            get {
                return ResourceManager.GetString("FiwmareVersion", resourceCulture);
            }
        }
        
        public static string FullChargedCapacityAh {
            get {
                return ResourceManager.GetString("FullChargedCapacityAh", resourceCulture);
            }
        }
        
        public static string Last10CutOffReasons {
            get {
                return ResourceManager.GetString("Last10CutOffReasons", resourceCulture);
            }
        }
        
        public static string LastCutOffReason {
            get {
                return ResourceManager.GetString("LastCutOffReason", resourceCulture);
            }
        }
        
        public static string ManufacturerAccess {
            get {
                return ResourceManager.GetString("ManufacturerAccess", resourceCulture);
            }
        }
        
        public static string ManufacturerDate {
            get {
                return ResourceManager.GetString("ManufacturerDate", resourceCulture);
            }
        }
        
        public static string ManufacturerName {
            get {
                return ResourceManager.GetString("ManufacturerName", resourceCulture);
            }
        }
        
        public static string MinutesTillEmpty {
            get {
                return ResourceManager.GetString("MinutesTillEmpty", resourceCulture);
            }
        }
        
        public static string MinutesTillFull {
            get {
                return ResourceManager.GetString("MinutesTillFull", resourceCulture);
            }
        }
        
        public static string namePrintBatteryEmptyVoltage {
            get {
                return ResourceManager.GetString("namePrintBatteryEmptyVoltage", resourceCulture);
            }
        }
        
        public static string namePrintBatteryFullVoltage {
            get {
                return ResourceManager.GetString("namePrintBatteryFullVoltage", resourceCulture);
            }
        }
        
        public static string namePrintCurrent {
            get {
                return ResourceManager.GetString("namePrintCurrent", resourceCulture);
            }
        }
        
        public static string namePrintCycleCount {
            get {
                return ResourceManager.GetString("namePrintCycleCount", resourceCulture);
            }
        }
        
        public static string namePrintFullChargedCapacity {
            get {
                return ResourceManager.GetString("namePrintFullChargedCapacity", resourceCulture);
            }
        }
        
        public static string namePrintLast10CutOffReasons {
            get {
                return ResourceManager.GetString("namePrintLast10CutOffReasons", resourceCulture);
            }
        }
        
        public static string namePrintLastCutOffReason {
            get {
                return ResourceManager.GetString("namePrintLastCutOffReason", resourceCulture);
            }
        }
        
        public static string namePrintNumberOfChargeEvents {
            get {
                return ResourceManager.GetString("namePrintNumberOfChargeEvents", resourceCulture);
            }
        }
        
        public static string namePrintReadInput {
            get {
                return ResourceManager.GetString("namePrintReadInput", resourceCulture);
            }
        }
        
        public static string namePrintRemainingCapacity {
            get {
                return ResourceManager.GetString("namePrintRemainingCapacity", resourceCulture);
            }
        }
        
        public static string namePrintTemperature {
            get {
                return ResourceManager.GetString("namePrintTemperature", resourceCulture);
            }
        }
        
        public static string namePrintVoltage {
            get {
                return ResourceManager.GetString("namePrintVoltage", resourceCulture);
            }
        }
        
        public static string nodeName {
            get {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        public static string NumberOfChargeEvent {
            get {
                return ResourceManager.GetString("NumberOfChargeEvent", resourceCulture);
            }
        }
        
        public static string OverTemperatureCutOffReset {
            get {
                return ResourceManager.GetString("OverTemperatureCutOffReset", resourceCulture);
            }
        }
        
        public static string OverTemperatureCutOffSet {
            get {
                return ResourceManager.GetString("OverTemperatureCutOffSet", resourceCulture);
            }
        }
        
        public static string ProtocolVersion {
            get {
                return ResourceManager.GetString("ProtocolVersion", resourceCulture);
            }
        }
        
        public static string ReadInput {
            get {
                return ResourceManager.GetString("ReadInput", resourceCulture);
            }
        }
        
        public static string RelativeStateOfCharge {
            get {
                return ResourceManager.GetString("RelativeStateOfCharge", resourceCulture);
            }
        }
        
        public static string RemainingCapacityAh {
            get {
                return ResourceManager.GetString("RemainingCapacityAh", resourceCulture);
            }
        }
        
        public static string RemainingCapacityAlarm {
            get {
                return ResourceManager.GetString("RemainingCapacityAlarm", resourceCulture);
            }
        }
        
        public static string RemainingTimeAlarm {
            get {
                return ResourceManager.GetString("RemainingTimeAlarm", resourceCulture);
            }
        }
        
        public static string RuntimeTillEmpty {
            get {
                return ResourceManager.GetString("RuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string SerialNum {
            get {
                return ResourceManager.GetString("SerialNum", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string SupportsPEC {
            get {
                return ResourceManager.GetString("SupportsPEC", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Voltage {
            get {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }
    }
}
