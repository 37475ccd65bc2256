/*
 * Builds the outgoing ISO-TP frames CanTp needs: the read request that opens a transfer and the
 * flow control frame sent between received frames.
 */
using BelnoRo.BMS.Galmetra.ConverterDevice;
using static BelnoRo.BMS.Galmetra.ISO_TP.CanISOTpMessage;

namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    internal static class CanMessageGenerator
    {
        internal static BelnoRo.BMS.Galmetra.ConverterDevice.CanMessage
            CanTP_GenerateReadRequestMessage(uint MsgID, ushort ObjectID)
        {
            // The frame is three bytes: 2, then the ObjectID's low byte, then its high byte.
            return new CanISOTpMessage_ReadReq(MsgID, ObjectID);
        }

        /// <summary>
        /// The defaults give a Ready frame with block size 0 and separation time 10; CanTp passes a
        /// block size of 1.
        /// </summary>
        internal static CanMessage CanTP_GenerateFlowControlMessage(uint MsgID, FlowControl fc = FlowControl.Ready, byte BlockSize = 0, byte SeperationTime = 10)
        {
            return new CanISOTpMessage_FlowControl(MsgID, fc, BlockSize, SeperationTime);
        }
    }
}
