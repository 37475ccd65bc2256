using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.ConstantVoltageMeasurement;
using Xunit;

namespace BelnoRo.Tests.ConstantVoltage
{
    /// <summary>
    /// A constant voltage profile step, found by its GUID among the plug-ins in bin/ and run by the
    /// step queue on a played battery (open-circuit voltage, 0.5 Ohm inside) sampled every second.
    /// </summary>
    public class ConstantVoltageTests
    {
        private const double Resistance = 0.5;

        [Fact]
        public void TheStepHoldsItsVoltageAndEndsAfterTwentyChecksBelowTheTerminationCurrent()
        {
            // the battery settles from 24 V towards 20 V, so the current that holds 20 V drops below
            // 0.5 A once it is under 20.25 V, at 85 s, and the step ends 20 checks later
            var samples = Run(new ConstantVoltageSettings { MaxPower = 200, Duration = TimeSpan.FromMinutes(10) }, t => 20 + 4 * Math.Exp(-t / 30.0));

            for (var t = 1; t < samples.Length; t++)
                Assert.InRange(samples[t], 19.85, 20.01);
            Assert.Equal(105, samples.Length);
        }

        [Fact]
        public void TheCurrentIsCappedAtTheMaximumPowerAndTheStepEndsAtItsDuration()
        {
            // 8 A would pull 24 V down to 20 V, but 100 W allow only about 4.6 A at 21.7 V
            var samples = Run(new ConstantVoltageSettings { MaxPower = 100, Duration = TimeSpan.FromSeconds(60) }, t => 24);

            Assert.InRange(samples[samples.Length - 1], 21.65, 21.75);
            Assert.Equal(61, samples.Length);
        }

        [Fact]
        public void ABatteryBelowItsVoltageDrawsNoCurrentAndTheStepEndsAfterTwentyChecks()
        {
            // at 19 V no current flows, so the loaded voltage equals the unloaded one
            var samples = Run(new ConstantVoltageSettings { MaxPower = 200, Duration = TimeSpan.FromMinutes(10) }, t => 19);

            Assert.All(samples, voltage => Assert.Equal(19, voltage));
            Assert.Equal(21, samples.Length);
        }

        /// <summary>
        /// Runs the step until the queue has finished it; gives the loaded voltage of each second.
        /// </summary>
        private static double[] Run(ConstantVoltageSettings settings, Func<int, double> openVoltage)
        {
            var measurement = new MeasurementParameters("Constant voltage");
            measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = new ConstantVoltageMeasurement().SettingsGUID, PluginSettings = settings.Serialize() });
            var queue = new DischargeStepQueue(new BatterySlot(), new AnalysisParameters { Battery = new BatteryParameters(), Measurement = measurement });
            Assert.Equal(1, queue.StepCount);
            queue.Started();

            var voltages = new System.Collections.Generic.List<double>();
            var current = queue.GetNewDischargeCurrent(Sample(openVoltage(0), 0), out _);
            for (var t = 1; !queue.MustStopMeasurement(null) && t < 1000; t++)
            {
                var sample = Sample(openVoltage(t), current);
                voltages.Add(sample.VBatLoad);
                queue.Tick(1000);
                current = queue.GetNewDischargeCurrent(sample, out _);
            }
            return voltages.ToArray();
        }

        private static DischargerData Sample(double openVoltage, double current)
        {
            var data = ObjectPool.New<DischargerData>();
            data.VBatUnLoad = openVoltage;
            data.VBatLoad = openVoltage - current * Resistance;
            data.DischargeCurrent = current;
            return data;
        }
    }
}
