using DalteVo.Firmware.LibUpdate.Communication;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// The bootloader status register read as the outcome of the last control command: one
    /// BootloaderResponse byte followed by the little-endian flash address the device is at, the
    /// same layout as ComplexCommand. A failed read gives CommunicationError.
    /// </summary>
    internal class CommandResponse : BaseResponse
    {
        internal const int Size = 5;

        internal CommandResponse(ICommunicationResponse response)
            : base(response.ErrorCode, response.RegAddress, response.Data, response.BusData)
        {
            var valid = response.Success && Data != null && Data.Length >= Size;
            Status = valid ? (BootloaderResponse)Data[0] : BootloaderResponse.CommunicationError;
            FlashAddress = valid ? System.BitConverter.ToUInt32(Data, 1) : 0;
        }

        internal BootloaderResponse Status { get; }

        internal uint FlashAddress { get; }

        public override string ToString() => $"{Status} at 0x{FlashAddress:X8} ({base.ToString()})";
    }
}
