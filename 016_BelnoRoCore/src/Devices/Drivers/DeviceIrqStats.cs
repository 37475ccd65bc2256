using System.Runtime.InteropServices;

namespace BelnoRo.Core.Devices.Drivers
{
    /// <summary>
    /// One interrupt statistics report of a tester, as DeviceIrqStatistics adds it up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceIrqStats
    {
        public uint AdcSuccess;
        public uint AdcMissed;
        public uint AdcError;
        public uint PendSvSuccess;
        public uint PendSvMissed;
        public uint DacSuccess;
        public uint DacMissed;
        public uint DacError;
        public uint NtcSuccess;
        public uint NtcMissed;
        public uint NtcError;
        public uint FanSuccess;
        public uint FanMissed;
        public uint BoosterTicks;
        public uint BoosterPwmCycle;
        public uint InvInitializes;
        public uint InvWaitResponse;
        public uint InvCommFifoFull;
        public uint InvCommandSend;
        public uint InvResponseReceived;
        public uint InvCommErrors;
        public uint InvCommHoldOff;
        public uint InvPaused;
        public uint InvPauseOptimized;
        public uint InvCommBlocked;
        public uint InvResumed;
        public uint InvIntCommSuccess;
        public uint InvIntCommRetried;
        public uint InvIntCommFailed;
        public uint InvBorrowSuccess;
        public uint InvBorrowFailed;
        public uint InvBorrowReturned;
    }
}
