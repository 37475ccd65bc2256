using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.ConstantCurrentMeasurement;
using Xunit;

namespace BelnoRo.Tests.ConstantCurrent
{
    /// <summary>
    /// A constant-current profile step as the discharge logic runs it: the step queue builds the
    /// plug-in from the stored step and is fed one played sample a second from a battery whose
    /// voltage falls 1 V a sample under load.
    /// </summary>
    public class ConstantCurrentTests
    {
        [Fact]
        public void TheStepDrawsItsSetCurrentUntilTheCutOffVoltageAndTheNextStepBegins()
        {
            var queue = Queue("<ConstantCurrentSettings><Duration>3600000</Duration><EndVoltage>44</EndVoltage><dSetCurrent>5</dSetCurrent></ConstantCurrentSettings>",
                new ConstantCurrentMeasurement().GetSettingsXML());

            var drawn = Play(queue, 48, 100);

            Assert.Equal(new double[] { 5, 5, 5, 5, 6 }, drawn.Take(5));
        }

        [Fact]
        public void AnEndVoltageOfAtMostOneTenthVoltIsOffAndTheDefaultStepEndsAfterItsMinute()
        {
            // a battery at 0.05 V, below the end voltage, does not end the step
            var queue = Queue(new ConstantCurrentMeasurement().GetSettingsXML().Replace("<EndVoltage>0</EndVoltage>", "<EndVoltage>0.1</EndVoltage>"));

            var drawn = Play(queue, 0.05, 100);

            Assert.Equal(59, drawn.Length);
            Assert.All(drawn, current => Assert.Equal(6, current));
        }

        [Fact]
        public void ACurrentAboveTheDevicePeakRatingIsRefused()
        {
            // the current limit of the device's and the battery's peak that the forms of 026, 028, 030 and 032 set alike
            var ratings = new DeviceRatings(2000, 3000, 80, 10, 20, 0.5, 20, 25, 1, 1);
            var battery = new BatteryParameters { MaximumContinuesCurrent = 100, MaximumPeakCurrent = 100 };
            var plugin = new ConstantCurrentMeasurement();
            using (var form = new SettingsForm(plugin, ratings, battery))
            {
                form.Settings = new ConstantCurrentSettings { dSetCurrent = 60 };

                Assert.Equal(25, form.Settings.dSetCurrent);
            }
        }

        private static DischargeStepQueue Queue(params string[] stepSettingsXml)
        {
            var guid = PluginManager.GetMeasurmentPlugins().OfType<ConstantCurrentMeasurement>().Single().SettingsGUID;
            var parameters = new AnalysisParameters { Measurement = new MeasurementParameters("Constant current") };
            foreach (var settingsXml in stepSettingsXml)
                parameters.Measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = guid, PluginSettings = settingsXml });
            var queue = new DischargeStepQueue(new BatterySlot(), parameters);
            queue.Started();
            return queue;
        }

        /// <summary>
        /// The currents the step asked for, one a sample, until the queue finished.
        /// </summary>
        private static double[] Play(DischargeStepQueue queue, double voltage, int samples)
        {
            var drawn = new System.Collections.Generic.List<double>();
            for (var sample = 0; sample < samples && !queue.Finished; sample++)
            {
                queue.Tick(1000);
                var data = ObjectPool.New<DischargerData>();
                data.VBatLoad = voltage;
                var current = queue.GetNewDischargeCurrent(data, out _);
                if (!queue.Finished)
                    drawn.Add(current);
                voltage -= current > 0 && voltage > 1 ? 1 : 0;
            }

            Assert.True(queue.Finished);
            return drawn.ToArray();
        }
    }
}
