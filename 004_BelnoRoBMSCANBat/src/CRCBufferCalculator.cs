/*
 * Adds and checks a checksum that covers a leading command byte, although that byte is not kept in
 * the buffer itself.
 */
using System;
using BelnoRo.Core.Checksums;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.BMS.CAN_Bat
{
    class CRCBufferCalculator
    {
        public static byte[] CreateSendBufferWithCRC(byte cmd, byte[] data)
        {
            var listData = new List<byte>() { cmd };
            listData.AddRange(data);
            var crc = CAN_Battery.CRC16.CalculateStd(listData.ToArray());
            listData.AddRange(BitConverter.GetBytes(crc));
            // Removes the command byte again, so data {a, b} becomes {a, b, c0, c1}, where c0 and
            // c1 are the BitConverter bytes of the CRC over {cmd, a, b}.
            listData.RemoveAt(0);
            return listData.ToArray();
        }

        public static bool CheckCRCWithinSendBuffer(byte cmd, byte[] data)
        {
            var count = data.Count() - 2;
            // At least one payload byte must come before the two trailing CRC bytes, so a buffer
            // of two bytes or fewer fails.
            if (count <= 0)
                return false;

            var listData = new List<byte>() { cmd };
            listData.AddRange(data.Take(count));
            var crc = CAN_Battery.CRC16.CalculateStd(listData.ToArray());
            var crcIn = BitConverter.ToUInt16(data, count);

            return (crc == crcIn);
        }
    }
}
