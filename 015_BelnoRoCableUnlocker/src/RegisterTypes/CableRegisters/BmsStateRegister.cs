using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The lock state of the cable: it reads Unlocked once the unlock data was accepted, and a
    /// lock value written to it locks the cable again.
    /// </summary>
    [Serializable]
    internal class BmsStateRegister : UInt16Register
    {
        internal BmsStateRegister(IParentDevice dev) : base(dev, Registers.State) { }

        internal enum States
        {
            Locked = 0,
            Unlocked = 1
        }

        /// <summary>
        /// Casts the raw value directly, so an unlisted value gives an unnamed enum value.
        /// </summary>
        internal States State => (States) Value;

        public override string ToString() => State.ToString();
    }
}
