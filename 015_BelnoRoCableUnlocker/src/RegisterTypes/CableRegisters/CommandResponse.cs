using System.Runtime.InteropServices;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The bootloader status register as the cable sends it: one BootloaderResponse byte followed
    /// by the little-endian flash address of the last command.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CommandResponse
    {
        public BootloaderResponse Status;
        public uint FlashAddress;
    }

    /// <summary>
    /// The codes of the bootloader status byte, those of the firmware update library;
    /// CommunicationError (0xff) stands for a status that could not be read.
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
