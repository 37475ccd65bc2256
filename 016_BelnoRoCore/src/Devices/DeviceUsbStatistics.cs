using System;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// USB link counters and timing values that a tester reports in its USB statistics transfer.
    /// </summary>
    public class DeviceUsbStatistics
    {
        public DateTime LastReceived;
        public ushort RxFifoFull;
        public ushort RxReTransmits;
        public ushort RxInvalidLength;
        public ushort RxInvalidID;
        public ushort RxHangs;
        public ushort TxDropped;
        public ushort TxNacked;
        public ushort TxTimedout;
        public ushort TxBusyBlocked;
        public ushort NotConfigured;
        public ushort UsbResets;
        public ushort InvPacketLoss;
        public uint AverageBmsCommCycles;
        public uint AnalogProcessingTime;
        public uint LastFromPc;
        public uint LastToPc;
        public uint LastInterrupt;
        public byte BkpInitializes;

        public override string ToString() => Utils.Format("rx (full {0}, retransmits {1}, length {2}, id {3}, hangs {4}) tx (dropped {5}, nacked {6}, timed out {7}, blocked {8}) resets {9}",
            RxFifoFull, RxReTransmits, RxInvalidLength, RxInvalidID, RxHangs, TxDropped, TxNacked, TxTimedout, TxBusyBlocked, UsbResets);
    }
}
