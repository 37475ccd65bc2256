/*
 * Parses a raw received buffer in the layout that CanSendMessages.GetDataBuffer writes. That is a
 * 4-byte ID in machine byte order, a length byte at index 4, and then the data.
 */
using System;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class CanReceivedMessage
    {
        public UInt32 CanMessageID { get; private set; }

        public Byte DataLength { get; private set; }

        public Byte[] MessageData { get; private set; }

        public Byte[] CompleateData { get; private set; }

        public CanReceivedMessage(byte[] data)
        {
            // Null or empty input leaves the ID and length at zero and both arrays null.
            if (data == null || data.Length == 0) return;
            CanMessageID = BitConverter.ToUInt32(data, 0);
            DataLength = data[4];
            MessageData = new byte[DataLength];
            // This throws if the buffer holds fewer than 5 + DataLength bytes.
            Array.Copy(data, 5, MessageData, 0, DataLength);
            CompleateData = data;
        }

        public override string ToString()
        {
            return $"CanReceiveMsg: ID: {CanMessageID:X2} - Len: {DataLength} - Data: {Core.Utils.ToAsciiArray(MessageData, ":", "X2")} - Complete: {Core.Utils.ToAsciiArray(CompleateData, ":", "X2")}";
        }

        public string ToString(bool showComplete)
        {
            if (!showComplete)
            {
                return $"ID: 0x{CanMessageID:x3} len: {DataLength} ({Core.Utils.ToAsciiArray(MessageData, ":", "X2")})";
            }
            return ToString();
        }
    }
}
