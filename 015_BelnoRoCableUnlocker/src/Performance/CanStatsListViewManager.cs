using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Performance.GUI;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.CableUnlocker.Performance
{
    /// <summary>
    /// Shows the cable adapter's last CAN status as name/value rows, read fresh on every Update.
    /// A slot without a cable unlocker shows default values.
    /// </summary>
    public class CanStatsListViewManager : StatisticsListViewManager
    {
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        public CanStatsListViewManager(ICableUnlocker cable)
        {
            Unlocker = cable as DeviceUnlocker;

            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<CanConnectorType>("Connector", () => Status.CableConnectorType),
                new SynchronizedStatsListViewItem<LogicState>("Logic State", () => Status.LogicState),
                new SynchronizedStatsListViewItem<ushort>("Clear Count", () => Status.ClearCount),
                new SynchronizedStatsListViewItem<ushort>("Reset Count", () => Status.ResetCount),
            });
        }

        private CanStatus Status => Unlocker?.CanStatus ?? default(CanStatus);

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
