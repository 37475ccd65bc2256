using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement.CustomValidators;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Logic.StateMachine.StateManagers;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    /// <summary>
    /// A battery slot as the program makes it for a connected analyzer (MeasurementSlotManager's
    /// connect handler), on a test-played channel whose time the test plays in steps of a second.
    /// </summary>
    public class BatterySlotTests
    {
        private const int StepMs = 1000;

        [Fact]
        public void ADischargeThenARechargeReachTheirEndAndTheResultFileOpensWithTheSamePoints()
        {
            var (slot, channel) = ConnectReadySlot();
            slot.StartAnalysis(Parameters(AnalysisMode.DO_DISCHARGE | AnalysisMode.DO_POST_CHARGE, "ConstantCurrentMeasurement"));

            Assert.True(Run(channel, () => slot.AnalysisResults.FinishedDischarge));
            Assert.True(channel.Voltage < 48);
            Assert.True(Run(channel, () => slot.CurrentGUIState == GuiBatteryState.AnalysisComplete && slot.LastFileName != null));

            Assert.True(slot.AnalysisResults.FinishedReCharge);
            Assert.Equal(54, channel.Voltage, 3);
            var discharged = slot.AnalysisResults.GetDischargerData().Select(d => d.VBatLoad).ToArray();
            var charged = slot.AnalysisResults.GetChargerData().Select(d => d.VBat).ToArray();
            Assert.NotEmpty(discharged);
            Assert.NotEmpty(charged);
            using (var opened = BatterySlot.CreateFromFile(slot.LastFileName))
            {
                Assert.Equal(discharged, opened.AnalysisResults.GetDischargerData().Select(d => d.VBatLoad).ToArray());
                Assert.Equal(charged, opened.AnalysisResults.GetChargerData().Select(d => d.VBat).ToArray());
            }
        }

        [Fact]
        public void ARechargeStoresEachOfItsPointsOnce()
        {
            var (slot, channel) = ConnectReadySlot();
            slot.StartAnalysis(Parameters(AnalysisMode.DO_DISCHARGE | AnalysisMode.DO_POST_CHARGE, "ConstantCurrentMeasurement"));
            Assert.True(Run(channel, () => slot.CurrentGUIState == GuiBatteryState.AnalysisComplete && slot.LastFileName != null));

            // the played charger raises the voltage every step, so each point is stored as it comes
            var times = slot.AnalysisResults.GetChargerData().Select(d => d.TimeMS).ToArray();
            Assert.NotEmpty(times);
            Assert.Equal(times.Distinct(), times);
        }

        [Fact]
        public void APreChargeWithoutACurrentReadingCountsTheChargersRatedCurrentAsAmpereHours()
        {
            var (slot, channel) = Connect(48);
            var parameters = Parameters(AnalysisMode.DO_PRE_CHARGE, "ConstantCurrentMeasurement");
            parameters.Measurement.PreChargePercentage = 80;

            var preCharge = new PreChargeLogic(slot, parameters, channel);

            // the played charger's 5 A give 5 Ah an hour, 5 / 3600000 Ah a millisecond
            Assert.Equal(5 / 3600000.0, preCharge.CapacityPerMS, 12);
        }

        [Fact]
        public void AQuickTestEndsWithTheInternalResistanceItMeasured()
        {
            var (slot, channel) = ConnectReadySlot();
            var parameters = Parameters(AnalysisMode.DO_DISCHARGE, "ImpedanceMeasurement");
            var verdict = new QuickTestValidator();
            parameters.IsQuickTest = true;
            parameters.CustomAnalysisValidators.Add(verdict);
            slot.StartAnalysis(parameters);

            Assert.True(Run(channel, () => slot.CurrentGUIState == GuiBatteryState.AnalysisComplete));

            var resistance = Assert.Single(verdict.Values);
            Assert.InRange((double)resistance.RawValue, PlayedChannel.Resistance * 0.9, PlayedChannel.Resistance * 1.1);
            Assert.True(resistance.Valid);
            Assert.False(slot.AnalysisResults.MarkInvalid);
        }

        [Fact]
        public void AStopDuringTheDischargeEndsTheMeasurementAndKeepsItsData()
        {
            var (slot, channel) = ConnectReadySlot();
            slot.StartAnalysis(Parameters(AnalysisMode.DO_DISCHARGE | AnalysisMode.DO_POST_CHARGE, "ConstantCurrentMeasurement"));
            Assert.True(Run(channel, () => slot.AnalysisResults.GetDischargerData().Count >= 3));
            // the battery holds its voltage for the point that comes with the stop: the results
            // hold that point back, and the stop stores it as the discharge's last
            var voltage = channel.Voltage;
            channel.Step(StepMs);
            channel.Voltage = voltage;

            var kept = slot.AnalysisResults.GetDischargerData().Select(d => d.VBatLoad).ToArray();
            slot.StopAnalysis(StateExitCode.UserInterrupted);

            // the stop ends the run in Error, with its result file written
            Assert.True(Run(channel, () => !slot.IsBusy && slot.LastFileName != null));
            Assert.Equal(GuiBatteryState.Error, slot.CurrentGUIState);
            Assert.False(channel.IsDischarging || channel.IsCharging);
            Assert.Equal(StateExitCode.UserInterrupted, slot.AnalysisResults.ExitCode);
            Assert.Equal(kept, slot.AnalysisResults.GetDischargerData().Select(d => d.VBatLoad).Take(kept.Length));
            Assert.Equal(TimeSpan.FromMilliseconds(slot.AnalysisResults.GetDischargerData().Last().TimeMS), slot.AnalysisResults.DischargeDuration);
            Assert.Empty(slot.AnalysisResults.GetChargerData());
        }

        [Fact]
        public void WithoutABatteryTheStateMachineRejectsTheStartOfAnAnalysis()
        {
            var (slot, channel) = Connect(0.2);
            Assert.True(Run(channel, () => slot.CurrentGUIState == GuiBatteryState.NoBattery));

            slot.StartAnalysis(Parameters(AnalysisMode.DO_DISCHARGE, "ConstantCurrentMeasurement"));
            for (var step = 0; step < 3; step++)
                channel.Step(StepMs);

            Assert.False(slot.IsBusy);
            Assert.False(slot.AnalysisResults.Started);
            Assert.False(channel.IsDischarging);
            Assert.False(slot.AllowedCommands.CanStartAnalysis);
        }

        [Fact]
        public void AStoredStateMachineContextRestoresTheStateAndBuildsNoOtherType()
        {
            var (slot, _) = ConnectReadySlot();
            var restored = new BatterySlot { StateMachineContext = slot.StateMachineContext };
            Assert.Equal(slot.StateMachineContext, restored.StateMachineContext);

            using (var other = new MemoryStream())
            {
                new BinaryFormatter().Serialize(other, new Version(1, 2));
                Assert.Throws<SerializationException>(() => restored.StateMachineContext = other.ToArray());
            }
        }

        [Fact]
        public void AnAnalyzerPluggedInAgainSendsItsMessagesToTheSlotsDevice()
        {
            var (slot, channel) = ConnectReadySlot();
            var serial = channel.Parent.DeviceInfo.SerialString;
            slot.IdleEvent(IdleEvents.Disconnected, EventArgs.Empty);
            typeof(MeasurementSlotManager).GetMethod("MeasurmentDeviceDisconnected", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { channel.Parent });
            // a device plugged in again comes as a new driver instance
            var again = new PlayedAnalyzer(serial);
            typeof(MeasurementSlotManager).GetMethod("MeasurmentDeviceConnected", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { again });

            string seen = null;
            slot.Device.DeviceLogMessage += message => seen = message;
            slot.Device.DebugTrace(true);
            again.Info(Source.DeviceManager, "plugged in again");

            Assert.EndsWith("plugged in again", seen);
        }

        private static (BatterySlot, PlayedChannel) ConnectReadySlot()
        {
            var connected = Connect(48);
            Assert.True(Run(connected.Item2, () => connected.Item1.CurrentGUIState == GuiBatteryState.ReadyForAnalysis));
            return connected;
        }

        /// <summary>
        /// Connects a new played analyzer through the handler that DeviceManager calls when an
        /// analyzer connects.
        /// </summary>
        private static (BatterySlot, PlayedChannel) Connect(double batteryVoltage)
        {
            var analyzer = new PlayedAnalyzer(Guid.NewGuid().ToString("N").Substring(0, 8));
            analyzer.Channel.Voltage = batteryVoltage;
            typeof(MeasurementSlotManager).GetMethod("MeasurmentDeviceConnected", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { analyzer });
            var slot = MeasurementSlotManager.ConnectedBatterySlots.OfType<BatterySlot>().Single(s => s.Channel == analyzer.Channel);
            return (slot, analyzer.Channel);
        }

        /// <summary>
        /// Plays the channel until done, for at most a minute of the test's time (the report is
        /// written on a thread of its own, so its end is waited for, not played).
        /// </summary>
        private static bool Run(PlayedChannel channel, Func<bool> done)
        {
            var until = DateTime.UtcNow.AddMinutes(1);
            while (!done() && DateTime.UtcNow < until)
                channel.Step(StepMs);
            return done();
        }

        /// <summary>
        /// A 48 V, 10 Ah battery discharged by the named measurement plug-in with its default
        /// settings (6 A for a minute; a resistance measurement at 5 A and 2.5 A), then recharged.
        /// </summary>
        internal static AnalysisParameters Parameters(AnalysisMode mode, string plugin)
        {
            var battery = new BatteryParameters
            {
                ModelName = "Played 48 V", NominalVoltage = 48, RatedCapicity = 10, MinimumVoltage = 44, MinimumVoltageEndTest = true,
                MaximumContinuesCurrent = 20, MaximumPeakCurrent = 30, MinimumChargeCurrent = 0.5f,
                TrickleChargeDurationAfterMinChargeCurrent = 1, TrickleChargeDurationAfterMaxVoltage = 1
            };
            var charger = new ChargerParameters("Played charger") { NominalVoltage = 48, OutputVoltage = 54.6f, RatedCurrent = 5, MaxiumChargeDuration = TimeSpan.FromHours(10) };
            var measurement = new MeasurementParameters("Played discharge")
            {
                AnalysisMode = mode, PauseBetweenDischargeAndCharge = 0, TimesRepeatAnalysis = 1, TrackBatteryBMS = false,
                MustReadBMSLog = false, PrintReportAutomatically = false, ReChargePercentage = 100
            };
            var step = PluginManager.GetMeasurmentPlugins().First(p => p.GetType().Name == plugin);
            measurement.DischargePluginProfile.Add(new DischargePluginPoint(step));
            return new AnalysisParameters { Battery = battery, Charger = charger, Measurement = measurement };
        }
    }
}
