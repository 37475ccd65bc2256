namespace BelnoRo.BMS.CANBus_Bat {
    #pragma warning disable 1591
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.BMS.CANBus_Bat.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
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
        
        public static string AlarmRegister1 {
            get {
                return ResourceManager.GetString("AlarmRegister1", resourceCulture);
            }
        }
        
        public static string AlarmRegister2 {
            get {
                return ResourceManager.GetString("AlarmRegister2", resourceCulture);
            }
        }
        
        public static string AlgorithmEnable {
            get {
                return ResourceManager.GetString("AlgorithmEnable", resourceCulture);
            }
        }
        
        public static string ArticleNumberBattery {
            get {
                return ResourceManager.GetString("ArticleNumberBattery", resourceCulture);
            }
        }
        
        public static string AverageCurrent {
            get {
                return ResourceManager.GetString("AverageCurrent", resourceCulture);
            }
        }
        
        public static string BoardTemperature {
            get {
                return ResourceManager.GetString("BoardTemperature", resourceCulture);
            }
        }
        
        public static string catPrintSettings {
            get {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        public static string CellMonitorAlarmRegister {
            get {
                return ResourceManager.GetString("CellMonitorAlarmRegister", resourceCulture);
            }
        }
        
        public static string ChargeStatus {
            get {
                return ResourceManager.GetString("ChargeStatus", resourceCulture);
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
        
        public static string descPrintAverageCurrent {
            get {
                return ResourceManager.GetString("descPrintAverageCurrent", resourceCulture);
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
        
        public static string descPrintStatus {
            get {
                return ResourceManager.GetString("descPrintStatus", resourceCulture);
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
        
        public static string DesignedCapacityWh {
            get {
                return ResourceManager.GetString("DesignedCapacityWh", resourceCulture);
            }
        }
        
        public static string DesignedVoltage {
            get {
                return ResourceManager.GetString("DesignedVoltage", resourceCulture);
            }
        }
        
        public static string DeviceChemistry {
            get {
                return ResourceManager.GetString("DeviceChemistry", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string FETStatus {
            get {
                return ResourceManager.GetString("FETStatus", resourceCulture);
            }
        }
        
        public static string FuelGaugeAlarmRegister {
            get {
                return ResourceManager.GetString("FuelGaugeAlarmRegister", resourceCulture);
            }
        }
        
        public static string FullChargedCapacityAh {
            get {
                return ResourceManager.GetString("FullChargedCapacityAh", resourceCulture);
            }
        }
        
        public static string FullChargedCapacityWh {
            get {
                return ResourceManager.GetString("FullChargedCapacityWh", resourceCulture);
            }
        }
        
        public static string HWVersion {
            get {
                return ResourceManager.GetString("HWVersion", resourceCulture);
            }
        }
        
        public static string LastDischargeAverage {
            get {
                return ResourceManager.GetString("LastDischargeAverage", resourceCulture);
            }
        }
        
        public static string LifetimeDeliveredAh {
            get {
                return ResourceManager.GetString("LifetimeDeliveredAh", resourceCulture);
            }
        }
        
        public static string LifetimeMaxCellVoltage {
            get {
                return ResourceManager.GetString("LifetimeMaxCellVoltage", resourceCulture);
            }
        }
        
        public static string LifetimeMaxChargeCurrent {
            get {
                return ResourceManager.GetString("LifetimeMaxChargeCurrent", resourceCulture);
            }
        }
        
        public static string LifetimeMaxDischargeCurrent {
            get {
                return ResourceManager.GetString("LifetimeMaxDischargeCurrent", resourceCulture);
            }
        }
        
        public static string LifetimeMaxPackVoltage {
            get {
                return ResourceManager.GetString("LifetimeMaxPackVoltage", resourceCulture);
            }
        }
        
        public static string LifetimeMaxPower {
            get {
                return ResourceManager.GetString("LifetimeMaxPower", resourceCulture);
            }
        }
        
        public static string LifetimeMaxTemperature {
            get {
                return ResourceManager.GetString("LifetimeMaxTemperature", resourceCulture);
            }
        }
        
        public static string LifetimeMinCellVoltage {
            get {
                return ResourceManager.GetString("LifetimeMinCellVoltage", resourceCulture);
            }
        }
        
        public static string LifetimeMinPackVoltage {
            get {
                return ResourceManager.GetString("LifetimeMinPackVoltage", resourceCulture);
            }
        }
        
        public static string LifetimeMinTemperature {
            get {
                return ResourceManager.GetString("LifetimeMinTemperature", resourceCulture);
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
        
        public static string MaxVoltage {
            get {
                return ResourceManager.GetString("MaxVoltage", resourceCulture);
            }
        }
        
        public static string MinVoltage {
            get {
                return ResourceManager.GetString("MinVoltage", resourceCulture);
            }
        }
        
        public static string namePrintAverageCurrent {
            get {
                return ResourceManager.GetString("namePrintAverageCurrent", resourceCulture);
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
        
        public static string namePrintStatus {
            get {
                return ResourceManager.GetString("namePrintStatus", resourceCulture);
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
        
        public static string PermanentDisableStatus {
            get {
                return ResourceManager.GetString("PermanentDisableStatus", resourceCulture);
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
        
        public static string RemainingCapacityWh {
            get {
                return ResourceManager.GetString("RemainingCapacityWh", resourceCulture);
            }
        }
        
        public static string SafetyStatus {
            get {
                return ResourceManager.GetString("SafetyStatus", resourceCulture);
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
        
        public static string StatusRegister1 {
            get {
                return ResourceManager.GetString("StatusRegister1", resourceCulture);
            }
        }
        
        public static string StatusRegister2 {
            get {
                return ResourceManager.GetString("StatusRegister2", resourceCulture);
            }
        }
        
        public static string SWVersion {
            get {
                return ResourceManager.GetString("SWVersion", resourceCulture);
            }
        }
        
        public static string SystemStatusRegister {
            get {
                return ResourceManager.GetString("SystemStatusRegister", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Temperature1 {
            get {
                return ResourceManager.GetString("Temperature1", resourceCulture);
            }
        }
        
        public static string Temperature2 {
            get {
                return ResourceManager.GetString("Temperature2", resourceCulture);
            }
        }
        
        public static string Temperature3 {
            get {
                return ResourceManager.GetString("Temperature3", resourceCulture);
            }
        }
        
        public static string Temperature4 {
            get {
                return ResourceManager.GetString("Temperature4", resourceCulture);
            }
        }
        
        public static string Voltage {
            get {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }
    }
}
