/*
 * Parses a received converter buffer back into ID, length and payload, using the same layout as
 * CanMessage.GetDataBuffer.
 */
using System;

namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    internal class CanReceivedMessage : CanMessage
    {
        public CanReceivedMessage(Byte[] data)
        {
            // A null buffer leaves the ID and length at 0, so IsEmptyBuffer reports true.
            if (data != null)
            {
                this.CanMessageID = BitConverter.ToUInt32(data, 0);
                this.DataLength = data[4];
                this.MessageData = new Byte[this.DataLength];
                // Throws if the buffer is shorter than 5 + DataLength; the converter device
                // catches this as an error.
                Array.Copy(data, 5, this.MessageData, 0, this.DataLength);

                this.CompleateData = data;
            }
        }

        /// <summary>
        /// Returns the BinaryReader stream buffer
        /// </summary>
        public Byte[] CompleateData { get; private set; }

        internal bool IsEmptyBuffer()
        {
            // The converter returns an all-zero frame when nothing has been received.
            return (this.CanMessageID == 0) && (this.DataLength == 0);
        }
    }
}
