using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The cable's authentication data: its 64-byte TEA key.
    /// </summary>
    [Serializable]
    internal class AuthenticationDataRegister : ByteArrayRegister
    {
        internal AuthenticationDataRegister(IParentDevice dev) : base(dev, Registers.AuthenticationData) { }

        public override byte Length => 64;
    }
}
