using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.ImpedanceMeasurement;
using Xunit;

namespace BelnoRo.Tests.Impedance
{
    /// <summary>
    /// The default impedance step (10 s, 5 A, at most 0.35 Ohm) run by the step queue on a played
    /// 12.5 V battery sampled every second; the slot stores its result in a result store of its own.
    /// </summary>
    public class ImpedanceTests
    {
        [Theory]
        [InlineData(0.02, true)]
        [InlineData(0.5, false)]
        public void TheStepDrawsFullThenHalfCurrentAndStoresTheImpedanceAtItsEnd(double resistance, bool valid)
        {
            var slot = ResultStore.NewSlot();
            var measurement = new MeasurementParameters("Impedance");
            measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = new ImpedanceMeasurement().SettingsGUID, PluginSettings = new ImpedanceSettings().Serialize() });
            var queue = new DischargeStepQueue(slot, new AnalysisParameters { Measurement = measurement });
            queue.Started();

            var drawn = new List<double>();
            var current = 0.0;
            for (var t = 0; !queue.Finished && t < 100; t++)
            {
                queue.Tick(t == 0 ? 0 : 1000);
                var data = ObjectPool.New<DischargerData>();
                data.VBatLoad = 12.5 - current * resistance;
                data.DischargeCurrent = current;
                current = queue.GetNewDischargeCurrent(data, out _);
                if (!queue.Finished)
                    drawn.Add(current);
            }

            Assert.Equal(new[] { 5, 5, 5, 5, 5, 2.5, 2.5, 2.5, 2.5, 2.5 }, drawn);
            var stored = slot.AnalysisResults.GetMeasurementData().Single();
            var impedance = new ImpedanceMeasurement().GetResultData(stored.PluginData, ReadMode.None).Values.Single();
            Assert.Equal(resistance, impedance.RawValue, 9);
            Assert.Equal(valid, impedance.Valid);
        }

        [Fact]
        public void TheInvalidDataOfARunWithoutResultIsAnInfiniteImpedanceThatFails()
        {
            var plugin = new ImpedanceMeasurement();

            var data = plugin.CreateInvalidData(out var result);

            Assert.Equal(plugin.SettingsGUID, data.PluginGuid);
            Assert.Equal(double.PositiveInfinity, result.Single().RawValue);
            Assert.False(result.Single().Valid);
        }
    }
}
