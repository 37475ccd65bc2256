/*
 * Builds the CAN request frames for register reads and writes, and the device address picks a pair
 * of CAN IDs from DeviceAddressMapping. Frame 0 of a read carries the index, total length and
 * register, and later reads carry only the index. Frame 0 of a write carries the index, total
 * length plus one, register and up to 5 data bytes, and later ones carry the index and up to 7.
 */
using System;
using System.Collections.Generic;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    /// <summary>
    /// Pairs the CAN ID used for writes to a device with the one used for reads.
    /// </summary>
    internal class DeviceMapping
    {
        public DeviceMapping(UInt32 writeid, UInt32 readid)
        {
            WriteID = writeid;
            ReadID = readid;
        }

        public UInt32 WriteID { get; }
        public UInt32 ReadID { get; }
    }

    internal static class CanMessages
    {
        internal static CanSendMessages CreateBMSReadSBSRegisterMessage(Byte deviceAddress, Byte regaddress, Byte TotalReadLength, int readindex)
        {
            CanSendMessages msg = new CanSendMessages();

            // The dictionary indexer throws KeyNotFoundException for any address other than 11 or
            // 84.
            msg.CanMessageID = DeviceAddressMapping[deviceAddress].ReadID;

            if (readindex == 0)
            {
                msg.DataLength = DLC_ID_READ_REG_FirstRequest;
                msg.MessageData = new byte[msg.DataLength];
                msg.MessageData[0] = (Byte)readindex;
                msg.MessageData[1] = TotalReadLength;
                msg.MessageData[2] = regaddress;
            }
            else
            {
                msg.DataLength = DLC_ID_READ_REG_NextRequest;
                msg.MessageData = new byte[msg.DataLength];
                msg.MessageData[0] = (Byte)readindex;
            }
            return msg;
        }

        internal static CanSendMessages CreateBMSWriteSBSRegisterMessage(Byte deviceAddress, Byte regaddress, Byte TotalDataLength, Byte writeindex, Byte[] data)
        {
            // An oversized chunk yields null instead of an exception, so callers must check the
            // result.
            if (writeindex == 0 && data.Length > MAX_FIRST_WRITE_MESSAGE_SIZE)
                return null;
            if (data.Length > MAX_WRITE_MESSAGE_SIZE)
                return null;

            CanSendMessages msg = new CanSendMessages();

            msg.CanMessageID = DeviceAddressMapping[deviceAddress].WriteID;

            if (writeindex == 0)
            {
                // The first frame has 3 header bytes plus at most 5 data bytes, and later frames 1
                // plus at most 7, so every frame stays within 8 bytes.
                msg.DataLength = (byte)(DLC_ID_WRITE_REG_FirstHeader + data.Length);
                msg.MessageData = new byte[msg.DataLength];
                msg.MessageData[0] = writeindex;
                // The length field counts itself, so 12 payload bytes are sent as 13.
                msg.MessageData[1] = (byte)(TotalDataLength + LENGTH_FIELD_LENGTH);
                msg.MessageData[2] = regaddress;
                Array.Copy(data, 0, msg.MessageData, 3, data.Length);
            }
            else
            {
                msg.DataLength = (byte)(DLC_ID_WRITE_REG_DataHeader + data.Length);
                msg.MessageData = new byte[msg.DataLength];
                msg.MessageData[0] = writeindex;
                Array.Copy(data, 0, msg.MessageData, 1, data.Length);
            }
            return msg;
        }

        /// <summary>
        /// Each read ID is its write ID plus one: 0xE0 with 0xE1, and 0xF0 with 0xF1.
        /// </summary>
        public const UInt32 ID_WRITE_APP_REG = 0x000E0;
        public const UInt32 ID_WRITE_BL_REG = 0x000F0;
        public const Byte DLC_ID_WRITE_REG_FirstHeader = 3;
        public const Byte DLC_ID_WRITE_REG_DataHeader = 1;
        public const Byte MAX_FIRST_WRITE_MESSAGE_SIZE = 5;
        public const Byte MAX_WRITE_MESSAGE_SIZE = 7;

        public const UInt32 ID_READ_APP_REG = 0x000E1;
        public const UInt32 ID_READ_BL_REG = 0x000F1;
        /// <summary>
        /// A first read request is 3 bytes long, and each later one is 1 byte.
        /// </summary>
        public const Byte DLC_ID_READ_REG_FirstRequest = 3;
        public const Byte DLC_ID_READ_REG_NextRequest = 1;
        public const Byte MAX_READ_MESSAGE_SIZE = 7;

        public const Byte REGISTER_FIELD_LENGTH = 0x01;

        public const Byte LENGTH_FIELD_LENGTH = 0x01;

        public const Byte CHECKSUM_FIELD_LENGTH = 0x01;

        private static readonly Dictionary<Byte, DeviceMapping> DeviceAddressMapping = new Dictionary<byte, DeviceMapping>()
        {
            {11, new DeviceMapping(ID_WRITE_APP_REG, ID_READ_APP_REG)},
            {84, new DeviceMapping(ID_WRITE_BL_REG, ID_READ_BL_REG)}
        };
    }
}
