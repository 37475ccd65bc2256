/*
 * Shows a 16-bit register value as a four-digit hexadecimal flag word.
 */
using System;

using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    [Serializable]
    class FlagRegister : UInt16Register
    {
        public FlagRegister(IParentDevice dev, Registers reg) : base(dev, reg) { }

        /// <summary>
        /// Pads to four uppercase hex digits, so a value of 10 prints as 0x000A.
        /// </summary>
        public override string ToString() { return string.Format("0x{0:X4}", Value); }
    }
}
