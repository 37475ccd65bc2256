/*
 * Builds a fixed set of list-view rows, each reading one field of the device's latest inverter
 * status whenever it is refreshed. The constructor picks the row set once from the discharger
 * version: V1 to V3 read the status through the common interface, and V4 casts it to the V4
 * DischargeStatus type. Any other version gets a single row naming the version. Update refreshes
 * every row, and ListViewItems hands the same rows to the list view. When no status exists yet,
 * each row falls back to a placeholder such as -1, 0, "Yes" or Offline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Performance.GUI;
using BelnoRo.Core.Performance.GUI.ListViewItems;
using BelnoRo.Devices.Inverters.Versions.V4.Responses;

using static BelnoRo.Core.Utils;

namespace BelnoRo.Devices.Inverters.Performance
{
    /// <summary>
    /// <inheritdoc />
    /// </summary>
    public class InverterStatusListViewManager : StatisticsListViewManager
    {
        /// <summary>
        /// Filled only in the constructor; the order of entries is the order in which rows are
        /// refreshed and listed.
        /// </summary>
        private readonly List<StatsListViewItemBase> _views = new List<StatsListViewItemBase>();

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="device">The device that returns the statistics.</param>
        /// <param name="version">The device version so the correct measuerment items will be viewed.</param>
        public InverterStatusListViewManager(IDevice device, DischargerVersion version)
        {
            // The row lambdas read Device each time they run, so every refresh shows whatever
            // status the device holds at that moment.
            Device = device;

            // With no status, the error rows show "Yes" because null == false is false, while
            // Power Clipping and Fan On show "No". Numeric rows show -1, and Inverter Status shows
            // Int32.MinValue cast to the enum.
            if (version == DischargerVersion.V1 || version == DischargerVersion.V2 || version == DischargerVersion.V3)
            {
                _views.AddRange(new StatsListViewItemBase[]
                {
                    new SynchronizedStatsListViewItem<string>(
                        "Has Error",
                        () => Device.LastInverterStatus?.HasError == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "AC Error",
                        () => Device.LastInverterStatus?.ACErrorCode == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "DC Error",
                        () => Device.LastInverterStatus?.DCErrorCode == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "General Error",
                        () => Device.LastInverterStatus?.GeneralErrorCode == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "Power Clipping",
                        () => Device.LastInverterStatus?.DCPowerClipping == true ? "Yes" : "No"),
                    new SynchronizedStatsListViewItem<string>(
                        "Fan On",
                        () => Device.LastInverterStatus?.FanOn == true ? "Yes" : "No"),
                    new SynchronizedStatsListViewItem<double>(
                        "AC Voltage",
                        () => Device.LastInverterStatus?.ACVoltage ?? -1, "{0:0.00}"),
                    new SynchronizedStatsListViewItem<double>(
                        "AC Frequency",
                        () => Device.LastInverterStatus?.ACFrequency ?? -1, "{0:0.0}"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Voltage",
                        () => Device.LastInverterStatus?.DCVoltage ?? -1, "{0:0.00}"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Current",
                        () => Device.LastInverterStatus?.DCCurrent ?? -1, "{0:0.00}"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Power",
                        () => Device.LastInverterStatus?.DCPower ?? -1, "{0:0}"),
                    new SynchronizedStatsListViewItem<double>(
                        "Temperature [%]",
                        () => Device.LastInverterStatus?.TemperaturePercentage ?? -1, "{0:0}"),
                    new SynchronizedStatsListViewItem<ErrorCode>(
                        "Error Code",
                        () => Device.LastInverterStatus?.ErrorCode ?? ErrorCode.Offline),
                    new SynchronizedStatsListViewItem<InverterStatus>(
                        "Inverter Status",
                        () => Device.LastInverterStatus?.LastErrorStatus ?? (InverterStatus)Int32.MinValue),
                    new SynchronizedStatsListViewItem<InverterResetCause>(
                        "Reset Cause",
                        () => Device.LastInverterStatus?.ResetCause ?? InverterResetCause.Offline)
                });
            }
            else if (version == DischargerVersion.V4)
            {
                // Each row casts the status to the V4 DischargeStatus. A null status casts to null
                // and gives the fallback, but a status of another type makes the cast throw when
                // the row updates.
                _views.AddRange(new StatsListViewItemBase[]
                {
                    new SynchronizedStatsListViewItem<string>(
                        "Has Error",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.HasError == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "DC Error",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCErrorCode == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "General Error",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.GeneralErrorCode == false ? "No" : "Yes"),
                    new SynchronizedStatsListViewItem<string>(
                        "Power Clipping",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCPowerClipping == true ? "Yes" : "No"),
                    new SynchronizedStatsListViewItem<string>(
                        "Load Fan Frequency",
                        () =>
                        {
                            const string Separator = " - ";

                            var response = (DischargeStatus) Device.LastInverterStatus;

                            // Formats the fan frequency of each connected load with two decimals
                            // in invariant culture. For example, connected loads at 12.5 and 30
                            // give "12.50 - 30.00 [Hz]". Loads that are not connected are left
                            // out.
                            var result = response?.LoadInformation
                                .Where(li => li.Connected)
                                .Select(li => li.FanFrequency.ToString("F2", CultureInfo.InvariantCulture))
                                .ToArray();

                            // A null status turns into one empty entry, so the row reads " [Hz]",
                            // the same as when no load is connected.
                            if (result == null)
                                result = new[] {""};

                            // string.Join puts the separator only between entries, so a single
                            // connected load shows no dash.
                            return $"{string.Join(Separator, result)} [Hz]";
                        }),
                    new SynchronizedStatsListViewItem<ushort>(
                        "Load Fan Percentage",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.LoadFanPwmValue ?? 0, "{0} %"),
                    new SynchronizedStatsListViewItem<ushort>(
                        "Housing Fan Percentage",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.HouseFanPwmValue ?? 0, "{0} %"),
                    new SynchronizedStatsListViewItem<double>(
                        "DAC Voltage",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DacVoltage ?? 0, "{0:0.000} V"),
                    new SynchronizedStatsListViewItem<double>(
                        "Frequency",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.ACFrequency ?? -1, "{0:0.0} [Hz]"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Voltage",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCVoltage ?? -1, "{0:0.00} [V]"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Current",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCCurrent ?? -1, "{0:0.00} [A]"),
                    new SynchronizedStatsListViewItem<double>(
                        "DC Power",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCPower ?? -1, "{0:0} [W]"), 
                    new SynchronizedStatsListViewItem<double>(
                        "Power Integrator",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.DCPowerIntegrator ?? -1, "{0} [W]"),
                    new SynchronizedStatsListViewItem<double>(
                        "Temperature",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.TemperaturePercentage ?? -1, "{0:0} [%]"),
                    new SynchronizedStatsListViewItem<string>(
                        "Load Temperatures",
                        () =>
                        {
                            const string Separator = " - ";

                            var response = (DischargeStatus)Device.LastInverterStatus;

                            // The NTC readings of all connected loads go into one flat list, so
                            // the row cannot show where one load ends and the next begins. For
                            // example, loads with readings [25.04, 30.0] and [27.96] give "25.0 -
                            // 30.0 - 28.0 [°C]".
                            var result = response?.LoadInformation
                                .Where(li => li.Connected) // Only return information about the load if it is connected.
                                .SelectMany(li => li.NtcTemperature) // Take a list of all NTC temperatures among all loads connected
                                .Select(d => d.ToString("F1", CultureInfo.InvariantCulture)) // Convert it to string with one decimal point
                                .ToArray();

                            // A null status gives one empty entry, so the row reads " [°C]".
                            if (result == null)
                                result = new[] {""};

                            return $"{string.Join(Separator, result)} [°C]";
                        }),
                    new SynchronizedStatsListViewItem<ErrorCode>(
                        "Error Code",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.ErrorCode ?? ErrorCode.Offline),
                    new SynchronizedStatsListViewItem<InverterStatus>(
                        "Inverter Status",
                        () => ((DischargeStatus)Device.LastInverterStatus)?.LastErrorStatus ?? (InverterStatus)Int32.MinValue)
                });
            }
            else
            {
                // Rows for an unknown version never read the status, so they stay the same on
                // every refresh.
                _views.AddRange(new StatsListViewItemBase[]
                {
                    new SynchronizedStatsListViewItem<string>(
                        "Invalid Inverter Status",
                        () => version.ToString())
                });
            }
        }

        /// <inheritdoc />
        public override bool UpdateSources(object stats)
        {
            // Always reports false, because the rows read from Device directly rather than from a
            // passed-in statistics object.
            return false;
        }

        /// <inheritdoc />
        public override void Update()
        {
            // Each row runs its own lambda here, so the values change only when Update is called.
            foreach (StatsListViewItemBase stat in _views)
                stat.Update();
        }

        /// <summary>
        /// Reset the stats.
        /// </summary>
        public void ResetStats()
        {
        }

        /// <inheritdoc />
        public override object Statistics => Device.LastInverterStatus;

        /// <summary>
        /// Returns the device being monitored.
        /// </summary>
        public IDevice Device { get; }

        /// <inheritdoc />
        public override ListViewItem[] ListViewItems => _views.Cast<ListViewItem>().ToArray();
    }
}
