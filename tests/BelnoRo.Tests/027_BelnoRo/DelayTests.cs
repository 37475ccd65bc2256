using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.DelayMeasurement;
using Xunit;

namespace BelnoRo.Tests.Delay
{
    /// <summary>
    /// Delay profile steps as the discharge logic runs them: the step queue builds the plug-ins from
    /// the stored steps and is fed one played sample a second.
    /// </summary>
    public class DelayTests
    {
        [Fact]
        public void ADelaySetInItsFormDrawsNoCurrentAndTheNextStepBeginsAfterItsTime()
        {
            string settingsXml;
            var plugin = new DelayMeasurement();
            using (var form = new SettingsForm(plugin, null, null))
            {
                form.Controls.Find("mTBDuration", true).Single().Text = "00:00:05";
                settingsXml = form.Settings.Serialize();
            }

            var queue = Queue(settingsXml, plugin.GetSettingsXML());
            var steps = new List<string>();
            for (var sample = 0; sample < 100 && !queue.Finished; sample++)
            {
                queue.Tick(1000);
                var current = queue.GetNewDischargeCurrent(ObjectPool.New<DischargerData>(), out var durationMs);
                Assert.Equal(0, current);
                if (!queue.Finished)
                    steps.Add($"{queue.CurrentStep}:{durationMs}");
            }

            // a step ends on the reading after its time; that reading is the next step's first (at 0 s)
            Assert.Equal(Enumerable.Repeat("0:5000", 5).Concat(Enumerable.Repeat("1:60000", 61)), steps);
        }

        [Fact]
        public void WithoutReadingsTheDelayWaitsPastItsTime()
        {
            var queue = Queue(new DelayMeasurement().GetSettingsXML());
            queue.Tick(120000);

            queue.GetNewDischargeCurrent(null, out _);
            queue.GetNewDischargeCurrent(ObjectPool.New<DischargerData>(), out _);
            Assert.False(queue.Finished);

            queue.GetNewDischargeCurrent(ObjectPool.New<DischargerData>(), out _);
            Assert.True(queue.Finished);
        }

        private static DischargeStepQueue Queue(params string[] stepSettingsXml)
        {
            var guid = PluginManager.GetMeasurmentPlugins().OfType<DelayMeasurement>().Single().SettingsGUID;
            var parameters = new AnalysisParameters { Measurement = new MeasurementParameters("Delay") };
            foreach (var settingsXml in stepSettingsXml)
                parameters.Measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = guid, PluginSettings = settingsXml });
            var queue = new DischargeStepQueue(new BatterySlot(), parameters);
            queue.Started();
            return queue;
        }
    }
}
