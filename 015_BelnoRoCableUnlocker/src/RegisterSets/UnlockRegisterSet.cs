using System;
using BelnoRo.CableUnlocker.RegisterTypes;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    /// <summary>
    /// The registers the firmware information and the unlock are built from.
    /// </summary>
    [Serializable]
    internal class UnlockRegisterSet : DevPresentRegisterSet
    {
        internal FlagRegister ProductID;
        internal FlagRegister HardwareRevision;
        internal FlagRegister FirmwareVersion;
        internal FlagRegister BmsState;
        internal ByteArrayRegister DeviceID;
        internal ByteArrayRegister DeviceIDEncoded;
        internal AuthenticationDataRegister AuthenticationData;

        internal UnlockRegisterSet(IParentDevice dev) : base(dev)
        {
            ProductID = new FlagRegister(dev, Registers.ProductID);
            HardwareRevision = new FlagRegister(dev, Registers.HardwareRevision);
            FirmwareVersion = new FlagRegister(dev, Registers.BmsVersion);
            BmsState = new FlagRegister(dev, Registers.BmsState);
            DeviceID = new ByteArrayRegister(dev, Registers.DeviceID);
            DeviceIDEncoded = new ByteArrayRegister(dev, Registers.DeviceIDEncoded);
            AuthenticationData = new AuthenticationDataRegister(dev);
        }
    }
}
