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
using BelnoRo.Measurements.ConstantResistanceMeasurement;
using Xunit;

namespace BelnoRo.Tests.ConstantResistance
{
    /// <summary>
    /// A constant resistance profile step, found by its GUID among the plug-ins in bin/ and run by
    /// the step queue on a played battery (0.1 Ohm inside) sampled every second.
    /// </summary>
    public class ConstantResistanceTests
    {
        private const double InnerResistance = 0.1;

        [Fact]
        public void TheStepDrawsTheLoadedVoltageOverItsResistanceUntilTheEndVoltage()
        {
            // the battery falls from 24 V by 0.1 V a second; under 2 Ohm it sags by about 1 V and reaches 16 V at 16.8 V unloaded
            var samples = Run(new ConstantResistanceSettings { dSetValue = 2, EndVoltage = 16, Duration = TimeSpan.FromHours(1) },
                (t, current) => Sample(24 - 0.1 * t, 24 - 0.1 * t - current * InnerResistance));

            Assert.Equal(72, samples.Count);
            for (var i = 0; i < samples.Count - 1; i++)
            {
                Assert.True(samples[i].Item1 > 16);
                Assert.Equal(samples[i].Item1 / 2, samples[i].Item2, 9);
            }
            Assert.True(samples[samples.Count - 1].Item1 <= 16);
        }

        [Fact]
        public void AVoltageSagOfMoreThanFiveVoltsTakesTheUnloadedVoltageAndTheDefaultStepEndsAfterItsMinute()
        {
            var samples = Run(new ConstantResistanceSettings(), (t, current) => Sample(24, 12));

            Assert.Equal(60, samples.Count);
            for (var i = 0; i < samples.Count - 1; i++)
                Assert.Equal(8, samples[i].Item2);
        }

        [Fact]
        public void ScalingTheProfileDownRaisesTheResistanceByTheFactor()
        {
            var parameters = Parameters(new ConstantResistanceSettings());
            Assert.Equal(4, parameters.AverageCurrent, 6);

            parameters.ScaleDown(0.5, 4, 48);

            Assert.Equal(2, parameters.AverageCurrent, 6);
        }

        [Fact]
        public void AResistanceThatDrawsMoreThanTheDevicePeakCurrentIsRefused()
        {
            // 48 V over at least 1.92 Ohm stays within the device's 25 A
            var ratings = new DeviceRatings(2000, 3000, 80, 10, 20, 0.5, 20, 25, 1, 1);
            var battery = new BatteryParameters { NominalVoltage = 48, MaximumContinuesCurrent = 100, MaximumPeakCurrent = 100 };
            using (var form = new SettingsForm(new ConstantResistanceMeasurement(), ratings, battery) { Settings = new ConstantResistanceSettings { dSetValue = 1 } })
                Assert.Equal(1.92, form.Settings.dSetValue, 6);
        }

        private static AnalysisParameters Parameters(ConstantResistanceSettings settings)
        {
            var measurement = new MeasurementParameters("Constant resistance");
            measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = new ConstantResistanceMeasurement().SettingsGUID, PluginSettings = settings.Serialize() });
            return new AnalysisParameters { Battery = new BatteryParameters { NominalVoltage = 12 }, Measurement = measurement };
        }

        /// <summary>
        /// Runs the step until the queue has finished it; gives the loaded voltage of each second and
        /// the current the step asked for with it. Before the first reading the step starts at 5 A.
        /// </summary>
        private static List<Tuple<double, double>> Run(ConstantResistanceSettings settings, Func<int, double, DischargerData> play)
        {
            var queue = new DischargeStepQueue(new BatterySlot(), Parameters(settings));
            queue.Started();

            var current = queue.GetNewDischargeCurrent(null, out _);
            Assert.Equal(5, current);
            var samples = new List<Tuple<double, double>>();
            for (var t = 1; !queue.MustStopMeasurement(null) && t < 1000; t++)
            {
                var sample = play(t, current);
                queue.Tick(1000);
                current = queue.GetNewDischargeCurrent(sample, out _);
                samples.Add(Tuple.Create(sample.VBatLoad, current));
            }
            Assert.True(queue.Finished);
            return samples;
        }

        private static DischargerData Sample(double unloaded, double loaded)
        {
            var data = ObjectPool.New<DischargerData>();
            data.VBatUnLoad = unloaded;
            data.VBatLoad = loaded;
            return data;
        }
    }
}
