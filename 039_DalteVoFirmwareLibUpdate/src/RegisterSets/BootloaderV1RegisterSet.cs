using DalteVo.Firmware.LibUpdate.RegisterTypes;
using System;

namespace DalteVo.Firmware.LibUpdate.RegisterSets
{
    static class RegistersExtensions
    {
        /// <summary>
        /// Each enum value is the register's bus address, so the enum values must match the
        /// device's register map.
        /// </summary>
        public static byte GetAddress(this Registers self)
        {
            return (byte) self;
        }
    }

    /// <summary>
    /// Registers available in V1 bootloaders; all of them share the one device passed in for
    /// communication.
    /// </summary>
    [Serializable]
    public class BootloaderV1RegisterSet : IRegisterSet
    {
        internal ProtocolRegister Protocol;
        internal FlagRegister ManufacturerAccess;
        internal StateRegister BmsState;
        internal FlagRegister VendorID;
        internal FlagRegister ProductID;
        internal DeviceIDRegister DeviceID;
        internal BootloaderControlRegister BootloaderControl;
        internal BootloaderStatusRegister BootloaderStatus;
        internal HardwareInfoRegister HardwareInfo;

        /// <summary>
        /// Each register keeps this device for every read and write, so the set cannot be moved to
        /// another device.
        /// </summary>
        public BootloaderV1RegisterSet(IParentDevice bootloader)
        {
            Protocol = new ProtocolRegister(bootloader);
            ManufacturerAccess = new FlagRegister(bootloader, Registers.ManufacturerAccess);
            BmsState = new StateRegister(bootloader);
            VendorID = new FlagRegister(bootloader, Registers.VendorID);
            ProductID = new FlagRegister(bootloader, Registers.ProductID);
            DeviceID = new DeviceIDRegister(bootloader);
            BootloaderControl = new BootloaderControlRegister(bootloader);
            BootloaderStatus = new BootloaderStatusRegister(bootloader);
            HardwareInfo = new HardwareInfoRegister(bootloader);
        }
    }
}
