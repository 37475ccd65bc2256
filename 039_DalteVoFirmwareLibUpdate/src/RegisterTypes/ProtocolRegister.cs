using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// The protocol version word of the device, read with the other V1 registers.
    /// </summary>
    class ProtocolRegister : UInt16Register
    {
        internal ProtocolRegister(IParentDevice dev) : base(dev, Registers.BmsVersion) { }
    }
}
