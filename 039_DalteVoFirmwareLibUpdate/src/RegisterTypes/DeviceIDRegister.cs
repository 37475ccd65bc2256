using System;
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    [Serializable]
    class DeviceIDRegister : ByteArrayRegister
    {
        public DeviceIDRegister(IParentDevice dev) : base(dev, Registers.DeviceID) { }

        /// <summary>
        /// The device ID is 12 bytes regardless of the constructor's default.
        /// </summary>
        public override ushort Length => 12;
    }
}
