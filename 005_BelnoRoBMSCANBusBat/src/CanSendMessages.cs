/*
 * Holds one outgoing CAN frame and turns it into a byte buffer: four ID bytes in BitConverter
 * order, one length byte, then the payload.
 */
namespace BelnoRo.BMS.CANBus_Bat
{
    using System;

    class CanSendMessages
    {
        public CanSendMessages()
        {
        }

        public UInt32 CanMessageID { get; set; }

        public byte DataLength { get; set; }

        public byte[] MessageData { get; set; }

        public byte[] GetDataBuffer()
        {
            // The buffer is 5 + DataLength bytes, so an 8-byte payload gives 13 bytes.
            var message = new byte[5 + this.DataLength];

            BitConverter.GetBytes(this.CanMessageID).CopyTo(message, 0);
            message[4] = this.DataLength;
            // The payload is copied only for lengths 1–8. Otherwise the bytes after the header
            // stay zero.
            if (this.DataLength > 0 && this.DataLength <= 8)
            {
                Array.Copy(this.MessageData, 0, message, 5, this.DataLength);
            }

            return message;
        }
    }
}
