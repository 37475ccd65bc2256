/*
 * Collects the resource base name and the resource keys as compile-time string constants: one
 * category key plus a Name and Desc key pair for each option. SmartBatSettings passes ResourcePath
 * to its localized attributes but writes the key text as literals rather than using these
 * constants. A key changed here therefore has to be changed in those attributes too, or the two
 * drift apart.
 */
namespace BelnoRo.BMS.SmartBat
{
    static class ResourceStrings
    {
        /// <summary>
        /// Base name of the resource in which every key below is looked up; SmartBatSettings passes
        /// it as the second argument of each localized attribute.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.SmartBat.Resource";
        /// <summary>
        /// Category key shared by every option in SmartBatSettings, so all of them are grouped
        /// under one heading.
        /// </summary>
        public const string CatPrintSettings = "catPrintSettings";
        /// <summary>
        /// Each Name constant is the key of an option's shown label, and the Desc constant after it
        /// is the key of that option's help text.
        /// </summary>
        public const string NamePrintBatteryMode = "namePrintBatteryMode";
        public const string DescPrintBatteryMode = "descPrintBatteryMode";
        public const string NamePrintMinutesTillFull = "namePrintMinutesTillFull";
        public const string DescPrintMinutesTillFull = "descPrintMinutesTillFull";
        public const string NamePrintMinutesTillEmpty = "namePrintMinutesTillEmpty";
        public const string DescPrintMinutesTillEmpty = "descPrintMinutesTillEmpty";
        public const string NamePrintTemperature = "namePrintTemperature";
        public const string DescPrintTemperature = "descPrintTemperature";
        public const string NamePrintVoltage = "namePrintVoltage";
        public const string DescPrintVoltage = "descPrintVoltage";
        public const string NamePrintCurrent = "namePrintCurrent";
        public const string DescPrintCurrent = "descPrintCurrent";
        public const string NamePrintAverageCurrent = "namePrintAverageCurrent";
        public const string DescPrintAverageCurrent = "descPrintAverageCurrent";
        public const string NamePrintAbsoluteStateOfCharge = "namePrintAbsoluteStateOfCharge";
        public const string DescPrintAbsoluteStateOfCharge = "descPrintAbsoluteStateOfCharge";
        public const string NamePrintRemainingCapacity = "namePrintRemainingCapacity";
        public const string DescPrintRemainingCapacity = "descPrintRemainingCapacity";
        public const string NamePrintFullChargedCapacity = "namePrintFullChargedCapacity";
        public const string DescPrintFullChargedCapacity = "descPrintFullChargedCapacity";
        public const string NamePrintRuntimeTillEmpty = "namePrintRuntimeTillEmpty";
        public const string DescPrintRuntimeTillEmpty = "descPrintRuntimeTillEmpty";
        public const string NamePrintAverageRuntimeTillEmpty = "namePrintAverageRuntimeTillEmpty";
        public const string DescPrintAverageRuntimeTillEmpty = "descPrintAverageRuntimeTillEmpty";
        public const string NamePrintAverageTimeToFull = "namePrintAverageTimeToFull";
        public const string DescPrintAverageTimeToFull = "descPrintAverageTimeToFull";
        public const string NamePrintAdvicedChargeCurrent = "namePrintAdvicedChargeCurrent";
        public const string DescPrintAdvicedChargeCurrent = "descPrintAdvicedChargeCurrent";
        public const string NamePrintAdvicedChargeVoltage = "namePrintAdvicedChargeVoltage";
        public const string DescPrintAdvicedChargeVoltage = "descPrintAdvicedChargeVoltage";
        public const string NamePrintCycleCount = "namePrintCycleCount";
        public const string DescPrintCycleCount = "descPrintCycleCount";
        public const string NamePrintDesignedCapacity = "namePrintDesignedCapacity";
        public const string DescPrintDesignedCapacity = "descPrintDesignedCapacity";
        public const string NamePrintDesignedVoltage = "namePrintDesignedVoltage";
        public const string DescPrintDesignedVoltage = "descPrintDesignedVoltage";
        public const string NamePrintBMSVersion = "namePrintBMSVersion";
        public const string DescPrintBMSVersion = "descPrintBMSVersion";
        /// <summary>
        /// The constant is named ManufactureDate, but its value reads namePrintManufacturerDate; a
        /// lookup uses the value, not the constant's name.
        /// </summary>
        public const string NamePrintManufactureDate = "namePrintManufacturerDate";
        /// <summary>
        /// Same naming split as above: the lookup key is descPrintManufacturerDate.
        /// </summary>
        public const string DescPrintManufactureDate = "descPrintManufacturerDate";
        public const string NamePrintManufacturerName = "namePrintManufacturerName";
        public const string DescPrintManufacturerName = "descPrintManufacturerName";
        public const string NamePrintDeviceName = "namePrintDeviceName";
        public const string DescPrintDeviceName = "descPrintDeviceName";
        public const string NamePrintStatus = "namePrintStatus";
        public const string DescPrintStatus = "descPrintStatus";
        public const string NamePrintSerial = "namePrintSerial";
        public const string DescPrintSerial = "descPrintSerial";
    }
}
