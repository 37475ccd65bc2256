using System.Runtime.InteropServices;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// The authentication control register as the device sends it: where the running
    /// authentication command stands and which part of the data block it offers or expects.
    /// Packed, little endian, 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthenticationStatus
    {
        /// <summary>
        /// Stands in for a status that could not be read.
        /// </summary>
        public static readonly AuthenticationStatus FailureStatus = new AuthenticationStatus { State = AuthState.Finished, Status = AuthStatus.Failed };

        public AuthState State;
        public AuthStatus Status;
        /// <summary>
        /// Index of the data block the device offers (reading) or expects (writing).
        /// </summary>
        public ushort DataPart;
        /// <summary>
        /// Number of valid bytes in the offered data block.
        /// </summary>
        public ushort PartLength;

        public bool Failure => Status != AuthStatus.Ok && Status != AuthStatus.Busy && Status != AuthStatus.Ignore;
        public bool HasData => State == AuthState.WaitingRead;
        public bool ExpectsData => State == AuthState.WaitingWrite;
        public bool HasCompleted => State == AuthState.Finished;

        public override string ToString() => $"{State}/{Status} (part {DataPart}, {PartLength} bytes)";
    }
}
