/*
 * Byte-level bootloader transport: single characters, block reads, write-then-read exchanges,
 * input reset and a timeout.
 */
namespace BelnoRo.Devices.Inverters.Bootloaders.V2
{
    public interface ICommunication
    {
        void ResetInput();
        bool PutChar(int chr);
        int GetChar();
        byte[] WriteRead(byte[] data, int readLength);
        byte[] Read(int length);
        int Timeout { get; set; }
    }
}
