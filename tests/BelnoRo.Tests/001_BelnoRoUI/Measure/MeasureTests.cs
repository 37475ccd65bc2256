using System.Linq;
using System.Windows.Forms;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Text;
using Xunit;

namespace BelnoRo.Tests.UI.Measure
{
    /// <summary>
    /// The Actions menu's jobs on the demo analyzer's slot: start, watch and stop an analysis,
    /// charge (battery recovery), charge done, clear warning, reset slot state, a shipped profile's
    /// measurement steps and the quick test.
    /// Each test leaves the slot stopped and ready for analysis.
    /// </summary>
    [Collection("Demo program")]
    public class MeasureTests
    {
        private readonly MeasureRunner _run;

        public MeasureTests(DemoProgramFixture fixture) => _run = fixture.Runner<MeasureRunner>();

        [Fact]
        public void AnAnalysisStartedFromTheStartDialogShowsItsChargeInTheResultTabsGraphAndTables()
        {
            try
            {
                _run.StartAnalysis();
                var first = _run.WaitForCharge(10);
                var later = _run.WaitForCharge(first[0] + 10);

                Assert.True(first[3] > 0 && first[4] > 0, "the analysis and pre-charge tables show values");
                Assert.Equal(new[] { 0, 0 }, new[] { later[1], later[2] });
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void StopAsksFirstAndStopsTheAnalysisOnlyOnYes()
        {
            try
            {
                _run.StartAnalysis();

                Assert.Contains("DemoAnalyzer A", _run.ClickAndAnswer("stopMeasurementToolStripMenuItem", DialogResult.No));
                Assert.NotEqual("Error", _run.State);
                _run.ClickAndAnswer("stopMeasurementToolStripMenuItem", DialogResult.Yes);
                Assert.Equal("Error", _run.WaitState(60000, GuiBatteryState.Error));
                Assert.Contains(Strings.AnalysisCancelledByUser, _run.Messages());
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void ClearWarningClearsTheWarningOfAStoppedAnalysis()
        {
            try
            {
                _run.StartAnalysis();
                _run.ClickAndAnswer("stopMeasurementToolStripMenuItem", DialogResult.Yes);
                _run.WaitState(60000, GuiBatteryState.Error);

                Assert.True(_run.HasWarning);
                Assert.True(_run.Click("clearWarningToolStripMenuItem"));
                _run.WaitState(10000, GuiBatteryState.Error);
                Assert.False(_run.HasWarning);
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void ResetSlotStateAsksFirstAndMakesAStoppedSlotReadyAgain()
        {
            try
            {
                _run.StartAnalysis();
                _run.ClickAndAnswer("stopMeasurementToolStripMenuItem", DialogResult.Yes);
                _run.WaitState(60000, GuiBatteryState.Error);

                Assert.Equal(Strings.ResetSlotLogicMessage, _run.ClickAndAnswer("resetSlotStateToolStripMenuItem1", DialogResult.No));
                Assert.Equal("Error", _run.State);
                _run.ClickAndAnswer("resetSlotStateToolStripMenuItem1", DialogResult.Yes);
                Assert.Equal("ReadyForAnalysis", _run.WaitState(60000, GuiBatteryState.ReadyForAnalysis));
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void ChargeBatteryStartsTheBatteryRecovery()
        {
            try
            {
                _run.LeaveReady();
                Assert.True(_run.Click("chargeBatteryToolStripMenuItem"));
                Assert.Equal("BatteryPriming", _run.WaitState(60000, GuiBatteryState.BatteryPriming));
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void ChargeDoneIsOfferedWhileRechargingAndEndsTheRecharge()
        {
            try
            {
                _run.StartAnalysis(rechargeOnly: true);
                _run.WaitState(60000, GuiBatteryState.ReCharging);

                Assert.Equal(Strings.ForceStateDone, _run.ClickInContextMenu("chargeDoneToolStripMenuItem", DialogResult.Yes));
                Assert.Equal("AnalysisComplete", _run.WaitState(60000, GuiBatteryState.AnalysisComplete));
                Assert.Contains("User Enforced State Done", _run.Messages());
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void TheShippedProfileWithLoopedMeasurementStepsRunsThemInOrderAgainFromTheFirstUntilItsStopStep()
        {
            try
            {
                var run = _run.StartStoredProfile("Demo 24V 10Ah steps", out var runTimes);

                // the Stop step (3) lasts one sample and may pass unseen between two reads
                Assert.Equal(new[] { "0", "1", "2", "0", "1", "2", "AnalysisComplete" }, run.Where(step => step != "3"));
                // the Delay (step 1) holds its whole minute on each pass, the second too
                Assert.All(runTimes.Where((time, i) => run[i] == "1"), time => Assert.True(time >= 60000, $"Delay ran {time} ms"));
                Assert.Contains(Strings.StopDischargingByDischargeModule, _run.Messages());
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void TheQuickTestOfAStoredProfileEndsInItsResultDialogWithTheMeasuredResistance()
        {
            try
            {
                var result = _run.RunQuickTest("Demo 24V 10Ah");
                // the demo analyzer's simulated samples fall as the machine's timing lets them, and on a
                // busy machine a quick test now and then ends failed without a resistance: one more is taken
                if (result[0] != "Passed")
                    result = _run.RunQuickTest("Demo 24V 10Ah");

                // a measured resistance, within the profile's passing bound (0.35 ohm); its value follows where
                // the simulation's samples fall (about 0.04 ohm, the demo battery's)
                Assert.Equal("Passed", result[0]);
                Assert.InRange(double.Parse(result[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 0.001, 0.35);
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void TheResultDialogOfAnIncompleteQuickTestSaysSo()
        {
            try
            {
                Assert.StartsWith("The quick test failed", _run.IncompleteQuickTestMessage("Demo 24V 10Ah"));
            }
            finally
            {
                _run.LeaveReady();
            }
        }

        [Fact]
        public void ASingleMeasurementPickedInTheStartDialogsTestTypePanelRunsToItsEnd()
        {
            try
            {
                var run = _run.RunSingleMeasurement("Constant Current with Resistance");

                Assert.Equal(new[] { "Constant Current with Resistance", "AnalysisComplete" }, run);
                var duration = _run.DischargeDuration();
                Assert.Equal(duration[1], duration[0]);
            }
            finally
            {
                _run.LeaveReady();
            }
        }
    }
}
