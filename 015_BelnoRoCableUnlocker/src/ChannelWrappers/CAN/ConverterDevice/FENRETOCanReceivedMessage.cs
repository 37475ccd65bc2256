/*
 * Splits a received frame's payload into a leading read index and the BMS data after it.
 * BMSBufferMerger keys frames by that index and takes BMS_DataLength bytes of BMS_Data.
 */
using System;
using BelnoRo.Core;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class FENRETOCanReceivedMessage : CanReceivedMessage
    {
        public Byte BMS_DataReadIndex { get; private set; }

       public Byte[] BMS_Data { get; private set; }

        public int BMS_DataLength { get; private set; }

        public FENRETOCanReceivedMessage(Byte[] data):
            base(data)
        {
            // A frame with no payload keeps index 0, length 0 and a null BMS_Data. For example, 8
            // payload bytes give the index plus 7 data bytes.
            if (DataLength >= 1)
            {
                BMS_DataReadIndex = MessageData[0];
                BMS_DataLength = DataLength - 1;
                BMS_Data = new byte[BMS_DataLength];
                Array.Copy(MessageData, 1, BMS_Data, 0, BMS_DataLength);
            }
        }

        public override String ToString()
        {
            return $"FENRETOCanReceiveMsg: ID: {CanMessageID:X2} - Len: {DataLength} - Data: {Utils.ToAsciiArray(MessageData, ":", "X2")} - Complete: {Utils.ToAsciiArray(CompleateData, ":", "X2")}\n"+
                   $"\t\tBMS Data: rdIndex: {BMS_DataReadIndex} - len: {BMS_DataLength} - data: {Utils.ToAsciiArray(BMS_Data, ":", "X2")}";
        }
    }
}
