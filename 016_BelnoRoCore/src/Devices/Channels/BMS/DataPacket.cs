using System.Linq;

namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// A BMS bus reply as the analyzer hands it over: the addressed device and action, the start
    /// register, the result code and the bytes read. Data holds at least the status byte, also
    /// when nCount is 0.
    /// </summary>
    public struct DataPacket
    {
        public byte nDevice;
        public byte nReadWrite;
        public byte nStartAddress;
        public byte nCount;
        public FailureCode ErrorCode;
        public byte[] Data;

        public byte this[int index] => Data[index];

        /// <summary>
        /// The nCount bytes read.
        /// </summary>
        public byte[] GetBytes() => Data?.Take(nCount).ToArray();

        public override string ToString() =>
            $"device: 0x{nDevice:X2}, action: 0x{nReadWrite:X2}, register: 0x{nStartAddress:X2}, count: {nCount}, result: {ErrorCode}, data: {Data?.ToAsciiArray()}";
    }
}
