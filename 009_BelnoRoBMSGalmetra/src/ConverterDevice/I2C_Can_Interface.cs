namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    /// <summary>
    /// Memory Map, Table 1
    /// </summary>
    internal class I2C_Can_Interface
    {
        /// <summary>
        /// I²C Byte Address of Command
        /// </summary>
        public const byte I2C_ADDR_CMD = 0x00;

        /// <summary>
        /// I²C Byte Address of CAN Message Buffer — Read
        /// </summary>
        public const byte I2C_ADDR_CAN_RCV_DATA = 0x10;

        /// <summary>
        ///  I²C Byte Address of CAN Read Data Length
        /// </summary>
        public const byte I2C_ADDR_CAN_RCV_DATALEN = 0x10;

        /// <summary>
        /// I²C Byte Address of CAN Message Buffer — Write
        /// </summary>
        public const byte I2C_ADDR_CAN_SND_DATA = 0x20;

        /// <summary>
        /// I²C Byte Address of CAN Write Data Length
        /// </summary>
        public const byte I2C_ADDR_CAN_SND_DATALEN = 0x10;

        /// <summary>
        /// Size in bytes of the checksum added to I²C transfers.
        /// </summary>
        public const byte I2C_CRC_SIZE = 0x02;

        public const byte I2C_IDADDR_START = 0x00;
        /// <summary>
        /// 7-bit slave address; it is shifted left by one when framed for the bus.
        /// </summary>
        public const byte CMD_ADDRESS = 0x50;
        public const byte ID_ADDRESS = 0x55;
        public const byte BOOTLOAD_ADDRESS = 0x60;
    }

}
