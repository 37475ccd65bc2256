/*
 * Presents a device's USB statistics as list view rows pulled on demand. Each row holds a delegate
 * that reads one value from the device's LastUsbStatistics when Update runs, and a row rewrites
 * its text only when that value changed. The rows are fixed at construction, so UpdateSources does
 * nothing, and ResetStats asks the device itself to reset its statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{
    public class UsbStatsListViewManager : StatisticsListViewManager
    {
        /// <summary>
        /// Built once; ListViewItems hands out these same instances for Update to edit.
        /// </summary>
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();
        public UsbStatsListViewManager(IDevice device)
        {
            Device = device;
            // The delegates capture the device parameter and re-read LastUsbStatistics on each
            // call. The BMS time row divides the cycle average by 72, so 7200 shows as "100.000".
            // The analog row is rounded to a whole number by "{0:0}". The program row prints both
            // pc values as eight hex digits, so 0x8001234 appears as "0x08001234".
            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<DateTime>("Last updated", () => device.LastUsbStatistics.LastReceived),

                new SynchronizedStatsListViewItem<ushort>("RX Dropped",          () => device.LastUsbStatistics.RxFifoFull),
                new SynchronizedStatsListViewItem<ushort>("RX Re-transmits",     () => device.LastUsbStatistics.RxReTransmits),
                new SynchronizedStatsListViewItem<ushort>("RX Invalid Length",   () => device.LastUsbStatistics.RxInvalidLength),
                new SynchronizedStatsListViewItem<ushort>("RX Invalid ID",       () => device.LastUsbStatistics.RxInvalidID),
                new SynchronizedStatsListViewItem<ushort>("RX Hangs",            () => device.LastUsbStatistics.RxHangs),

                new SynchronizedStatsListViewItem<ushort>("TX Dropped (no-mem)",  () => device.LastUsbStatistics.TxDropped),
                new SynchronizedStatsListViewItem<ushort>("TX Nacked",            () => device.LastUsbStatistics.TxNacked),
                new SynchronizedStatsListViewItem<ushort>("TX Dropped",           () => device.LastUsbStatistics.TxDropped),
                new SynchronizedStatsListViewItem<ushort>("TX Timedout",          () => device.LastUsbStatistics.TxTimedout),
                new SynchronizedStatsListViewItem<ushort>("TX Delayed (queued)",  () => device.LastUsbStatistics.TxBusyBlocked),

                new SynchronizedStatsListViewItem<ushort>("Not configured",    () => device.LastUsbStatistics.NotConfigured),
                new SynchronizedStatsListViewItem<ushort>("USB Resets",        () => device.LastUsbStatistics.UsbResets),
                new SynchronizedStatsListViewItem<ushort>("Discharger Re-Synced", () => device.LastUsbStatistics.InvPacketLoss),

                new SynchronizedStatsListViewItem<double>("BMS Comm Time (avg) [ms]", () => device.LastUsbStatistics.AverageBmsCommCycles / 72d, "{0:0.000}"),
                new SynchronizedStatsListViewItem<double>("Analog processing time [ms]", () => device.LastUsbStatistics.AnalogProcessingTime, "{0:0}"),

                new SynchronizedStatsListViewItem<string>("Program Information", () => $"pc: (0x{device.LastUsbStatistics.LastFromPc:x8} -> 0x{device.LastUsbStatistics.LastToPc:x8}) - irq: {device.LastUsbStatistics.LastInterrupt}"),
                new SynchronizedStatsListViewItem<byte>("BKP Initializes (PVD triggers)", () => device.LastUsbStatistics.BkpInitializes),
                
            });
        }

        /// <summary>
        /// Returns false because the rows stay bound to the constructor's device, so there is no
        /// source to swap.
        /// </summary>
        public override bool UpdateSources(object stats)
        {
            return false;
        }

        /// <summary>
        /// This sets ListViewItem text, so call it on the thread that owns the list view.
        /// </summary>
        public override void Update()
        {
            foreach (var view in _views)
                view.Update();
        }

        public override object Statistics => Device.LastUsbStatistics;

        /// <summary>
        /// Resets through the device rather than the statistics object, and does nothing when
        /// Device is null.
        /// </summary>
        public override void ResetStats() => Device?.ResetDeviceStats();

        public IDevice Device { get; }
        public override ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
   }
}
