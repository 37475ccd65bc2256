using System;
using System.Linq;

namespace BelnoRo.Core.Checksums
{
    /// <summary>
    /// Table-driven CRC-32 using the reflected, LSB-first form; the table is built once per
    /// instance and shared by every Calculate call.
    /// </summary>
    public class ChecksumCRC32 : ChecksumProvider<byte, uint>
    {
        public uint[] CrcTable { get; }

        /// <summary>
        /// Reflected form of the polynomial; it only takes effect when passed to the constructor,
        /// which has no default overload.
        /// </summary>
        public const uint PolynomialStandard = 0xEDB88320;

        public ChecksumCRC32(uint polynominal)
        {
            uint[] crcTable = new uint[256];

            // calculate for all bytes 0x00 ... 0xff
            for (uint divident = 0; divident < crcTable.Length; divident++)
            {
                // Seeding with the byte itself rather than zero is what makes this a reflected
                // table; entry 0 is always 0.
                uint crc = divident;

                // loop over all bits of the divisor
                for (int z = 8; z > 0; z--)
                {
                    // check if the LSB is 1
                    if ((crc & 1) == 1)
                    {
                        // divide stream by polynominal
                        crc = (crc >> 1) ^ polynominal;
                    }
                    else
                    {
                        // just bit-shift
                        crc >>= 1;
                    }
                }

                // set byte with calculated value
                crcTable[divident] = crc;
            }

            CrcTable = crcTable;
        }

        /// <summary>
        /// Register is inverted on entry and on exit, so CalculateStd with init 0 starts from
        /// 0xFFFFFFFF, and an empty array returns init unchanged.
        /// </summary>
        public override uint Calculate(uint init, params byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // aggregate all bytes, by comparing next with the current
            return ~data.Aggregate(~init, (current, cur) =>
            {
                // Only the low byte of the register is mixed with the data byte, so the index is
                // always 0 to 255 and stays inside the table.
                byte index = (byte)((uint)(cur & 0xff) ^ current);

                return (current >> 8) ^ CrcTable[index];
            });
        }
    }
}
