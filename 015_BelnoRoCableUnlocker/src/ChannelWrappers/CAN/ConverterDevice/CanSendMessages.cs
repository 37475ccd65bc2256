/*
 * Holds an outgoing CAN frame and serialises it as 4 ID bytes, a length byte and then the data.
 */
using System;
using BelnoRo.Core;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class CanSendMessages
    {
        public UInt32 CanMessageID { get; set; }

        public Byte DataLength { get; set; }

        public Byte[] MessageData { get; set; }

        public virtual Byte[] GetDataBuffer()
        {
            var buffer = new byte[5 + DataLength];
            BitConverter.GetBytes(CanMessageID).CopyTo(buffer, 0);
            buffer[4] = DataLength;
            // The buffer is always 5 + DataLength bytes long, but data is copied only for lengths
            // 1 to 8, and otherwise the tail stays zero.
            if ((DataLength > 0) && (DataLength <= 8))
                Array.Copy(MessageData, 0, buffer, 5, DataLength);
            return buffer;
        }


        public override string ToString()
        {
            return $"CanSendMsg: ID: {CanMessageID:X2} - Len: {DataLength} - Data: {Utils.ToAsciiArray(MessageData, ":", "X2")}";
        }
    }
}
