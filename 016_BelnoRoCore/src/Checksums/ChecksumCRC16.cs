/*
 * Computes a table-driven CRC-16 that handles bits least-significant first. The constructor builds
 * a 256-entry table from the given polynomial once, and Calculate folds each byte into a running
 * ushort with one lookup.
 */
using System;
using System.Linq;

namespace BelnoRo.Core.Checksums
{
    public class ChecksumCRC16 : ChecksumProvider<byte, ushort>
    {
        public ushort[] CrcTable { get; }

        public const ushort PolynominalStandard = 0xA001;
        public const ushort PolynominalCcittKermit = 0x8408;
        public const ushort PolynominalCan = 0xC86C;

        public ChecksumCRC16(ushort polynominal)
        {
            ushort[] crcTable = new ushort[256];

            // Entry z is the register left by byte z alone from zero; z = 0 never sets a bit and
            // stays 0.
            for (ushort z = 0; z < crcTable.Length; z++)
            {
                // Pre-shifted because the loop shifts right before testing, so the first bit
                // tested is bit 0 of z; z << 1 reaches at most 0x1FE and fits.
                ushort stream = (ushort)(z << 1);
                ushort crc = 0x0;

                for (int k = 8; k > 0; k--)
                {
                    stream >>= 1;

                    if (((stream ^ crc) & 0x01) > 0)
                    {
                        crc = (ushort)((crc >> 1) ^ polynominal);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }

                crcTable[z] = crc;
            }

            CrcTable = crcTable;
        }

        public override ushort Calculate(ushort init, params byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // aggregate all bytes, by comparing next with the current
            return data.Aggregate(init, (current, cur) =>
            {
                // Register becomes (crc >> 8) ^ table[(crc ^ byte) & 0xff]; an empty array returns
                // init unchanged.
                ushort crc = current;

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
