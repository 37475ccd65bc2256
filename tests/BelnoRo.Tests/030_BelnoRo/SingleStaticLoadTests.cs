using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.SingleStaticLoad;
using Xunit;

namespace BelnoRo.Tests.StaticLoad
{
    /// <summary>
    /// The default step (7 A, peak factor 1.8, at most 0.4 Ohm) run by the step queue for a 20 Ah
    /// battery on a played 12.5 V battery sampled every second that discharges 0.1 Ah a sample; the
    /// slot stores the results in a result store of its own.
    /// </summary>
    public class SingleStaticLoadTests
    {
        [Theory]
        [InlineData(0.02, true)]
        [InlineData(0.5, false)]
        public void TheStepDrawsItsCurrentAndTestsTheResistanceAtTenPercentOfTheCapacity(double resistance, bool valid)
        {
            var slot = ResultStore.NewSlot();
            var parameters = new AnalysisParameters { Measurement = new MeasurementParameters("Static load"), Battery = new BatteryParameters { RatedCapicity = 20 } };
            parameters.Measurement.DischargePluginProfile.Add(new DischargePluginPoint(new SingleStaticLoad()));
            var queue = new DischargeStepQueue(slot, parameters);
            queue.Started();

            var drawn = new List<double>();
            var current = 0.0;
            for (var t = 0; t < 60; t++)
            {
                queue.Tick(1000);
                var data = ObjectPool.New<DischargerData>();
                data.TimeMS = (ulong)t * 1000;
                data.Capacity_Ah = t / 10.0;
                data.VBatLoad = 12.5 - current * resistance;
                data.DischargeCurrent = current;
                drawn.Add(current = queue.GetNewDischargeCurrent(data, out _));
            }

            // 2 Ah is reached at 20 s: 11 samples at the peak, 10 at a quarter of it, then 7 A again.
            var expected = Enumerable.Repeat(7.0, 20).Concat(Enumerable.Repeat(12.6, 11)).Concat(Enumerable.Repeat(3.15, 10)).Concat(Enumerable.Repeat(7.0, 19));
            Assert.Equal(expected, drawn, new DoubleComparer());
            Assert.False(queue.Finished);
            var stored = slot.AnalysisResults.GetMeasurementData().Single();
            var impedance = new SingleStaticLoad().GetResultData(stored.PluginData, ReadMode.None).Values.Single();
            Assert.Equal(resistance, impedance.RawValue, 9);
            Assert.Equal(valid, impedance.Valid);
            Assert.Equal("1", slot.GetValue("SSL_ImpedanceIndex"));
        }

        private class DoubleComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-9;

            public int GetHashCode(double value) => 0;
        }
    }
}
