using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    internal class CRCBufferCalculator
    {
        /// <summary>
        /// The checksum covers address, command, length and data. The address and command bytes are
        /// then dropped, leaving length, data and the checksum byte.
        /// </summary>
        public static byte[] CreateSendBufferWithCRC(byte SlaveAddr, bool Write, byte cmd, byte[] data)
        {
            List<byte> SendData = new List<byte>();

            // Note the shift-left! See Galmetra I2C_Specification
            byte addrbyte = (byte)(SlaveAddr << 1);

            // Low down equals READ operation, see Galmetra I2C_Specification
            if (!Write)
                addrbyte = (byte)(addrbyte | 1);

            SendData.Add(addrbyte);
            SendData.Add(cmd);

            // Length of data
            SendData.Add((byte)data.Length);

            // Send data (MessageData)
            SendData.AddRange(data);

            // CRC over MimimaCommand begins with DataAddress
            var crc = Galmetra.CRC.CalculateStd(SendData.ToArray());
            SendData.Add(crc);

            // remove read & command byte, not necessary as they're implied
            // also, removing them leaves the array as the expected length
            SendData.RemoveAt(0);
            SendData.RemoveAt(0);

            return SendData.ToArray();
        }

        /// <summary>
        /// Response should or should NOT contain checksum, depending on operating mode
        /// We check for PEC support before validating this query
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool ValidateChecksum(IBMSResponse response)
        {
            // When PEC is off, or the read failed, the check passes without comparing anything.
            if (!SupportsPEC || !response.Success)
                return true;

            SupportsPEC = true;

            int checksumIndex = 0;
            // Example: Data[0] = 8 puts the checksum at BusData[12]. BusData must be longer than
            // that index, or the check fails.
            if (response.Data.Length <= 3)
            {
                // It's probably a failure code, so just get the last byte.
                checksumIndex = response.BusData.Length - 1;
            }
            else
            {
                // Otherwise it could vary depending on the response, so use this length indicator.
                checksumIndex = 4 + response.Data[0];
            }

            if (checksumIndex >= response.BusData.Length)
                return false;
            if (Galmetra.CRC.CalculateStd(response.BusData.Take(checksumIndex).ToArray()) != response.BusData[checksumIndex])
            {
                return false;
            }

            return true;
        }

        public static bool SupportsPEC = true;
    }
}
