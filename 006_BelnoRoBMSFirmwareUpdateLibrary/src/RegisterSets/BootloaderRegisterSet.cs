using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets
{
    /// <summary>
    /// The registers read for the firmware information, in this order; the walker reports the
    /// response of the last one (the control register) as the outcome of the readout.
    /// </summary>
    [Serializable]
    internal class BootloaderRegisterSet : IRegisterSet
    {
        internal BootloaderProtocolRegister Protocol;
        internal BootloaderStateRegister BmsState;
        internal FlagRegister VendorID;
        internal FlagRegister ProductID;
        internal ByteArrayRegister DeviceID;
        internal ByteArrayRegister AuthenticationData;
        internal BootloaderStatusRegister BootloaderStatus;
        internal BootloaderControlRegister BootloaderControl;

        internal BootloaderRegisterSet(IParentDevice bootloader)
        {
            Protocol = new BootloaderProtocolRegister(bootloader);
            BmsState = new BootloaderStateRegister(bootloader);
            VendorID = new FlagRegister(bootloader, Registers.VendorID);
            ProductID = new FlagRegister(bootloader, Registers.ProductID);
            DeviceID = new ByteArrayRegister(bootloader, Registers.DeviceID, 12);
            AuthenticationData = new ByteArrayRegister(bootloader, Registers.AuthenticationData, 64);
            BootloaderStatus = new BootloaderStatusRegister(bootloader);
            BootloaderControl = new BootloaderControlRegister(bootloader);
        }
    }
}
