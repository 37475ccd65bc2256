using System;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// BMS bus counters that a tester reports in its BMS statistics transfer, one set per
    /// direction, counted by failure code.
    /// </summary>
    public class DeviceBmsStatistics
    {
        public struct Counters
        {
            public ulong Success;
            public ulong General;
            public ulong DeviceNak;
            public ulong RegisterNak;
            public ulong DataNak;
            public ulong LoopbackFailed;
            public ulong BusBusy;
            public ulong Timedout;
            public ulong ClaimFailed;
            public ulong InvalidMode;
            public ulong WriteFailed;
            public ulong UsartClaimFailed;
            public ulong InvalidBatChannel;
            public ulong UsartBreakFailed;
            public ulong InvalidArguments;
            public ulong PeriphDisabled;
            public ulong Unknown;
        }

        public DateTime LastReceived;
        public ulong BusResets;
        public ulong RxRestarted;
        public ulong TxRestarted;
        public Counters Rx;
        public Counters Tx;

        public void Reset()
        {
            BusResets = RxRestarted = TxRestarted = 0;
            Rx = Tx = new Counters();
        }

        public override string ToString() => Utils.Format("bus resets {0}, rx ok {1} restarted {2}, tx ok {3} restarted {4}", BusResets, Rx.Success, RxRestarted, Tx.Success, TxRestarted);
    }
}
