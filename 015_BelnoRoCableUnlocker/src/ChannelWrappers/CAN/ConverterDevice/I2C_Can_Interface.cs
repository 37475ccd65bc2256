/*
 * Holds byte constants for an I2C link to a CAN interface, and this class only declares them.
 */
using System;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    internal class I2C_Can_Interface
    {
        public const Byte I2C_ADDR_CMD = 0x000;
        /// <summary>
        /// RCV_DATA, RCV_DATALEN and SND_DATALEN all hold 0x10.
        /// </summary>
        public const Byte I2C_ADDR_CAN_RCV_DATA = 0x010;
        public const Byte I2C_ADDR_CAN_RCV_DATALEN = 0x010;
        public const Byte I2C_ADDR_CAN_SND_DATA = 0x020;
        public const Byte I2C_ADDR_CAN_SND_DATALEN = 0x010;
        public const Byte I2C_CRC_SIZE = 0x02;
        public const Byte I2C_IDADDR_START = 0x000;
        public const Byte CMD_ADDRESS = 0x050;
        public const Byte ID_ADDRESS = 0x055;
        public const Byte BOOTLOAD_ADDRESS = 0x60;
    }
}
