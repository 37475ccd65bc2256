using System;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    internal interface ICustomRegisterSet : IRegisterSet
    {
        /// <summary>
        /// Readout of a custom set needs a preparation step whose completion is reported through
        /// ready.
        /// </summary>
        bool PrepareRegisterSetReadout(Action<object, ISBSResponse> ready);
    }

    /// <summary>
    /// A set that holds its register sets in an ICustomRegisterSet[] field; the walker reads those
    /// instead of the provider itself.
    /// </summary>
    internal interface IDynamicRegisterSet : IRegisterSet
    {
    }

    /// <summary>
    /// The register addresses of the cable adapter (device address 84). The bootloader's registers
    /// keep the map of the firmware update library, so both firmwares answer them alike; the
    /// cable's own registers sit between the data channel's registers (DataRegisters).
    /// </summary>
    public enum Registers
    {
        BmsVersion = 26,
        State = 0x30,
        UnlockData,
        CableDetect,
        ForceConnectorDetect,
        DisableHsiTrimming,
        HsiStatus,
        CanStatus,
        AnalogData,
        InterfaceObjectType,
        HardwareRevision,
        DeviceIDEncoded,
        /// <summary>
        /// The first of the interface object registers, which follow one another.
        /// </summary>
        InterfaceObjects = 0x40,
        BmsState = 84,
        BootloaderControl = 0x60,
        BootloaderStatus = 0x62,
        VendorID,
        ProductID,
        DeviceID,
        /// <summary>
        /// The authentication data: the TEA key the cable holds.
        /// </summary>
        AuthenticationData = 0x81
    }

    /// <summary>
    /// The registers of the cable's data channel to the battery interface.
    /// </summary>
    internal enum DataRegisters
    {
        Settings = I2C_Can_Interface.I2C_ADDR_CMD,
        RecvData = I2C_Can_Interface.I2C_ADDR_CAN_RCV_DATA,
        SendData = I2C_Can_Interface.I2C_ADDR_CAN_SND_DATA
    }

    internal static class RegistersExtensions
    {
        /// <summary>
        /// Each enum value is the register's bus address.
        /// </summary>
        public static byte GetAddress(this Registers self)
        {
            return (byte) self;
        }
    }
}
