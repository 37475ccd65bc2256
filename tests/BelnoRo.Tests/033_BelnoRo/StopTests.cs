using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.StopMeasurement;
using Xunit;

namespace BelnoRo.Tests.Stop
{
    /// <summary>
    /// Stop steps as the discharge logic runs them: the step queue builds the plug-ins from the
    /// stored steps and counts their cycles in the slot's variable store.
    /// </summary>
    public class StopTests
    {
        [Fact]
        public void AStopStepLetsTheProfileGoOnUntilItsCountIsReachedThenEndsTheDischarge()
        {
            string settingsXml;
            var plugin = new StopMeasurement();
            using (var form = new SettingsForm(plugin, null, null))
            {
                ((NumericUpDown)form.Controls.Find("numStopCount", true).Single()).Value = 2;
                settingsXml = form.Settings.Serialize();
            }

            var guid = PluginManager.GetMeasurmentPlugins().OfType<StopMeasurement>().Single().SettingsGUID;
            var parameters = new AnalysisParameters { Measurement = new MeasurementParameters("Stop") };
            for (var step = 0; step < 3; step++)
                parameters.Measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = guid, PluginSettings = settingsXml });
            var slot = new BatterySlot();
            var queue = new DischargeStepQueue(slot, parameters);
            queue.Started();

            // no reading, no decision; the first stop step counts cycle 1 of 2 and hands on
            Assert.Equal(0, queue.GetNewDischargeCurrent(null, out _));
            Assert.Equal(0, queue.CurrentStep);
            Assert.Equal(0, queue.GetNewDischargeCurrent(ObjectPool.New<DischargerData>(), out _));
            Assert.Equal(1, queue.CurrentStep);
            Assert.False(queue.MustStopMeasurement(null));

            // the second one reached the count: the discharge ends, the third step never begins
            queue.GetNewDischargeCurrent(ObjectPool.New<DischargerData>(), out _);
            Assert.True(queue.MustStopMeasurement(null));
            Assert.Equal(1, queue.CurrentStep);
            Assert.True(slot.TryGetValue("CycleCount", out var count) && count == "2");
        }
    }
}
