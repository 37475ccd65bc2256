using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{

    /// <summary>
    /// Shows the bus counters of one device's last BMS statistics as fixed list view rows, built
    /// once for the lifetime of the manager.
    /// </summary>
    public class DeviceBmsStatisticsListViewManager : StatisticsListViewManager
    {
        #region Properties

        /// <summary>
        /// Builds a new array on each read, so callers that keep the result do not see rows added
        /// later; here the row list never changes after construction.
        /// </summary>
        public override System.Windows.Forms.ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
        public IDevice Device { get; }
        #endregion

        #region Fields

        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        #endregion
        #region Constructor

        public DeviceBmsStatisticsListViewManager(IDevice device)
        {
            // Device is fixed at construction; every row reads from it through a closure, so there
            // is no other source to swap in.
            Device = device;

            // Each getter reads device.LastBmsStats on every update rather than capturing it once,
            // so rows follow whatever stats object the device currently holds, including after a
            // reset. Row order here is the display order.
            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<DateTime>("Last updated", () => device.LastBmsStats.LastReceived),
                new SynchronizedStatsListViewItem<UInt64>("Bus Resets", () => device.LastBmsStats.BusResets),
                new SynchronizedStatsListViewItem<UInt64>("RX Restarted", () => device.LastBmsStats.RxRestarted),
                new SynchronizedStatsListViewItem<UInt64>("TX Restarted", () => device.LastBmsStats.TxRestarted),

                new SynchronizedStatsListViewItem<UInt64>("RX Success", () => device.LastBmsStats.Rx.Success),
                new SynchronizedStatsListViewItem<UInt64>("RX General Failed", () => device.LastBmsStats.Rx.General),
                new SynchronizedStatsListViewItem<UInt64>("RX Device Nak", () => device.LastBmsStats.Rx.DeviceNak),
                new SynchronizedStatsListViewItem<UInt64>("RX Register Nak", () => device.LastBmsStats.Rx.RegisterNak),
                new SynchronizedStatsListViewItem<UInt64>("RX Data Nak", () => device.LastBmsStats.Rx.DataNak),
                new SynchronizedStatsListViewItem<UInt64>("RX Loopback Failed", () => device.LastBmsStats.Rx.LoopbackFailed),
                new SynchronizedStatsListViewItem<UInt64>("RX Bus Busy", () => device.LastBmsStats.Rx.BusBusy),
                new SynchronizedStatsListViewItem<UInt64>("RX Timedout", () => device.LastBmsStats.Rx.Timedout),
                new SynchronizedStatsListViewItem<UInt64>("RX Claim Failed", () => device.LastBmsStats.Rx.ClaimFailed),
                new SynchronizedStatsListViewItem<UInt64>("RX Invalid Mode", () => device.LastBmsStats.Rx.InvalidMode),
                new SynchronizedStatsListViewItem<UInt64>("RX Write Failed", () => device.LastBmsStats.Rx.WriteFailed),
                new SynchronizedStatsListViewItem<UInt64>("RX Usart Claim Failed", () => device.LastBmsStats.Rx.UsartClaimFailed),
                new SynchronizedStatsListViewItem<UInt64>("RX Invalid Battery Channel", () => device.LastBmsStats.Rx.InvalidBatChannel),
                new SynchronizedStatsListViewItem<UInt64>("RX Usart Break Failed", () => device.LastBmsStats.Rx.UsartBreakFailed),
                new SynchronizedStatsListViewItem<UInt64>("RX Invalid Arguments", () => device.LastBmsStats.Rx.InvalidArguments),
                new SynchronizedStatsListViewItem<UInt64>("RX Peripheral Disabled", () => device.LastBmsStats.Rx.PeriphDisabled),
                new SynchronizedStatsListViewItem<UInt64>("RX Unknown Error", () => device.LastBmsStats.Rx.Unknown),


                new SynchronizedStatsListViewItem<UInt64>("TX Success", () => device.LastBmsStats.Tx.Success),
                new SynchronizedStatsListViewItem<UInt64>("TX General Failed", () => device.LastBmsStats.Tx.General),
                new SynchronizedStatsListViewItem<UInt64>("TX Device Nak", () => device.LastBmsStats.Tx.DeviceNak),
                new SynchronizedStatsListViewItem<UInt64>("TX Register Nak", () => device.LastBmsStats.Tx.RegisterNak),
                new SynchronizedStatsListViewItem<UInt64>("TX Data Nak", () => device.LastBmsStats.Tx.DataNak),
                new SynchronizedStatsListViewItem<UInt64>("TX Loopback Failed", () => device.LastBmsStats.Tx.LoopbackFailed),
                new SynchronizedStatsListViewItem<UInt64>("TX Bus Busy", () => device.LastBmsStats.Tx.BusBusy),
                new SynchronizedStatsListViewItem<UInt64>("TX Timedout", () => device.LastBmsStats.Tx.Timedout),
                new SynchronizedStatsListViewItem<UInt64>("TX Claim Failed", () => device.LastBmsStats.Tx.ClaimFailed),
                new SynchronizedStatsListViewItem<UInt64>("TX Invalid Mode", () => device.LastBmsStats.Tx.InvalidMode),
                new SynchronizedStatsListViewItem<UInt64>("TX Write Failed", () => device.LastBmsStats.Tx.WriteFailed),
                new SynchronizedStatsListViewItem<UInt64>("TX Usart Claim Failed", () => device.LastBmsStats.Tx.UsartClaimFailed),
                new SynchronizedStatsListViewItem<UInt64>("TX Invalid Battery Channel", () => device.LastBmsStats.Tx.InvalidBatChannel),
                new SynchronizedStatsListViewItem<UInt64>("TX Usart Break Failed", () => device.LastBmsStats.Tx.UsartBreakFailed),
                new SynchronizedStatsListViewItem<UInt64>("TX Invalid Arguments", () => device.LastBmsStats.Tx.InvalidArguments),
                new SynchronizedStatsListViewItem<UInt64>("TX Peripheral Disabled", () => device.LastBmsStats.Tx.PeriphDisabled),
                new SynchronizedStatsListViewItem<UInt64>("TX Unknown Error", () => device.LastBmsStats.Tx.Unknown),

            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates Statistics data sources
        /// </summary>
        /// <param name="stats">The new statistics source</param>
        /// <returns>True on success</returns>
        public override bool UpdateSources(object stats) { return false; }

        /// <summary>
        /// Updates Statistics ListView Items
        /// </summary>
        public override void Update()
        {
            // Each row re-evaluates its getter here; nothing is cached between calls.
            foreach(var it in _views)
                it.Update();
        }

        /// <summary>
        /// Exposes the USB statistics object rather than the BMS stats shown in the rows.
        /// </summary>
        public override object Statistics => Device.LastUsbStatistics;

        /// <summary>
        /// Clears the device's BMS counters; the rows show the cleared values on the next Update.
        /// </summary>
        public override void ResetStats()
        {
            Device.LastBmsStats.Reset();
        }

        #endregion
    }
}
