using BelnoRo.BMS.Galmetra.ConverterDevice;
using BelnoRo.Core.Devices.Channels.BMS;
using System;
using System.Linq;
using static BelnoRo.BMS.Galmetra.ISO_TP.CanISOTpMessage;

namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    /// <summary>
    /// Implementation according to ISO 15765-2
    /// Limited implementation for BMS9K bootloader
    /// </summary>

    /// <summary>
    /// Single frame for ISO-TP
    /// 
    /// Device to Host (see Activity Diagram for ReadFlashBlock DD page 16)
    /// -------------------------------------------------------------------
    /// CAN MsgID::    0x80400400
    /// 
    /// ISO-TP Byte[0]:
    ///  - Bits 4..7: ISO-TP 'PCI': 0x0
    ///  - Bit 0..3:  ISO-TP 'SF_DL' : 0x3
    /// 
    /// ISO-TP Byte[1]:
    ///  - Bits 0..7: Object Id
    ///  
    /// ISO-TP Byte[2]:
    ///  - Bits 0..7: Object Id, unused but required, written as 0xFF
    /// 
    /// </summary>
    internal class CanISOTpMessage_Single : CanISOTpMessage
    {
        private CanISOTpMessage_Single() : base()
        {
            MsgType = MessageType.Single;
        }

        /// <summary>
        /// Builds a 3-byte single-frame request: byte 0 carries the frame type in the high nibble
        /// and the low 4 bits of ReadLength, bytes 1 and 2 carry ObjectID low byte first. Example:
        /// ReadLength 3, ObjectID 0x0101 gives 03 01 01.
        /// </summary>
        public CanISOTpMessage_Single(uint MsgID, byte ReadLength, ushort ObjectID)
        {
            MsgType = MessageType.Single;
            CanMessageID = MsgID;
            DataLength = 3;
            byte HighNibbleMsgType = (byte)MessageType.Single;
            this.ReadLength = ReadLength;
            this.ObjectID = ObjectID;
            PayloadData = new byte[0];

            MessageData = new byte[3];
            // Only the low nibble of ReadLength fits, so values above 15 are silently truncated
            // here.
            MessageData[0] = (byte)((HighNibbleMsgType << 4) | (ReadLength & 0xF));
            MessageData[1] = (byte)(ObjectID & 0xFF);
            MessageData[2] = (byte)((ObjectID >> 8) & 0xFF);
        }

        /// <summary>
        /// Expects at least 3 data bytes; anything after byte 2 becomes the payload. ObjectID is
        /// read back low byte first, matching the encoder above.
        /// </summary>
        public static CanISOTpMessage Decode(CanMessage message)
        {
            return new CanISOTpMessage_Single()
            {
                CanMessageID = message.CanMessageID,
                DataLength = message.DataLength,
                MessageData = message.MessageData,
                MsgType = MessageType.Single,
                ReadLength = (byte)(message.MessageData[0] & 0xF),
                ObjectID = (ushort)(message.MessageData[1] | (message.MessageData[2] << 8)),
                PayloadData = message.MessageData.Skip(3).ToArray(),
            };
        }
    }

    /// <summary>
    /// First frame for ISO-TP
    /// 
    /// Device to Host (see Activity Diagram for ReadFlashBlock DD page 16)
    /// -------------------------------------------------------------------
    /// CAN MsgID::    0x80400400
    /// 
    /// ISO-TP Byte[0]:
    ///  - Bits 4..7: ISO-TP 'PCI': 0x1
    ///  - Bit 0..3:  ISO-TP 'SF_DL' high nibble
    /// 
    /// ISO-TP Byte[1]:
    ///  - Bits 0..7: ISO-TP 'SF_DL' low nibble
    /// 
    /// ISO-TP Byte[2]:
    ///  - Bits 0..7: Object Id, unused but required, written as 0xFF
    /// 
    /// ISO-TP Byte[3]:
    ///  - Bits 0..7: Object Id, unused but required, written as 0xFF
    /// 
    /// </summary>
    internal class CanISOTpMessage_First : CanISOTpMessage
    {
        private CanISOTpMessage_First() : base()
        {
            MsgType = MessageType.First;
        }

        /// <summary>
        /// Builds a 4-byte first frame with a 12-bit length split across bytes 0 and 1. ReadLength
        /// is a byte here, so the high nibble written into byte 0 is always zero.
        /// </summary>
        public CanISOTpMessage_First(uint MsgID, byte ReadLength, ushort ObjectID)
        {
            MsgType = MessageType.First;
            CanMessageID = MsgID;
            DataLength = 4;
            byte HighNibbleMsgType = (byte)MessageType.First;

            MessageData = new byte[4];
            MessageData[0] = (byte)((HighNibbleMsgType << 4) | ((ReadLength >> 8) & 0xF));
            MessageData[1] = (byte)(ReadLength & 0xFF);
            // ObjectID is written high byte first here, while Decode below reads byte 2 as the low
            // byte, so encoding and decoding do not round-trip.
            MessageData[2] = (byte)((ObjectID >> 8) & 0xFF);
            MessageData[3] = (byte)(ObjectID & 0xFF);
        }

        /// <summary>
        /// Expects at least 4 data bytes. The length is 12 bits: example bytes 10 1A give (0x0
        /// &lt;&lt; 8) | 0x1A = 26. The payload starts at byte 4.
        /// </summary>
        public static CanISOTpMessage Decode(CanMessage message)
        {
            return new CanISOTpMessage_First()
            {
                CanMessageID = message.CanMessageID,
                DataLength = message.DataLength,
                MessageData = message.MessageData,
                MsgType = MessageType.First,
                ReadLength = (ushort)((message.MessageData[0] & 0xF) << 8 | message.MessageData[1]),
                ObjectID = (ushort)(message.MessageData[2] | (message.MessageData[3] << 8)),
                PayloadData = message.MessageData.Skip(4).ToArray(),
            };
        }
    }

    /// <summary>
    /// Consecutive for ISO-TP
    /// 
    /// Device to Host (see Activity Diagram for ReadFlashBlock DD page 16)
    /// -------------------------------------------------------------------
    /// CAN MsgID::    0x80400400
    /// 
    /// ISO-TP Byte[0]:
    ///  - Bits 4..7: ISO-TP 'PCI': 0x2
    ///  - Bit 0..3:  ISO-TP 'SF_DL' high nibble
    /// 
    /// ISO-TP Byte[1]:
    ///  - Bits 0..7: Object Id, unused but required, written as 0xFF
    /// 
    /// ISO-TP Byte[2]:
    ///  - Bits 0..7: Object Id, unused but required, written as 0xFF
    /// 
    /// </summary>
    internal class CanISOTpMessage_Consecutive : CanISOTpMessage
    {
        private CanISOTpMessage_Consecutive() : base()
        {
            MsgType = MessageType.Consecutive;
        }

        public byte ReadIndex { get; set; }

        /// <summary>
        /// Only the low nibble of ReadIndex is sent, so the sequence number wraps after 15.
        /// </summary>
        public CanISOTpMessage_Consecutive(uint MsgID, byte ReadIndex, ushort ObjectID)
        {
            MsgType = MessageType.Consecutive;
            CanMessageID = MsgID;
            DataLength = 3;
            byte HighNibbleMsgType = (byte)MessageType.Consecutive;
            this.ReadIndex = ReadIndex;

            MessageData = new byte[3];
            MessageData[0] = (byte)((HighNibbleMsgType << 4) | (ReadIndex & 0xF));
            MessageData[1] = (byte)(ObjectID & 0xFF);
            MessageData[2] = (byte)((ObjectID >> 8) & 0xFF);
        }

        /// <summary>
        /// Only the frame type and payload are recovered; the sequence nibble in byte 0 is not
        /// checked, so lost or repeated frames go unnoticed by the caller.
        /// </summary>
        public static CanISOTpMessage Decode(CanMessage message)
        {
            return new CanISOTpMessage_Consecutive()
            {
                CanMessageID = message.CanMessageID,
                DataLength = message.DataLength,
                MessageData = message.MessageData,
                MsgType = MessageType.Consecutive,
                PayloadData = message.MessageData.Skip(1).ToArray()
            };
        }
    }

    /// <summary>
    /// FlowControl for ISO-TP
    /// 
    /// Host to Device (see Activity Diagram for ReadFlashBlock DD page 16)
    /// -------------------------------------------------------------------
    /// CAN MsgID::    0x80400400
    /// 
    /// ISO-TP Byte[0]:
    ///  - Bits 4..7: ISO-TP 'PCI': 0x3
    ///  - Bit 0..3:  ISO-TP    'FC = Ready', 0x0
    /// 
    /// ISO-TP Byte[1]:
    ///  - Bits 0..7: ISO-TP 'BS = No limit', 0x0
    ///  
    ///  ISO-TP Byte[2]:
    ///  - Bits 0..7: ISO-TP 'STmin = 10ms'
    /// 
    /// </summary>
    internal class CanISOTpMessage_FlowControl : CanISOTpMessage
    {
        private CanISOTpMessage_FlowControl() : base()
        {
            MsgType = MessageType.FlowControl;
        }

        public FlowControl fc { get; set; }
        public byte BlockSize { get; set; }
        public byte SeperationTime { get; set; }

        /// <summary>
        /// The defaults describe a continue-to-send frame with no block limit and a 10 ms
        /// separation time, as in the summary above.
        /// </summary>
        public CanISOTpMessage_FlowControl(uint MsgID, FlowControl fc = FlowControl.Ready, byte BlockSize = 0, byte SeperationTime = 10)
        {
            MsgType = MessageType.FlowControl;
            CanMessageID = MsgID;
            DataLength = 3;
            byte HighNibbleMsgType = (byte)MessageType.FlowControl;
            this.fc = fc;
            this.BlockSize = BlockSize;
            this.SeperationTime = SeperationTime;

            MessageData = new byte[3];
            // The status is masked with 0x8, so Ready (0) and NotReady (1) both encode as 0, and
            // only bit 3 of the status can reach the wire.
            MessageData[0] = (byte)((HighNibbleMsgType << 4) | (((byte)fc) & 0x8));
            MessageData[1] = BlockSize;
            MessageData[2] = SeperationTime;
        }

        /// <summary>
        /// Needs at least 3 data bytes. Here the whole low nibble is taken as the status, unlike
        /// the encoder.
        /// </summary>
        public static CanISOTpMessage Decode(CanMessage message)
        {
            return new CanISOTpMessage_FlowControl()
            {
                CanMessageID = message.CanMessageID,
                DataLength = message.DataLength,
                MessageData = message.MessageData,
                MsgType = MessageType.FlowControl,
                fc = (FlowControl)(message.MessageData[0] & 0xF),
                BlockSize = message.MessageData[1],
                SeperationTime = message.MessageData[2]

            };
        }
    }

    /// <summary>
    /// Read Request to Battery
    /// 
    /// Host to Device 
    /// -------------------------------------------------------------------
    /// CAN MsgID::    0x80400400
    /// 
    /// RSME MM Bytes[0]:
    ///  - Bits 0..7: Length Coding of RSME.MM payload in nibbles, len 1
    ///  
    /// RSME MM Bytes[1]:
    ///  - Bits 8..11: ISO-TP 'PCI': 0x1
    ///  - Bit 12..15: Reads Request to Controller
    ///  
    /// RSME MM Bytes[2]:
    ///  - Bits 16..23: Address Extension (when used) len 2
    ///  
    /// RSME MM Bytes[3]:
    ///  - Bits 24..31: Object Id
    ///  
    /// RSME MM Bytes[4]:
    ///  - Bits 32..39: Object Id
    /// 
    ///  RESULT
    ///  20 01 XX YY
    /// 
    /// </summary>
    internal class CanISOTpMessage_ReadReq : CanISOTpMessage
    {
        private CanISOTpMessage_ReadReq() : base()
        {
            MsgType = MessageType.Read;
        }

        /// <summary>
        /// The request carries a fixed leading byte 2 followed by ObjectID low byte first. Example:
        /// ObjectID 0x0B gives 02 0B 00.
        /// </summary>
        public CanISOTpMessage_ReadReq(uint MsgID, ushort ObjectID)
        {
            // MsgType is set to First rather than Read on this path; only the private constructor
            // uses Read.
            MsgType = MessageType.First;
            CanMessageID = MsgID;
            DataLength = 3;

            MessageData = new byte[3];
            MessageData[0] = 2;
            MessageData[1] = (byte)(ObjectID & 0xFF);
            MessageData[2] = (byte)((ObjectID >> 8) & 0xFF);
        }
    }
}
