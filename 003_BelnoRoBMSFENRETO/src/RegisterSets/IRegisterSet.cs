using System;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// A class whose BmsRegister fields the RegisterWalker reads one after another; a set may hand
    /// out further sets to be read with it.
    /// </summary>
    public interface IRegisterSet
    {
        IRegisterSet[] GetRegisterSets { get; }
    }

    /// <summary>
    /// A set that holds its register sets in an ICustomRegisterSet[] field; the walker reads those
    /// instead of the provider itself, and the Exporter writes each under DynamicTagFormat with its
    /// index.
    /// </summary>
    internal interface IDynamicRegisterSet : IRegisterSet
    {
        string DynamicTagFormat { get; }
    }

    /// <summary>
    /// A set whose readout needs a preparation step; the walker reads its registers once ready
    /// reports success.
    /// </summary>
    internal interface ICustomRegisterSet : IRegisterSet
    {
        bool PrepareRegisterSetReadout(Action<object, ISBSResponse> ready);
    }

    /// <summary>
    /// The register addresses of the FENRETO BMS (device address 0x0B): the Smart Battery
    /// registers up to 0x23, then the FENRETO registers. The state register and the vendor and
    /// product IDs keep the map of the firmware update library.
    /// </summary>
    public enum Registers
    {
        ManufacturerAccess = 0x00,
        RemainingCapacityAlarm = 0x01,
        RemainingTimeAlarm = 0x02,
        BatteryMode = 0x03,
        AtRate = 0x04,
        AtRateTimeToFull = 0x05,
        AtRateTimeToEmpty = 0x06,
        AtRateOk = 0x07,
        Temperature = 0x08,
        Voltage = 0x09,
        Current = 0x0A,
        AverageCurrent = 0x0B,
        MaxError = 0x0C,
        RelativeStateOfCharge = 0x0D,
        AbsoluteStateOfCharge = 0x0E,
        RemainingCapacity = 0x0F,
        FullChargeCapacity = 0x10,
        RunTimeToEmpty = 0x11,
        AverageTimeToEmpty = 0x12,
        AverageTimeToFull = 0x13,
        ChargingCurrent = 0x14,
        ChargingVoltage = 0x15,
        BatteryStatus = 0x16,
        CycleCount = 0x17,
        DesignCapacity = 0x18,
        DesignVoltage = 0x19,
        SpecificationInfo = 0x1A,
        ManufactureDate = 0x1B,
        SerialNumber = 0x1C,
        ManufacturerName = 0x20,
        DeviceName = 0x21,
        DeviceChemistry = 0x22,
        /// <summary>
        /// Up to MaxNumberOfCells words each, cell 1 first.
        /// </summary>
        CellVoltages = 0x40,
        CellOcVoltages = 0x41,
        CellDischargeCapacities = 0x42,
        ChargeControl = 0x45,
        RealTimeClock = 0x48,
        State = 0x54,
        /// <summary>
        /// Reads the number of log entries; takes the log commands.
        /// </summary>
        LogControl = 0x5B,
        /// <summary>
        /// Each read hands out the next log entry.
        /// </summary>
        LogData = 0x5C,
        VendorID = 0x63,
        ProductID = 0x64
    }
}
