using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.SingleWarrantyEvaluation;
using Xunit;

namespace BelnoRo.Tests.WarrantyEvaluation
{
    /// <summary>
    /// The warranty evaluation as the advanced-measurement panel makes it and the step queue runs it,
    /// fed one played sample a second from a battery whose voltage falls under load.
    /// </summary>
    public class WarrantyEvaluationTests
    {
        [Fact]
        public void TheGeneratedStepDrawsItsCurrentOnEverySampleAndLeavesTheEndToTheDischargeCutOff()
        {
            var plugin = PluginManager.GetAdvancedMeasurementPlugins().OfType<SingleWarrantyEvaluation>().Single();
            // the panel hands a current-type plug-in the constant current it was given
            Assert.Equal(DynamicDataTypes.Current, plugin.ConfigurationUnitType);
            plugin.GenerateSettings(new BatteryParameters(), 8, 1.8f);
            var parameters = new AnalysisParameters { Measurement = new MeasurementParameters("Warranty") };
            parameters.Measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = plugin.SettingsGUID, PluginSettings = plugin.GetSettingsXML() });
            var queue = new DischargeStepQueue(new BatterySlot(), parameters);
            queue.Started();

            var voltage = 48.0;
            for (var sample = 0; sample < 3600; sample++)
            {
                queue.Tick(1000);
                var data = ObjectPool.New<DischargerData>();
                data.VBatLoad = voltage;
                Assert.Equal(8, queue.GetNewDischargeCurrent(data, out var durationMs));
                Assert.Equal(5000, durationMs);
                voltage = System.Math.Max(0, voltage - 0.1);
            }

            // the step has no end condition of its own: the discharge's cut-off voltage ends it
            Assert.False(queue.MustStopMeasurement(null));
            Assert.Equal(0, queue.CurrentStep);
        }
    }
}
