/*
 * Defines the command codes, status codes and byte-packed structures used to build bootloader and
 * authentication requests.
 */
using System.Runtime.InteropServices;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// Authentication commands. Must be in network order
    /// </summary>
    public enum AuthCommand : uint
    {
        None = 0x00,

        ReadConfig = 0x01,

        HmacSignature = 0x02,
        GetSignature = 0x03,

        /// <summary>
        /// Codes are grouped by their high nibble: 0x0_ for reads, 0x1_ for authenticate, 0x2_ for
        /// unlock and lock, 0x3_ for key exchange, and 0x4_ for secrets.
        /// </summary>
        Authenticate = 0x10,
        Unlock = 0x20,
        Lock = 0x21,

        KeyExReadHash = 0x30,
        KeyExWritePublicKey = 0x31,
        KeyExReadPublicKey = 0x32,
        KeyExReadSecret = 0x33,
        KeyExCloseSession = 0x3A,

        WriteSecret = 0x40,

        ApplySecret = 0x41
    }

    /// <summary>
    /// BootloaderResponse codes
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

    /// <summary>
    /// Authentication result codes
    /// </summary>
    public enum AuthStatus : byte
    {
        Ok = 0x00,
        /// <summary>
        /// Failed through UnexpectedParameter take the implicit values 0x01 to 0x04, the same
        /// values as the matching BootloaderResponse entries.
        /// </summary>
        Failed,
        Busy,
        UnexpectedCommand,
        UnexpectedParameter,
        Ignore = 0xff
    }

    /// <summary>
    /// Authentication state codes
    /// </summary>
    public enum AuthState : byte
    {
        Finished = 0x00,
        /// <summary>
        /// Implicit values run from WaitingRead at 0x01 to Installing at 0x04.
        /// </summary>
        WaitingRead,
        WaitingWrite,
        Calculating,
        Installing,
        Ignore = 0xff
    }

    /// <summary>
    /// Implicit values run from ErasePage at 0x01 to GotoApplication at 0x07.
    /// </summary>
    internal enum Commands : byte
    {
        ErasePage = 0x01,
        EraseChip,
        WriteData,
        ReadData,
        CheckCRC,
        GotoBootloader,
        GotoApplication
    }

    public enum ChecksumSection : uint
    {
        Application = 0,
        PatchConfig = 1,
        Eeprom = 2,
        FixedConfig = 3
    }

    #region Structs

    /// <summary>
    /// Sequential layout with Pack = 1 leaves no padding. The marshalled struct is 5 bytes: one
    /// byte of Command followed by the four-byte Argument.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ComplexCommand
    {
        [MarshalAs(UnmanagedType.U1)]
        internal Commands Command;

        internal uint Argument;
    }

    /// <summary>
    ///     Structure for calling authentication commands
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ComplexAuthCommand
    {
        /// <summary>
        /// U4 marshals the command as four bytes, so the whole struct is 8 bytes, with DataLength
        /// right after the command.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        internal AuthCommand Command;

        internal uint DataLength;
    }

    /// <summary>
    /// Marshals to a single byte holding only the command code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SimpleCommand
    {
        [MarshalAs(UnmanagedType.U1)]
        internal Commands Command;
    }

    /// <summary>
    /// Marshals to four bytes holding only the authentication command.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SimpleAuthCommand
    {
        [MarshalAs(UnmanagedType.U4)]
        internal AuthCommand Command;
    }

    #endregion
}
