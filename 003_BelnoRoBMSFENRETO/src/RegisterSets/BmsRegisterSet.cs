using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// The full read-out, kept as the plugin data of a BMS readout. Fields marked
    /// PrintSettingsProperty are printed when their print setting is on (named after the field or
    /// by PropertyName); the identification registers are also shown in the battery information.
    /// </summary>
    [System.Serializable]
    public class BmsRegisterSet : IRegisterSet
    {
        public StringRegister ManufacturerName;
        public StringRegister DeviceName;
        public StringRegister DeviceChemistry;
        public UInt16Register SerialNumber;
        public DateRegister ManufactureDate;
        public VoltageRegister DesignVoltage;
        public CapacityRegister DesignCapacity;
        public BmsProtocolRegister Protocol;
        public UInt16Register VendorID;
        public UInt16Register ProductID;

        [PrintSettingsProperty]
        public BatteryModeRegister BatteryMode;
        [PrintSettingsProperty]
        public FlagRegister Status;
        public BmsStateRegister State;
        public ChargeControlRegister ChargeControl;
        [PrintSettingsProperty]
        public TemperatureRegister Temperature;
        [PrintSettingsProperty]
        public VoltageRegister Voltage;
        [PrintSettingsProperty]
        public AmpereRegister Current;
        [PrintSettingsProperty]
        public AmpereRegister AverageCurrent;
        public PercentageRegister RelativeStateOfCharge;
        [PrintSettingsProperty]
        public PercentageRegister AbsoluteStateOfCharge;
        [PrintSettingsProperty]
        public CapacityRegister RemainingCapacity;
        [PrintSettingsProperty(PropertyName = "PrintFullChargedCapacity")]
        public CapacityRegister FullChargeCapacity;
        [PrintSettingsProperty(PropertyName = "PrintMinutesTillFull")]
        public UInt16Register AtRateTimeToFull;
        [PrintSettingsProperty(PropertyName = "PrintMinutesTillEmpty")]
        public UInt16Register AtRateTimeToEmpty;
        [PrintSettingsProperty]
        public UInt16Register RuntimeTillEmpty;
        [PrintSettingsProperty(PropertyName = "PrintAverageRuntimeTillEmpty")]
        public UInt16Register AverageTimeToEmpty;
        [PrintSettingsProperty]
        public UInt16Register AverageTimeToFull;
        public AmpereRegister ChargingCurrent;
        public VoltageRegister ChargingVoltage;
        [PrintSettingsProperty]
        public UInt16Register CycleCount;
        [PrintSettingsProperty]
        public CellValuesRegister CellVoltages;
        public CellValuesRegister CellOcVoltages;
        [PrintSettingsProperty(PropertyName = "PrintCellDischargeAh")]
        public CellValuesRegister CellDischargeCapacities;

        public BmsRegisterSet(FENRETO bms)
        {
            const ReadMode id = ReadMode.BatteryIdentification, all = ReadMode.All;
            ManufacturerName = new StringRegister(bms, Registers.ManufacturerName, id, "Manufacturer");
            DeviceName = new StringRegister(bms, Registers.DeviceName, id, "Device name");
            DeviceChemistry = new StringRegister(bms, Registers.DeviceChemistry, id, "Chemistry");
            SerialNumber = new UInt16Register(bms, Registers.SerialNumber, id, "Serial number");
            ManufactureDate = new DateRegister(bms, Registers.ManufactureDate, id, "Manufacture date");
            DesignVoltage = new VoltageRegister(bms, Registers.DesignVoltage, id, "Design voltage");
            DesignCapacity = new CapacityRegister(bms, Registers.DesignCapacity, id, "Design capacity");
            Protocol = new BmsProtocolRegister(bms, id, "BMS protocol");
            VendorID = new UInt16Register(bms, Registers.VendorID, id, "Vendor ID");
            ProductID = new UInt16Register(bms, Registers.ProductID, id, "Product ID");

            BatteryMode = new BatteryModeRegister(bms, all, "Battery mode");
            Status = new FlagRegister(bms, Registers.BatteryStatus, all, "Status");
            State = new BmsStateRegister(bms, all, "BMS state");
            ChargeControl = new ChargeControlRegister(bms, all, "Charge control");
            Temperature = new TemperatureRegister(bms, Registers.Temperature, all, "Temperature");
            Voltage = new VoltageRegister(bms, Registers.Voltage, all, "Voltage");
            Current = new AmpereRegister(bms, Registers.Current, all, "Current");
            AverageCurrent = new AmpereRegister(bms, Registers.AverageCurrent, all, "Average current");
            RelativeStateOfCharge = new PercentageRegister(bms, Registers.RelativeStateOfCharge, all, "Relative state of charge");
            AbsoluteStateOfCharge = new PercentageRegister(bms, Registers.AbsoluteStateOfCharge, all, "Absolute state of charge");
            RemainingCapacity = new CapacityRegister(bms, Registers.RemainingCapacity, all, "Remaining capacity");
            FullChargeCapacity = new CapacityRegister(bms, Registers.FullChargeCapacity, all, "Full charge capacity");
            AtRateTimeToFull = new UInt16Register(bms, Registers.AtRateTimeToFull, all, "Minutes till full");
            AtRateTimeToEmpty = new UInt16Register(bms, Registers.AtRateTimeToEmpty, all, "Minutes till empty");
            RuntimeTillEmpty = new UInt16Register(bms, Registers.RunTimeToEmpty, all, "Runtime till empty [min]");
            AverageTimeToEmpty = new UInt16Register(bms, Registers.AverageTimeToEmpty, all, "Average runtime till empty [min]");
            AverageTimeToFull = new UInt16Register(bms, Registers.AverageTimeToFull, all, "Average time to full [min]");
            ChargingCurrent = new AmpereRegister(bms, Registers.ChargingCurrent, all, "Charging current");
            ChargingVoltage = new VoltageRegister(bms, Registers.ChargingVoltage, all, "Charging voltage");
            CycleCount = new UInt16Register(bms, Registers.CycleCount, all, "Cycle count");
            CellVoltages = new CellValuesRegister(bms, Registers.CellVoltages, all, "Cell voltages", "V", 0.001);
            CellOcVoltages = new CellValuesRegister(bms, Registers.CellOcVoltages, all, "Cell voltages (OC)", "V", 0.001);
            CellDischargeCapacities = new CellValuesRegister(bms, Registers.CellDischargeCapacities, all, "Cell discharge capacities", "Ah", 0.001);
        }

        IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };
    }
}
