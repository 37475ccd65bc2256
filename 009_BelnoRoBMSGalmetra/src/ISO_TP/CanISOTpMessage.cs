using System;
using BelnoRo.BMS.Galmetra.ConverterDevice;

namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    partial class CanISOTpMessage : CanMessage
    {
#if false // a second copy of these members; ISO_TP/CanISOTpMessage_Fields.cs holds the ones built, with FlowControl's NotReady and Overflow
        #region Members

        public MessageType MsgType { get; set; }

        public ushort ObjectID { get; set; }

        public ushort ReadLength { get; set; }

        public byte[] PayloadData { get; set; }

        #endregion

        #region Flow Control

        public enum FlowControl
        {
            Ready,
            Wait,
            Overflow_finish
        }
        #endregion

        #region Message Types

        /// <summary>
        /// The values match the PCI type nibble in the high 4 bits of the first byte. Read (0xff)
        /// can never come from that nibble.
        /// </summary>
        public enum MessageType
        {
            Single = 0,
            First = 1,
            Consecutive = 2,
            FlowControl = 3,
            Read = 0xff
        }

        #endregion
#endif

        public static CanISOTpMessage Decode(CanMessage message)
        {
            // Empty or missing data yields null instead of an exception.
            if (message.MessageData == null || message.MessageData.Length == 0)
                return null;

            // The upper nibble of byte 0 selects the frame type; for example 0x10 gives First.
            MessageType msgType = (MessageType)((message.MessageData[0] >> 4 & 0x0F));

            switch (msgType)
            {
                case MessageType.Single:
                    return CanISOTpMessage_Single.Decode(message);

                case MessageType.First:
                    return CanISOTpMessage_First.Decode(message);

                case MessageType.Consecutive:
                    return CanISOTpMessage_Consecutive.Decode(message);

                case MessageType.FlowControl:
                    return  CanISOTpMessage_FlowControl.Decode(message);

                // Nibbles 4-15 are not frame types, so the message is dropped.
                default:
                    return null;
            }
        }
    }
}
