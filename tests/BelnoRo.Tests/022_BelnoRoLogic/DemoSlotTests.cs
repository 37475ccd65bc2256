using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelnoRo.Core.Logic;
using BelnoRo.Logic;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.StateMachine;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class DemoSlotTests
    {
        [Fact]
        public void StartedAsDemoTheDemoAnalyzerGetsASlotThatDischargesWithTheGeneratedData()
        {
            var domain = AppDomain.CreateDomain("DEMO slot", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            var demo = (DemoSlot)domain.CreateInstanceAndUnwrap(typeof(DemoSlot).Assembly.FullName, typeof(DemoSlot).FullName);

            var currents = demo.Discharge();

            Assert.NotEmpty(currents);
            Assert.Contains(6.0, currents);
        }
    }

    /// <summary>
    /// The program's slots started as `/DEMO` starts them, in an application domain of its own
    /// (devices start once per process).
    /// </summary>
    public class DemoSlot : MarshalByRefObject
    {
        /// <summary>
        /// Discharges the demo analyzer's battery with a constant-current step (6 A for a minute);
        /// returns the currents of the points the slot stored.
        /// </summary>
        public double[] Discharge()
        {
            // a first start: no slot state of an earlier run to restore
            foreach (var file in Directory.GetFiles(Settings.SlotDataFolder, "DemoAnalyzer*"))
                File.Delete(file);
            MeasurementSlotManager.Initialize(null, true);
            BatterySlot slot = null;
            Wait(() => (slot = MeasurementSlotManager.ConnectedBatterySlots.OfType<BatterySlot>().SingleOrDefault(s => s.Name == "DemoAnalyzer A"))?.CurrentGUIState == GuiBatteryState.ReadyForAnalysis);

            slot.StartAnalysis(BatterySlotTests.Parameters(AnalysisMode.DO_DISCHARGE, "ConstantCurrentMeasurement"));
            Wait(() => slot.CurrentGUIState == GuiBatteryState.AnalysisComplete);
            return slot.AnalysisResults.GetDischargerData().Select(d => d.DischargeCurrent).ToArray();
        }

        private static void Wait(Func<bool> done)
        {
            if (!SpinWait.SpinUntil(() => { Thread.Sleep(50); return done(); }, TimeSpan.FromMinutes(2)))
                throw new TimeoutException();
        }
    }
}
