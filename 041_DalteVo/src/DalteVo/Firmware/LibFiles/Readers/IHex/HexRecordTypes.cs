/*
 * Intel HEX record type codes, from data (0x00) to start linear address (0x05).
 */
namespace DalteVo.Firmware.LibFiles.Readers.IHex
{
    internal enum HexRecordTypes
    {
        Data = 0x00,
        EOF = 0x01,
        ExtendedAddress = 0x02,
        StartSegAddress = 0x03,
        ExtendedLinearAddress = 0x04,
        StartLinAddress = 0x05
    }
}
