/*
 * Connects the battery print settings to the host settings UI and supplies the resource keys
 * behind their localized labels. SettingsUI keeps the object it is given and also hands it to the
 * base class as SelectedObject. Edits made through the editor therefore land on the same instance
 * that GetCurrentXML later serializes. ResourceStrings holds the key strings that the Localized
 * attributes on CANBat_Settings look up under ResourcePath.
 */
using BelnoRo.Core.UISupport;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.CAN_Bat
{
    public class SettingsUI : ISettingsUI
    {
        string _nodeName;

        CANBat_Settings _settings;

        public SettingsUI(string nodeName, CANBat_Settings settings)
        {
            _nodeName = nodeName;
            // The object is stored by reference, not copied. If settings is null, GetCurrentXML
            // fails with a null reference when it calls GetXML.
            _settings = settings;
            SelectedObject = settings;
        }

        /// <summary>
        /// These lifecycle overrides do nothing: nothing needs loading or committing on selection
        /// or finish, because the editor writes straight into _settings.
        /// </summary>
        public override void Selected()
        {
        }

        public override void UnSelected()
        {
        }

        public override void Finished()
        {
        }

        #region ISettingsUI
        public override string NodeName
        {
            get { return _nodeName; }
        }
        /// <summary>
        /// Serializes the shared settings object at the moment of the call, so the result includes
        /// every edit made before it.
        /// </summary>
        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
        #endregion // ISettingsUI
    }

    /// <summary>
    /// The keys must be const because attribute arguments have to be compile-time constants. Each
    /// entry's string value, not its member name, is the key looked up in the resource set.
    /// </summary>
    static class ResourceStrings
    {
        /// <summary>
        /// The base name of the resource set, passed as the second argument to every Localized
        /// attribute in CANBat_Settings.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.CAN_Bat.Resource";

        /// <summary>
        /// The six properties in CANBat_Settings use the AverageCurrent, Temperature, Status,
        /// Voltage, Current and CycleCount pairs. A new print property needs a name/description
        /// pair here and matching resource entries.
        /// </summary>
        public const string CatPrintSettings = "catPrintSettings";

        public const string NamePrintAverageCurrent = "namePrintAverageCurrent";
        public const string DescPrintAverageCurrent = "descPrintAverageCurrent";

        public const string NamePrintVoltage = "namePrintVoltage";
        public const string DescPrintVoltage = "descPrintVoltage";

        public const string NamePrintCurrent = "namePrintCurrent";
        public const string DescPrintCurrent = "descPrintCurrent";

        public const string NamePrintTemperature = "namePrintTemperature";
        public const string DescPrintTemperature = "descPrintTemperature";

        public const string NamePrintDeviceName = "namePrintDeviceName";
        public const string DescPrintDeviceName = "descPrintDeviceName";

        public const string NamePrintStatus = "namePrintStatus";
        public const string DescPrintStatus = "descPrintStatus";

        public const string NamePrintSerial = "namePrintSerial";
        public const string DescPrintSerial = "descPrintSerial";

        public const string NamePrintBatteryMode = "namePrintBatteryMode";
        public const string DescPrintBatteryMode = "descPrintBatteryMode";

        public const string NamePrintMinutesTillFull = "namePrintMinutesTillFull";
        public const string DescPrintMinutesTillFull = "descPrintMinutesTillFull";

        public const string NamePrintMinutesTillEmpty = "namePrintMinutesTillEmpty";
        public const string DescPrintMinutesTillEmpty = "descPrintMinutesTillEmpty";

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
        /// The value spells Manufacturer while the member name says Manufacture. The resource entry
        /// must match the value.
        /// </summary>
        public const string NamePrintManufactureDate = "namePrintManufacturerDate";
        public const string DescPrintManufactureDate = "descPrintManufacturerDate";

        public const string NamePrintManufacturerName = "namePrintManufacturerName";
        public const string DescPrintManufacturerName = "descPrintManufacturerName";
    }
}
