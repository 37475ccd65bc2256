/*
 * Reads and writes a 32-bit unsigned register as five bytes: a one-byte count and then the value
 * bytes in BitConverter's machine byte order.
 */
using BelnoRo.BMS.PrilaLix.RegisterSets;
using BelnoRo.Core.Plugins;
using System;
using System.Linq;

namespace BelnoRo.BMS.PrilaLix.BmsRegisters {
    public class UInt32Register : BmsRegister<uint> {
        public UInt32Register(Registers reg, ReadMode readMode, string name) : base(reg, readMode, name) { }

        /// <summary>
        /// Five bytes: the count prefix plus four value bytes.
        /// </summary>
        public override byte Length { get { return 5; } }

        protected override uint _TryParse(byte[] data) {
            byte[] values = new byte[0];
            // The first byte gives how many value bytes follow. A count above four leaves the
            // values array empty, and BitConverter.ToUInt32 then throws.
            int length = data[0];
            if(length <= (Length - 1)) {
                length = length > data.Length ? (data.Length - 1) : length;
                values = new byte[length];
                Array.Copy(data, 1, values, 0, length);
            }
            return BitConverter.ToUInt32(values, 0);
        }

        protected override byte[] Compose(uint value) {
            // On a little-endian machine, the value 1 becomes {4, 1, 0, 0, 0}.
            return new byte[] { 4 }.Concat(BitConverter.GetBytes(value)).ToArray();
        }

        public override string ToString() {
            return Value.ToString();
        }
    }
}
