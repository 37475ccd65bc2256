/*
 * Holds a CAN frame's ID, length and payload, and flattens them into the byte layout written to
 * the converter.
 */
using System;

namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    internal class CanMessage
    {
        public UInt32 CanMessageID { get; set; }
        public Byte DataLength { get; set; }
        public Byte[] MessageData { get; set; }

        public Byte[] GetDataBuffer()
        {
            // Layout: four ID bytes in host byte order, the length at [4], then the payload from
            // [5]. DataLength 3 gives 8 bytes.
            Byte[] msgBuffer = new Byte[5 + DataLength]; // CAN_SND_DATALEN value not included in CAN checksum
            BitConverter.GetBytes(CanMessageID).CopyTo(msgBuffer, 0);
            msgBuffer[4] = this.DataLength;

            // Payload is copied only for lengths 1 to 8, and MessageData must hold at least
            // DataLength bytes.
            if (DataLength > 0 && DataLength <= 8)
            {
                Array.Copy(this.MessageData, 0, msgBuffer, 5, this.DataLength);
            }
            return msgBuffer;
        }
    }
}
