/*
 * Holds the resource key names that the settings properties pass to their localization attributes,
 * together with the path of the resource set those keys are looked up in. Each printable setting
 * has a name key and a description key, grouped in pairs, and they all share one category key. The
 * values must match entries of that resource set exactly, because lookups go through
 * ResourceManager, which compares key names case-sensitively by default.
 */
namespace BelnoRo.BMS.CANBus_Bat {
    
    
    #pragma warning disable 1591
    /// <summary>
    /// Declared as const because C# attribute arguments must be compile-time constants, and
    /// Settings.cs uses these values only inside attributes.
    /// </summary>
    internal static class ResourceStrings
    {
        
        /// <summary>
        /// Base name of the embedded resource. It is the same string Resource.ResourceManager is
        /// created with, so both read from one resource set.
        /// </summary>
        public const string ResourcePath                    = @"BelnoRo.BMS.CANBus_Bat.Resource";

        /// <summary>
        /// Given to every print property in Settings.cs as its category, so all six share one
        /// heading key.
        /// </summary>
        public const string CatPrintSettings                = @"catPrintSettings";

        /// <summary>
        /// Name keys start with name and description keys with desc, followed by the same suffix:
        /// for AverageCurrent this gives namePrintAverageCurrent and descPrintAverageCurrent.
        /// </summary>
        public const string NamePrintAverageCurrent         = @"namePrintAverageCurrent";
        public const string DescPrintAverageCurrent         = @"descPrintAverageCurrent";

        public const string NamePrintVoltage                = @"namePrintVoltage";
        public const string DescPrintVoltage                = @"descPrintVoltage";

        public const string NamePrintCurrent                = @"namePrintCurrent";
        public const string DescPrintCurrent                = @"descPrintCurrent";

        public const string NamePrintTemperature            = @"namePrintTemperature";
        public const string DescPrintTemperature            = @"descPrintTemperature";

        public const string NamePrintDeviceName             = @"namePrintDeviceName";
        public const string DescPrintDeviceName             = @"descPrintDeviceName";

        /// <summary>
        /// Paired with PrintStatus in Settings.cs, just as the voltage, current, temperature and
        /// cycle count pairs go with their matching properties.
        /// </summary>
        public const string NamePrintStatus                 = @"namePrintStatus";
        public const string DescPrintStatus                 = @"descPrintStatus";

        public const string NamePrintSerial                 = @"namePrintSerial";
        public const string DescPrintSerial                 = @"descPrintSerial";

        public const string NamePrintBatteryMode            = @"namePrintBatteryMode";
        public const string DescPrintBatteryMode            = @"descPrintBatteryMode";

        public const string NamePrintMinutesTillFull        = @"namePrintMinutesTillFull";
        public const string DescPrintMinutesTillFull        = @"descPrintMinutesTillFull";

        public const string NamePrintMinutesTillEmpty       = @"namePrintMinutesTillEmpty";
        public const string DescPrintMinutesTillEmpty       = @"descPrintMinutesTillEmpty";

        public const string NamePrintAbsoluteStateOfCharge  = @"namePrintAbsoluteStateOfCharge";
        public const string DescPrintAbsoluteStateOfCharge  = @"descPrintAbsoluteStateOfCharge";

        public const string NamePrintRemainingCapacity      = @"namePrintRemainingCapacity";
        public const string DescPrintRemainingCapacity      = @"descPrintRemainingCapacity";

        public const string NamePrintFullChargedCapacity    = @"namePrintFullChargedCapacity";
        public const string DescPrintFullChargedCapacity    = @"descPrintFullChargedCapacity";

        public const string NamePrintRuntimeTillEmpty       = @"namePrintRuntimeTillEmpty";
        public const string DescPrintRuntimeTillEmpty       = @"descPrintRuntimeTillEmpty";

        public const string NamePrintAverageRuntimeTillEmpty = @"namePrintAverageRuntimeTillEmpty";
        public const string DescPrintAverageRuntimeTillEmpty = @"descPrintAverageRuntimeTillEmpty";

        public const string NamePrintAverageTimeToFull      = @"namePrintAverageTimeToFull";
        public const string DescPrintAverageTimeToFull      = @"descPrintAverageTimeToFull";

        public const string NamePrintAdvicedChargeCurrent   = @"namePrintAdvicedChargeCurrent";
        public const string DescPrintAdvicedChargeCurrent   = @"descPrintAdvicedChargeCurrent";

        public const string NamePrintAdvicedChargeVoltage   = @"namePrintAdvicedChargeVoltage";
        public const string DescPrintAdvicedChargeVoltage   = @"descPrintAdvicedChargeVoltage";

        public const string NamePrintCycleCount             = @"namePrintCycleCount";
        public const string DescPrintCycleCount             = @"descPrintCycleCount";

        public const string NamePrintDesignedCapacity       = @"namePrintDesignedCapacity";
        public const string DescPrintDesignedCapacity       = @"descPrintDesignedCapacity";

        public const string NamePrintDesignedVoltage        = @"namePrintDesignedVoltage";
        public const string DescPrintDesignedVoltage        = @"descPrintDesignedVoltage";

        public const string NamePrintBMSVersion             = @"namePrintBMSVersion";
        public const string DescPrintBMSVersion             = @"descPrintBMSVersion";

        /// <summary>
        /// The constants are named ManufactureDate, but their key values spell ManufacturerDate, so
        /// a search for the resource entry must use the latter spelling.
        /// </summary>
        public const string NamePrintManufactureDate        = @"namePrintManufacturerDate";
        public const string DescPrintManufactureDate        = @"descPrintManufacturerDate";

        /// <summary>
        /// As with every pair, the name key and the description key are separate resource entries;
        /// ResourceManager.GetString returns null for any key that has no entry in the resource
        /// set.
        /// </summary>
        public const string NamePrintManufacturerName       = @"namePrintManufacturerName";
        public const string DescPrintManufacturerName       = @"descPrintManufacturerName";

    }
}
