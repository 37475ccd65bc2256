using System;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    /// <summary>
    /// The bootloader status register read as the outcome of the last control command: one
    /// BootloaderResponse byte followed by the little-endian flash address the command worked on.
    /// A failed read gives CommunicationError.
    /// </summary>
    internal class CommandResponse
    {
        internal const int Size = 5;

        internal CommandResponse(ISBSResponse response)
        {
            Response = response;
            var valid = response != null && response.Success && response.Data != null && response.Data.Length >= Size;
            Status = valid ? (BootloaderResponse)response.Data[0] : BootloaderResponse.CommunicationError;
            FlashAddress = valid ? BitConverter.ToUInt32(response.Data, 1) : 0;
        }

        internal ISBSResponse Response { get; }

        internal BootloaderResponse Status { get; }

        internal uint FlashAddress { get; }

        public override string ToString() => $"{Status} at 0x{FlashAddress:X8} ({Response})";
    }

    /// <summary>
    /// The codes of the bootloader status byte; CommunicationError (0xff) stands for a status
    /// that could not be read.
    /// </summary>
    internal enum BootloaderResponse : byte
    {
        Ok = 0x00,
        Failed = 0x01,
        Busy = 0x02,
        UnexpectedCommand = 0x03,
        UnexpectedParameter = 0x04,
        CommunicationError = 0xff
    }
}
