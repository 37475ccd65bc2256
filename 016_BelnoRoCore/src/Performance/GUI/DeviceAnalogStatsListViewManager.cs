using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Performance.GUI.ListViewItems;

namespace BelnoRo.Core.Performance.GUI
{
    /// <summary>
    /// Shows analog readings for either every measurement channel of a device or an explicit set of
    /// channels.
    /// </summary>
    public class DeviceAnalogStatsListViewManager : StatisticsListViewManager
    {
        #region Properties

        public override System.Windows.Forms.ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
        /// <summary>
        /// Set from the source; with a channel list it is the parent of the first channel, or null
        /// when the list is empty.
        /// </summary>
        public IDevice Device { get; private set; }
        public IMeasurementChannel[] Channels { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the exact object given to the constructor; UpdateSources goes ahead only when
        /// given this same reference.
        /// </summary>
        private object _constructorParameter;
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        #endregion
        #region Constructor

        public DeviceAnalogStatsListViewManager(IDevice device)
        {
            _constructorParameter = device;
            // The field is assigned first so the check in UpdateSources passes and the rows are
            // built.
            UpdateSources(device);
        }
        public DeviceAnalogStatsListViewManager(params IMeasurementChannel[] channels)
        {
            _constructorParameter = channels;
            // With params, a call without arguments passes an empty array, which leaves Device
            // null.
            UpdateSources(channels);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates Statistics data sources
        /// </summary>
        /// <param name="stats">The new statistics source</param>
        /// <returns>True on success</returns>
        public sealed override bool UpdateSources(object stats)
        {
            // Only the constructor argument is accepted; any other object returns false and keeps
            // the current rows.
            if (_constructorParameter != stats)
                return false;

            _constructorParameter = stats;

            if (stats is IDevice)
            {
                Device = stats as IDevice;
                // Channels is taken once here, so a later change to the device's channel array is
                // not picked up.
                Channels = Device.MeasurmentChannels;
            }
            else
            {
                // Channel arrays arrive through the params constructor; anything else is treated
                // as a single channel.
                if (stats.GetType().IsArray)
                    Channels = (IMeasurementChannel[])stats;
                else
                    Channels = new [] {stats as IMeasurementChannel };
                // An empty channel list gives a null Device.
                Device = Channels.FirstOrDefault()?.Parent;
            }


            // Clears the previous rows so the list is not doubled when rebuilt.
            _views.RemoveAll(b => true);

            // Per-channel rows join one value per channel with " - " and show "---" for a channel
            // without analog data; for example two channels give "12.5 - ---". The other rows read
            // only the first channel and show -1 when it or its data is missing. Every getter
            // reads Channels again on each update.
            _views.AddRange(new StatsListViewItemBase[]
            {
                new SynchronizedStatsListViewItem<string>("Battery Voltage", () => string.Join(" - ", Channels.Select(c => c.AnalogDataValues?.BatVoltUnload.ToString(CultureInfo.InvariantCulture) ?? "---"))),
                new SynchronizedStatsListViewItem<string>("Charge Current", () => string.Join(" - ", Channels.Select(c => c.AnalogDataValues?.BatChargeCurrent.ToString(CultureInfo.InvariantCulture) ?? "---"))),
                new SynchronizedStatsListViewItem<string>("Discharge Current", () => string.Join(" - ", Channels.Select(c => c.AnalogDataValues?.BatDischargeCurrent.ToString(CultureInfo.InvariantCulture) ?? "---"))),
                new SynchronizedStatsListViewItem<double>("Booster Voltage", () => Channels.FirstOrDefault()?.AnalogDataValues?.BoosterVoltage ?? -1, "{0:0.000}"),
                new SynchronizedStatsListViewItem<double>("DAC Voltage", () => Channels.FirstOrDefault()?.AnalogDataValues?.DacOutputVoltage ?? -1, "{0:0.000}"),
                new SynchronizedStatsListViewItem<double>("High Discharge Voltage", () => Channels.FirstOrDefault()?.AnalogDataValues?.DischargerHighVoltage ?? -1, "{0:0.000}"),
                new SynchronizedStatsListViewItem<double>("Low Discharge Voltage", () => Channels.FirstOrDefault()?.AnalogDataValues?.DischargerLowVoltage ?? -1, "{0:0.000}"),
                new SynchronizedStatsListViewItem<string>("Vdda", () => $"{Channels.FirstOrDefault()?.AnalogDataValues?.Vdda ?? -1:0.000000} - (Vref: {Channels.FirstOrDefault()?.AnalogDataValues?.VRefCounts:0.000})"),
                new SynchronizedStatsListViewItem<string>("In Gain", () => $"inGain: {Channels.FirstOrDefault()?.AnalogDataValues?.AnInGain ?? -1:0.000000} - outGain: {Channels.FirstOrDefault()?.AnalogDataValues?.AnOutGain ?? -1:0.000000})"),
            });
            return true;
        }

        /// <summary>
        /// Updates Statistics ListView Items
        /// </summary>
        public override void Update()
        {
            foreach (var it in _views)
                it.Update();
        }

        /// <summary>
        /// Exposes the device's USB statistics rather than the analog values shown in the rows.
        /// </summary>
        public override object Statistics => Device.LastUsbStatistics;

        /// <summary>
        /// Analog readings are live values with no counters, so there is nothing to clear.
        /// </summary>
        public override void ResetStats()
        {

        }
        #endregion

    }
}
