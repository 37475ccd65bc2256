using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.ConstantPowerMeasurement;
using Xunit;

namespace BelnoRo.Tests.ConstantPower
{
    /// <summary>
    /// A constant-power profile step run by the step queue on a played battery, one sample a
    /// second; the first call comes before any data.
    /// </summary>
    public class ConstantPowerTests
    {
        [Fact]
        public void TheStepDrawsPowerOverLoadedVoltageUntilTheEndVoltage()
        {
            // the loaded voltage falls 1 V a sample from 22 V; at 18 V the step ends
            var settings = new ConstantPowerSettings { EndVoltage = 18 };
            var drawn = Run(settings, t => 22 - t + 1, t => 22 - t + 1);

            Assert.Equal(new[] { 5, 200 / 22.0, 200 / 21.0, 200 / 20.0, 200 / 19.0 }, drawn);
        }

        [Fact]
        public void TheUnloadedVoltageIsUsedWhenTheLoadedIsMoreThanFiveVoltLowerAndTheDefaultStepEndsAfterItsMinute()
        {
            // 30 V unloaded, 24 V loaded: 200 W / 30 V; an end voltage of 0 is off
            var drawn = Run(new ConstantPowerSettings(), t => 30, t => t < 30 ? 24 : 25);

            Assert.Equal(60, drawn.Length);
            Assert.Equal(200 / 30.0, drawn[1]);
            Assert.Equal(200 / 25.0, drawn[59]);
        }

        [Fact]
        public void TheAverageCurrentOfTheProfileIsThePowerOverTheNominalVoltage()
        {
            var parameters = Parameters(new ConstantPowerSettings());
            parameters.Battery.NominalVoltage = 12.5f;

            Assert.Equal(16, parameters.AverageCurrent, 6);
        }

        [Fact]
        public void APowerAboveTheDevicePeakPowerIsRefused()
        {
            var ratings = new DeviceRatings(2000, 3000, 80, 10, 20, 0.5, 20, 25, 1, 1);
            var battery = new BatteryParameters { NominalVoltage = 48, MaximumContinuesCurrent = 100, MaximumPeakCurrent = 100 };
            using (var form = new SettingsForm(new ConstantPowerMeasurement(), ratings, battery) { Settings = new ConstantPowerSettings { dSetValue = 5000 } })
                Assert.Equal(3000, form.Settings.dSetValue);
        }

        private static AnalysisParameters Parameters(ConstantPowerSettings settings)
        {
            var measurement = new MeasurementParameters("Constant power");
            measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = new ConstantPowerMeasurement().SettingsGUID, PluginSettings = settings.Serialize() });
            return new AnalysisParameters { Battery = new BatteryParameters(), Measurement = measurement };
        }

        /// <summary>
        /// The currents the step asked for until the queue finished: first with no data, then one
        /// for the sample of each second t (unloaded and loaded voltage).
        /// </summary>
        private static double[] Run(ConstantPowerSettings settings, Func<int, double> unloaded, Func<int, double> loaded)
        {
            var queue = new DischargeStepQueue(new BatterySlot(), Parameters(settings));
            queue.Started();
            var drawn = new List<double> { queue.GetNewDischargeCurrent(null, out _) };
            for (var t = 1; t < 1000; t++)
            {
                var data = ObjectPool.New<DischargerData>();
                data.VBatUnLoad = unloaded(t);
                data.VBatLoad = loaded(t);
                queue.Tick(1000);
                var current = queue.GetNewDischargeCurrent(data, out _);
                if (queue.MustStopMeasurement(data))
                    return drawn.ToArray();
                drawn.Add(current);
            }
            throw new InvalidOperationException("the step did not end");
        }
    }
}
