using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Measurements.SingleUsabilityLoad;
using Xunit;

namespace BelnoRo.Tests.UsabilityLoad
{
    /// <summary>
    /// The default usability step (250 W, peak factor 1.6) on a 12 V battery, run by the step queue
    /// with one played sample a second: 12.5 V unloaded, 0.02 Ohm inside, 11 V unloaded from 150 s on.
    /// </summary>
    public class UsabilityLoadTests
    {
        [Fact]
        public void CruiseStandstillPeakAndRecoveryRepeatUntilTheVoltageIsBelowTheTripLevelThenTheMotorPowerIsDrawnSteadily()
        {
            var slot = ResultStore.NewSlot();
            var measurement = new MeasurementParameters("Usability");
            measurement.DischargePluginProfile.Add(new DischargePluginPoint { PluginGuid = new SingleUsabilityLoad().SettingsGUID, PluginSettings = new SingleUsabilityLoadSettings().Serialize() });
            var queue = new DischargeStepQueue(slot, new AnalysisParameters { Battery = new BatteryParameters { NominalVoltage = 12 }, Measurement = measurement });
            queue.Started();

            var current = queue.GetNewDischargeCurrent(null, out _);
            Assert.Equal(5, current);
            for (var t = 1; t <= 260; t++)
            {
                var unloaded = t < 150 ? 12.5 : 11;
                var data = ObjectPool.New<DischargerData>();
                data.TimeMS = (ulong)t * 1000;
                data.VBatUnLoad = unloaded;
                data.VBatLoad = unloaded - current * 0.02;
                data.DischargeCurrent = current;
                queue.Tick(1000);
                current = queue.GetNewDischargeCurrent(data, out _);

                // cruise 100 s at 99.5 % of the power, standstill 10 s, peak 3 s at 400 W, recovery 7 s at 300 W;
                // the second cruise ends at 220 s with 11 V, below 94.44 % of 12 V, and no standstill follows
                var power = t < 100 ? 248.75 : t < 110 ? 0 : t < 113 ? 400 : t < 120 ? 300 : 248.75;
                Assert.Equal(power / unloaded, current, 6);
            }
            Assert.False(queue.Finished);

            var stored = slot.AnalysisResults.GetMeasurementData().Single();
            var impedance = new SingleUsabilityLoad().GetResultData(stored.PluginData, ReadMode.None).Values.Single();
            Assert.Equal(0.02, impedance.RawValue, 9);
            Assert.True(impedance.Valid);
        }
    }
}
