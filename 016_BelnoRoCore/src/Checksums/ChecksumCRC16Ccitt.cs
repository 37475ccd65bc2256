using System;
using System.Linq;

namespace BelnoRo.Core.Checksums
{
    /// <summary>
    /// Table-driven CRC-16 where the table is built MSB-first, one entry per byte value, from the
    /// polynomial given to the constructor.
    /// </summary>
    public class ChecksumCRC16Ccitt : ChecksumProvider<byte, ushort>
    {
        public ushort[] CrcTable { get; }

        /// <summary>
        /// The polynomial is used as given, with no reflection or validation; every value from 0 to
        /// 0xFFFF is accepted.
        /// </summary>
        public ChecksumCRC16Ccitt(ushort polynominal)
        {
            ushort[] crcTable = new ushort[256];

            // calculate for all bytes 0x00 ... 0xff
            for (int dividend = 0; dividend < crcTable.Length; dividend++)
            {
                // initialize checksum buffer on current byte's position
                ushort crc = 0;

                // loop over all bits of the divisor
                ushort dr = (ushort)(dividend << 8);
                // Eight rounds consume the eight bits of the shifted byte, so each table entry is
                // the remainder for that byte alone, starting from a zero register.
                for (int z = 0; z < 8; z++)
                {
                    // check if the MSB of the crc and the divisor are both 1
                    if (((crc ^ dr) & 0x8000) != 0)
                    {
                        // shift and xor with polynominal
                        crc = (ushort)((crc << 1) ^ polynominal);
                    }
                    else
                    {
                        // just shift
                        crc <<= 1;
                    }

                    // shift to next bit
                    dr <<= 1;
                }

                // set byte with calculated value
                crcTable[dividend] = crc;
            }

            CrcTable = crcTable;
        }

        /// <summary>
        /// The aggregate starts from init, so a checksum can be seeded or continued; CalculateStd
        /// starts from 0.
        /// </summary>
        public override ushort Calculate(ushort init, params byte[] data)
        {
            // An empty array yields init, the aggregate seed, without any table lookup.
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // aggregate all bytes, by comparing next with the current
            return (ushort)data.Aggregate(init, (current, cur) =>
            {
                // cast for bitmasks below -> safe while data is <= 255
                ushort crc = (ushort)current;

                // xor
                ushort tmp = (ushort)(crc ^ cur);

                // get crc 
                tmp = CrcTable[tmp & 0xff];

                // change current
                return (ushort)((crc >> 8) ^ tmp);
            });
        }
    }
}
