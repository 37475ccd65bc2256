/*
 * Splits the 16-bit register read at Registers.BmsVersion into nibbles. Bits 4–7 hold a protocol
 * number, and bits 8–11 and 12–15 hold powers of ten for voltage and current scaling.
 */
using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    [Serializable]
    internal class BootloaderProtocolRegister : UInt16Register
    {
        internal BootloaderProtocolRegister(IParentDevice dev)
            : base(dev, Registers.BmsVersion)
        {
        }

        public double VoltageScale => Math.Pow(10, (Value >> 8) & 0x0F);
        public double AmpereScale => Math.Pow(10, (Value >> 12) & 0x0F);
        public Version ProtocolVersion
        {
            get
            {
                // Protocol number 1 maps to 1.0, and 2 or 3 map to 1.1. Number 3 also sets
                // SupportPEC. For example, Value 0x3230 gives protocol nibble 3, so "v1.1 PEC",
                // with VoltageScale 10^2 = 100 and AmpereScale 10^3 = 1000.
                switch ((Value >> 4) & 0x0F)
                {
                    case 1:
                        return new Version(1, 0);
                    case 2:
                    case 3:
                        return new Version(1, 1);
                    default:
                        throw new NotSupportedException("Unkown protocol version");
                }
            }
        }

        public bool SupportPEC => ((Value >> 4) & 0x0F) >= 3;

        public override string ToString()
        {
            // Throws NotSupportedException through ProtocolVersion when the protocol nibble is 0
            // or above 3.
            return $"v{ProtocolVersion}{(SupportPEC ? " PEC" : "")} (VScale: {VoltageScale}, IScale: {AmpereScale}) (0x{Value:X4})";
        }
    }
}
