/*
 * Computes a table-driven CRC-8 that handles bits most-significant first, with the table built
 * from the polynomial (default 0x07) and one lookup per byte in Calculate.
 */
using System;
using System.Linq;

namespace BelnoRo.Core.Checksums
{
    public class ChecksumCRC8 : ChecksumProvider<byte, byte>
    {
        public byte[] CrcTable { get; }

        public const byte PolynominalStandard = 0x07;

        public ChecksumCRC8()
            : this(PolynominalStandard)
        {
        }

        public ChecksumCRC8(byte polynominal)
        {
            byte[] crcTable = new byte[256];
            uint divisor = polynominal;

            for (uint k = 0; k < crcTable.Length; k++)
            {
                // Bits pushed past bit 7 stay in the uint but are dropped by the byte cast.
                // Example with 0x07: k = 1 reaches 0x80 after seven shifts, and the eighth gives
                // 0x107, stored as 0x07.
                uint divident = k;

                for (int z = 8; z > 0; z--)
                {
                    if ((divident & 0x80) != 0)
                    {
                        divident = (divident << 1) ^ divisor;
                    }
                    else
                    {
                        divident <<= 1;
                    }
                }

                crcTable[k] = (byte)divident;
            }

            CrcTable = crcTable;
        }

        public override byte Calculate(byte init, params byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // aggregate all bytes, by comparing next with the current
            return data.Aggregate(init, (current, cur) =>
            {
                // The next register is table[crc ^ byte]; an empty array returns init.
                byte stream = (byte)(current ^ cur);

                // return checksum
                return CrcTable[stream & 0xff];
            });
        }
    }
}
