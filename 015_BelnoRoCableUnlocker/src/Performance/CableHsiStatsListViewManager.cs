using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Performance.GUI;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.CableUnlocker.Performance
{
    /// <summary>
    /// Shows the cable adapter's last HSI status as name/value rows, read fresh on every Update.
    /// A slot without a cable unlocker shows default values.
    /// </summary>
    public class CableHsiStatsListViewManager : StatisticsListViewManager
    {
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        public CableHsiStatsListViewManager(ICableUnlocker cable)
        {
            Unlocker = cable as DeviceUnlocker;

            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<bool>("Stable", () => Status.Stable),
                new SynchronizedStatsListViewItem<ushort>("Measured", () => Status.Measured),
                new SynchronizedStatsListViewItem<ushort>("Setpoint", () => Status.Setpoint),
                new SynchronizedStatsListViewItem<ushort>("Tolerance", () => Status.Tolerance),
                new SynchronizedStatsListViewItem<byte>("Trim", () => Status.Trim),
            });
        }

        private HsiStatus Status => Unlocker?.HsiStatus ?? default(HsiStatus);

        public DeviceUnlocker Unlocker { get; }

        public override bool UpdateSources(object stats)
        {
            return false;
        }

        public override void Update()
        {
            foreach (var view in _views)
                view.Update();
        }

        public override object Statistics => Status;

        public override ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
    }
}
