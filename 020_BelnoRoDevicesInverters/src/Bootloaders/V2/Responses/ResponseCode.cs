/*
 * Bootloader reply codes Ack, Nack and App, each one byte.
 */
namespace BelnoRo.Devices.Inverters.Bootloaders.V2.Responses
{
    public enum ResponseCode : byte
    {
        Ack = 0x79,
        Nack = 0x1F,
        App = 0xA8
    }
}
