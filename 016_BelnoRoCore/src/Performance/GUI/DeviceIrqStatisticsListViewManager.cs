/*
 * Presents a device's interrupt counters as list view rows whose values are pulled on demand. The
 * constructor builds a fixed set of rows, each holding a delegate that reads one field of the
 * device's LastIrqStatistics. Update asks every row to re-read, and a row rewrites its text only
 * when the value changed. The data source never changes after construction, so UpdateSources is a
 * no-op, and ResetStats delegates to the statistics object's own Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{
    public class DeviceIrqStatisticsListViewManager : StatisticsListViewManager
    {
        /// <summary>
        /// Filled once in the constructor and never replaced, so the rows handed out through
        /// ListViewItems are the same objects Update edits.
        /// </summary>
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        public DeviceIrqStatisticsListViewManager(IDevice device)
        {
            Device = device;

            // Each delegate captures the device parameter and reads device.LastIrqStatistics
            // afresh on every call, so rows show whichever statistics object the device exposes at
            // update time. Before the first Update a row shows default(T) formatted through "{0}",
            // such as "0" for the counters.
            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<DateTime>("Last updated", () => device.LastIrqStatistics.LastReceived),

                new SynchronizedStatsListViewItem<ulong>("ADC Success",  () => device.LastIrqStatistics.AdcSuccess),
                new SynchronizedStatsListViewItem<ulong>("ADC Missed",   () => device.LastIrqStatistics.AdcMissed),
                new SynchronizedStatsListViewItem<ulong>("ADC Error",    () => device.LastIrqStatistics.AdcError),

                new SynchronizedStatsListViewItem<ulong>("PendSV Success", () => device.LastIrqStatistics.PendSvSuccess),
                new SynchronizedStatsListViewItem<ulong>("PendSV Missed",  () => device.LastIrqStatistics.PendSvMissed),

                new SynchronizedStatsListViewItem<ulong>("DAC Success", () => device.LastIrqStatistics.DacSuccess),
                new SynchronizedStatsListViewItem<ulong>("DAC Missed",  () => device.LastIrqStatistics.DacMissed),
                new SynchronizedStatsListViewItem<ulong>("DAC Error",   () => device.LastIrqStatistics.DacError),

                new SynchronizedStatsListViewItem<ulong>("NTC Success", () => device.LastIrqStatistics.NtcSuccess),
                new SynchronizedStatsListViewItem<ulong>("NTC Missed",  () => device.LastIrqStatistics.NtcMissed),
                new SynchronizedStatsListViewItem<ulong>("NTC Error",   () => device.LastIrqStatistics.NtcError),

                new SynchronizedStatsListViewItem<ulong>("Fan Success", () => device.LastIrqStatistics.FanSuccess),
                new SynchronizedStatsListViewItem<ulong>("Fan Missed",  () => device.LastIrqStatistics.FanMissed),

                new SynchronizedStatsListViewItem<ulong>("Booster Ticks",      () => device.LastIrqStatistics.BoosterTicks),
                new SynchronizedStatsListViewItem<ulong>("Booster PWM Cycles", () => device.LastIrqStatistics.BoosterPwmCycle),

                new SynchronizedStatsListViewItem<ulong>("Discharger Initializes",           () => device.LastIrqStatistics.InvInitializes),
                new SynchronizedStatsListViewItem<ulong>("Discharger Missed Responses",      () => device.LastIrqStatistics.InvWaitForResponse),
                new SynchronizedStatsListViewItem<ulong>("Discharger Fifo Full",             () => device.LastIrqStatistics.InvCommFifoFull),
                new SynchronizedStatsListViewItem<ulong>("Discharger Commands Send",         () => device.LastIrqStatistics.InvCommandsSend),
                new SynchronizedStatsListViewItem<ulong>("Discharger Responses Received",    () => device.LastIrqStatistics.InvResponseReceived),
                new SynchronizedStatsListViewItem<ulong>("Discharger Comm Errors",           () => device.LastIrqStatistics.InvCommErrors),
                new SynchronizedStatsListViewItem<ulong>("Discharger Early Retries",         () => device.LastIrqStatistics.InvCommHoldOff),
                new SynchronizedStatsListViewItem<ulong>("Discharger Pauses",                () => device.LastIrqStatistics.InvPaused),
                new SynchronizedStatsListViewItem<ulong>("Internal Comm Success",            () => device.LastIrqStatistics.InvIntCommSuccess),
                new SynchronizedStatsListViewItem<ulong>("Internal Comm Retried",            () => device.LastIrqStatistics.InvIntCommRetried),
                new SynchronizedStatsListViewItem<ulong>("Internal Comm Failed",             () => device.LastIrqStatistics.InvIntCommFailed),
                new SynchronizedStatsListViewItem<ulong>("Discharger Pauses (Optimized)",    () => device.LastIrqStatistics.InvPauseOptimized),
                new SynchronizedStatsListViewItem<ulong>("Discharger Comm Blocked",          () => device.LastIrqStatistics.InvCommBlocked),
                new SynchronizedStatsListViewItem<ulong>("Discharger Resumed",               () => device.LastIrqStatistics.InvResumed),
                new SynchronizedStatsListViewItem<ulong>("Discharger Borrow Success",        () => device.LastIrqStatistics.InvBorrowSuccess),
                new SynchronizedStatsListViewItem<ulong>("Discharger Borrow Failed",         () => device.LastIrqStatistics.InvBorrowFailed),
                new SynchronizedStatsListViewItem<ulong>("Discharger Borrow Returned", () => device.LastIrqStatistics.InvBorrowReturned),

            });
        }

        /// <summary>
        /// Returns false because the rows are bound to the constructor's device and there is
        /// nothing to rebind; TransactionManagerListViewManager is the variant that rebuilds its
        /// rows.
        /// </summary>
        public override bool UpdateSources(object stats)
        {
            return false;
        }

        /// <summary>
        /// This sets ListViewItem text, so it belongs on the thread that owns the list view.
        /// </summary>
        public override void Update()
        {
            foreach (var view in _views)
                view.Update();
        }

        public override object Statistics => Device.LastIrqStatistics;

        /// <summary>
        /// Rows are not cleared here; the next Update redraws any row whose value the reset
        /// changed.
        /// </summary>
        public override void ResetStats() => Device.LastIrqStatistics.Reset();

        public IDevice Device { get; }
        /// <summary>
        /// Returns a new array on each access, but filled with the same row instances.
        /// </summary>
        public override ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
    }
}
