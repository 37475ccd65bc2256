using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.SingleDynamicLoad;
using Xunit;

namespace BelnoRo.Tests.SingleDynamicLoad
{
    /// <summary>
    /// A usability (old) step made as the profile generator makes it (250 W, peak factor 1.5, on a
    /// 12.5 V battery rated 100 mOhm) and run by the step queue, one played sample a second, on a
    /// battery of 0.05 Ohm whose open voltage falls 10 mV a second.
    /// </summary>
    public class SingleDynamicLoadTests
    {
        [Fact]
        public void TheStepCyclesCruisePeakAndRecoveryStoresTheImpedanceOnceAndResumesFromTheSlot()
        {
            var slot = ResultStore.NewSlot();
            var battery = new BatteryParameters { NominalVoltage = 12.5f, RatedImpedance = 100 };
            var plugin = new Measurements.SingleDynamicLoad.SingleDynamicLoad();
            plugin.GenerateSettings(battery, 250, 1.5f);
            var parameters = new AnalysisParameters { Battery = battery, Measurement = MeasurementParameters.Generate(plugin, 100, null, true) };
            var queue = new DischargeStepQueue(slot, parameters);
            queue.Started();

            // two 145 s cycles but the last second: 20 A cruise 120 s, 30 A peak 10 s, 25 A recovery 15 s
            var drawn = Play(queue, 0, 289);
            var cycle = Enumerable.Repeat(20.0, 120).Concat(Enumerable.Repeat(30.0, 10)).Concat(Enumerable.Repeat(25.0, 15));
            Assert.Equal(cycle.Concat(cycle).Take(289), drawn);

            // the second peak gives the same impedance, which is not stored again
            var stored = slot.AnalysisResults.GetMeasurementData().Single();
            var impedance = plugin.GetResultData(stored.PluginData, ReadMode.None).Values.Single();
            Assert.InRange(impedance.RawValue, 0.049, 0.051);
            Assert.True(impedance.Valid);
            Assert.Equal(DynamicDataTypes.Resistance, impedance.Type);

            // a queue restored after a restart goes on with the recovery, then cruises
            var resumed = new DischargeStepQueue { IsStarted = true };
            resumed.Restore(slot, parameters);
            Assert.Equal(new[] { 25.0, 20.0 }, Play(resumed, 289, 2));
        }

        [Fact]
        public void PowersAboveTheDeviceRatingsAreRefused()
        {
            // the motor power up to the device's continuous power, the peak up to its peak power, as 031's form sets them too
            var ratings = new DeviceRatings(2000, 3000, 80, 10, 20, 0.5, 20, 25, 1, 1);
            var battery = new BatteryParameters { NominalVoltage = 48, MaximumContinuesCurrent = 100, MaximumPeakCurrent = 100 };
            var settings = new SingleDynamicLoadSettings { EnginePower = 5000 };
            using (var form = new SettingsForm(new Measurements.SingleDynamicLoad.SingleDynamicLoad(), ratings, battery) { Settings = settings })
            {
                Assert.Equal(2000, form.Settings.EnginePower);
                Assert.Equal(1.5, form.Settings.PeakFactor);
            }
        }

        /// <summary>
        /// The currents asked for at the seconds from start on; each sample carries the current
        /// asked for a second before.
        /// </summary>
        private static List<double> Play(DischargeStepQueue queue, int start, int seconds)
        {
            var drawn = new List<double>();
            var current = 0.0;
            for (var t = start; t < start + seconds; t++)
            {
                queue.Tick(1000);
                var data = ObjectPool.New<DischargerData>();
                data.TimeMS = (ulong)t * 1000;
                data.DischargeCurrent = current;
                data.VBatLoad = 13 - 0.01 * t - 0.05 * current;
                current = queue.GetNewDischargeCurrent(data, out _);
                drawn.Add(current);
            }
            return drawn;
        }
    }
}
