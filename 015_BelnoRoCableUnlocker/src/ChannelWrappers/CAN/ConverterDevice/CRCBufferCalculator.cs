/*
 * Checks the CRC-8 byte at the end of a response's raw bus data unless SupportsPEC is false, and
 * CreateSendBufferWithCRC returns its data unchanged.
 */
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class CRCBufferCalculator
    {
        internal static ChecksumCRC8 CRC = new ChecksumCRC8();

        public static byte[] CreateSendBufferWithCRC(byte SlaveAddr, bool Write, byte cmd, byte[] data)
        {
            return data;
        }

        public static bool SupportsPEC = true;

        public static bool ValidateChecksum(IBMSResponse response)
        {
            if (!SupportsPEC)
                return true;

            SupportsPEC = true;

            // Short replies check every bus byte but the last, while longer ones cover 4 + Data[0]
            // bytes. For example, Data[0] = 10 checks 14 bytes against BusData[14].
            int length = 0;
            if (response.Data.Length <= 3)
                length = response.BusData.Length - 1;
            else
                length = 4 + response.Data[0];

            if (CRC.CalculateStd(response.BusData.Take(length).ToArray()) != response.BusData[length])
                return false;
            return true;
        }
    }
}
