using BelnoRo.BMS.Galmetra.ConverterDevice;
using System;

namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    /// <summary>
    /// Implementation according to ISO 15765-2
    /// Limited implementation for BMS9K bootloader
    /// see also ISO13400
    /// 
    /// 
    /// Controller to Device (P2CAN_Client)
    /// export PATH=$PATH:/opt/bin
    /// cansend vcan09 80400400#035331
    /// </summary>
    internal partial class CanISOTpMessage : CanMessage
    {
        /// <summary>
        /// ISO-TP PCI, Byte[0]: Bits 0..3
        /// </summary>
        internal enum MessageType
        {
            /// <summary>
            /// These values are shifted into the high nibble of byte 0 on send and compared against
            /// it on decode.
            /// </summary>
            Single = 0,
            First = 1,
            Consecutive = 2,
            FlowControl = 3,
            Read = 4
        }

        /// <summary>
        /// ISO-TP Flow Control, Byte[0]: Bits 6, 7
        /// </summary>
        internal enum FlowControl
        {
            /// <summary>
            /// The values are cast to byte and masked before sending, so only the masked bits ever
            /// reach the frame.
            /// </summary>
            Ready = 0x0,                // CTS
            NotReady = 0x1,             // WT
            Overflow = 0x10,            // OVFLW
        }

        internal enum ReadRequest
        {
            Read = 1
        }


        public MessageType MsgType { get; set; }
        public byte ReadIndex { get; set; }
        public ushort ReadLength { get; set; }
        public ushort ObjectID { get; set; }
        public byte[] PayloadData { get; set; }
    }


}
