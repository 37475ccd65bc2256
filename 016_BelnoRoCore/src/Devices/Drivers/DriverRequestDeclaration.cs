#region + Imports +

#endregion

namespace BelnoRo.Core.Devices.Drivers
{
    /// <summary>
    /// Describes the ReadWrite action.
    /// </summary>
    public enum USBReadWrite
    {
        /// <summary>
        /// Read from the device.
        /// </summary>
        Read,
        /// <summary>
        /// Writes to the device.
        /// </summary>
        Write,
        /// <summary>
        /// Writes and then reads from the device.
        /// </summary>
        WriteRead
    }

    /// <summary>
    /// This enum describes on which device request we would like to execute.
    /// </summary>
    public enum DeviceSelect
    {
        /// <summary>
        /// Select the EEPROM
        /// </summary>
        EEPROM = 0x00,

        /// <summary>
        /// Select the EEPROM
        /// </summary>
        EEPROMInternal = 0x01,

        /// <summary>
        /// Channel Register of the Device
        /// </summary>
        ChannelRegister = 0x10,

        /// <summary>
        /// BMS Registers of the device
        /// </summary>
        BMSRegisters = 0x20,

        /// <summary>
        /// Authentication Transfer
        /// </summary>
        AuthenticationTransfe = 0x30,

        /// <summary>
        /// Authentication Transfer
        /// </summary>
        AuthenticationInternalTransfer = 0x31,

        /// <summary>
        /// Authentication Transfer
        /// </summary>
        AuthenticationSerialTransfer = 0x32,

        /// <summary>
        /// Inverter Transfer
        /// </summary>
        InverterTransfer = 0x40,

        /// <summary>
        /// Error transfer
        /// </summary>
        ErrorTransfer = 0x50,

        /// <summary>
        /// USB statistics
        /// </summary>
        UsbStatistics = 0x51,

        /// <summary>
        /// BMS statistics
        /// </summary>
        BmsStatistics = 0x52,

        /// <summary>
        /// IRQ statistics
        /// </summary>
        IrqStatistics = 0x53,

        /// <summary>
        /// Read Device Error Information from the Device (DataReady and LastError)
        /// </summary>
        ReadErrorStats = 0xF6,

        /// <summary>
        /// Write a DAC Voltage
        /// </summary>
        DoDacOutputMeasurement = 0xF7,

        /// <summary>
        /// Reset the Statistics.
        /// </summary>
        ResetStatistics = 0xF8,

        /// <summary>
        /// Reads the analog offset for the acceleration calculation.
        /// </summary>
        GetAnalogOffsets = 0xF9,

        /// <summary>
        /// Switches the device to debug mode.
        /// </summary>
        DebugMode = 0xFA,

        /// <summary>
        /// Executes a device reboot.
        /// </summary>
        RebootDevice = 0xFB,

        /// <summary>
        /// Read the model's version
        /// </summary>
        GetVersionAndChecksum = 0xFC,

        /// <summary>
        /// Sets the raw adc Mode.
        /// </summary>
        RawADCMode = 0xFD,

        /// <summary>
        /// Sets the device into Bootloader Mode.
        /// </summary>
        RebootToBootloader = 0xFF
    }
}
