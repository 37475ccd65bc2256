/*
 * A serializable 16-bit register that shows its value as hexadecimal text.
 */
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using System;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    [Serializable]
    internal class FlagRegister : UInt16Register
    {
        public FlagRegister(IParentDevice dev, Registers reg) : base(dev, reg) { }

        public override string ToString()
        {
            // A value of 10 prints as 0x000A, because X4 pads to four uppercase digits.
            return $"0x{Value:X4}";
        }
    }
}
