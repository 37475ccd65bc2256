using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace BelnoRo.Tests.UI.Devices
{
    /// <summary>
    /// The BMS, device, help and debug jobs of the main window's menus on the demo analyzer, the BMS
    /// jobs on the stand-in analyzer with a battery BMS (DemoBmsAnalyzer A), and the cable and
    /// firmware jobs on its slot whose battery sits behind a cable adapter (DemoBmsAnalyzer B).
    /// </summary>
    [Collection("Demo program")]
    public class DevicesTests
    {
        private const string NoBmsAccess = "The test device doesn't support BMS readouts";

        private readonly DevicesRunner _run;

        public DevicesTests(DemoProgramFixture fixture) => _run = fixture.Runner<DevicesRunner>();

        [Fact]
        public void TheBmsItemsAreOffForTheDemoAnalyzerAndItsActionsReportThatItHasNoBmsAccess()
        {
            var shown = _run.Bms();

            Assert.All(shown.Take(5), item => Assert.EndsWith("=False", item));
            Assert.Equal("BMS scanner - (DemoAnalyzer A): " + NoBmsAccess, shown[5]);
            Assert.Equal("BMS reader - (DemoAnalyzer A): " + NoBmsAccess, shown[6]);
            Assert.StartsWith("BMS event log reader - (DemoAnalyzer A): ", shown[7]);
            Assert.Contains("Devices test FENRETO", shown[7]);
            Assert.EndsWith(": " + NoBmsAccess, shown[8]);
            Assert.EndsWith(": " + NoBmsAccess, shown[9]);
        }

        [Fact]
        public void TheBmsScannerFindsTheStandInsFenretoChip()
        {
            var log = _run.ScanStandIn();

            Assert.Contains("Scanning with FENRETO Reader", log);
            Assert.Contains("found Northwind Labs Demo pack (serial 1001, chemistry LION, ", log);
            Assert.Contains("no answer", log);
        }

        [Fact]
        public void ReadBmsListsTheStandInsIdentificationAndItsReadingsOfTheSimulatedBattery()
        {
            var rows = _run.ReadStandIn();

            Assert.Contains("Manufacturer=Northwind Labs", rows);
            Assert.Contains("Vendor ID=1", rows);
            Assert.Contains("BMS state=Discharging", rows);
            // the chip measures the battery that the demo channel simulates
            var voltage = double.Parse(rows.Single(r => r.StartsWith("Voltage=")).Split('=', ' ')[1], CultureInfo.InvariantCulture);
            Assert.Equal(double.Parse(rows.Last().Substring("slot=".Length), CultureInfo.InvariantCulture), voltage, 2);
        }

        [Fact]
        public void TheBmsEventLogIsReadIntoACsvItsClockIsSetAndErasingItNeedsThePassword()
        {
            var csv = Path.Combine(Path.GetTempPath(), "BelnoRo event log " + Guid.NewGuid().ToString("N"), "log.csv");
            try
            {
                var shown = _run.EventLogOfStandIn(csv);

                Assert.Equal("Date;Event;Extra info", shown[0]);
                Assert.Contains(shown, line => line.Contains(";Event 0x0001;"));
                Assert.StartsWith("BMS time set to ", shown[shown.Length - 2]);
                Assert.Equal("The password is invalid.", shown.Last());
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(csv), true);
            }
        }

        [Fact]
        public void AMeasurementWithTheFenretoProfileTracksTheBmsIntoTheResultAndItsReport()
        {
            var shown = _run.MeasureStandIn();

            // the tracked BMS voltage follows the discharge from the charged battery to its end voltage
            Assert.InRange(double.Parse(shown[0], CultureInfo.InvariantCulture), 25, 31);
            Assert.InRange(double.Parse(shown[1], CultureInfo.InvariantCulture), 40, 43);
            Assert.Equal("Northwind Labs", shown[2]);
            Assert.True(File.Exists(shown[3]));
        }

        [Fact]
        public void ClosingATabThatIsNotSelectedClosesThatTabAlone()
        {
            var left = _run.CloseTabNotSelected();

            Assert.DoesNotContain("DemoBmsAnalyzer A", left);
            Assert.Equal("DemoBmsAnalyzer B", left.Last());
            Assert.Contains("DemoBmsAnalyzer B", left.Take(left.Length - 1));
        }

        [Fact]
        public void ATabWhoseImageLiesBeyondTheImageListIsDrawnWithItsCloseButton()
        {
            Assert.True(_run.TabWithAnImageBeyondItsListIsDrawn());
        }

        [Fact]
        public void TheTabStripPassesMouseMovesAndLeavesOnToItsSubscribers()
        {
            Assert.Equal(new[] { "move", "leave" }, _run.TabStripMouseEvents());
        }

        [Fact]
        public void TheStartDialogOnTheCableSlotUnlocksTheCableBeforeTheMeasurementStarts()
        {
            Assert.True(_run.CableUnlockedWhileTheStartDialogIsOpen());
        }

        [Fact]
        public void TheCableUnlockFormLocksAndUnlocksTheStandInsCableAdapter()
        {
            var shown = _run.CableUnlockForm();

            Assert.Equal(new[] { "088D", "The cable adapter is locked.", "False", "The cable adapter is unlocked.", "True" }, shown);
        }

        [Fact]
        public void UpdateConverterFirmwareWritesTheNewestCableFirmwareIntoTheStandInsAdapter()
        {
            var shown = _run.UpdateConverterFirmware();

            Assert.StartsWith("Device updated successfully", shown[0]);
            Assert.Equal(new[] { "True", "True" }, shown.Skip(1));
        }

        [Fact]
        public void UpdateBmsFirmwareWritesTheNewestBatteryFirmwareThroughTheCableAndARefusedEraseFails()
        {
            var shown = _run.UpdateBmsFirmware();

            Assert.Equal("device is up-to-date", shown[0]);
            Assert.StartsWith("failed to erase page", shown[1]);
            Assert.StartsWith("Device updated successfully", shown[2]);
            Assert.Equal(new[] { "True", "True" }, shown.Skip(3));
        }

        [Fact]
        public void DeviceInfoShowsTheDemoAnalyzerAndItsFirmwareUpdatesAndResetAreConfirmed()
        {
            var shown = _run.DeviceInfo();

            Assert.Equal(6, shown.Length);
            Assert.All(new[] { shown[0], shown[2], shown[4] }, info => Assert.Contains("0xDEADBEEF", info));
            Assert.Equal(new[] { "Do you want to update the device firmware?", "Do you want to update the inverter firmware?", "Do you want to reset the device?" }, new[] { shown[1], shown[3], shown[5] });
        }

        [Fact]
        public void ResetCountersStartsTheDeviceInformationsCountsAfresh()
        {
            var counted = _run.ResetCounters();

            Assert.True(long.Parse(counted[1]) < long.Parse(counted[0]), string.Join(" then ", counted));
        }

        [Fact]
        public void ThePluginOverviewListsEveryLoadedPluginAsSignedAndValidated()
        {
            var shown = _run.PluginOverview();

            Assert.Equal(int.Parse(shown[0]), shown.Length - 1);
            Assert.All(shown.Skip(1), row => Assert.EndsWith("|True|True", row));
            Assert.Contains("Device Driver Plugins|DemoAnalyzer Device Driver|True|True", shown);
            Assert.Contains(shown, row => row.StartsWith("BMS Plugins|"));
        }

        [Fact]
        public void AboutShowsTheVersionAndSupportTheSystemInformation()
        {
            var shown = _run.AboutAndSupport();

            Assert.Contains("Software version v1.0", shown[0]);
            Assert.Contains("--- DEVICE INFORMATION", shown[1]);
            Assert.Contains("DemoAnalyzer", shown[1]);
        }

        [Fact]
        public void TheLogWindowShowsNewLinesAndItsDebugMenuEntryClosesIt()
        {
            var shown = _run.LogWindow();

            Assert.Contains("Info > GUI > Line for the log window", shown[0]);
            Assert.Equal("False", shown[1]);
        }

        [Fact]
        public void TheLoggerConfigurationSetsTheSlotsLevels()
        {
            var shown = _run.LoggerConfiguration();

            Assert.Equal(new[] { "Debug", "Error" }, shown);
        }

        [Fact]
        public void TheDebugMenuShowsOnlyAfterItsPassword()
        {
            try
            {
                Assert.False(_run.DebugMenuAfterPassword(false));
                Assert.True(_run.DebugMenuAfterPassword(true));
            }
            finally
            {
                _run.HideDebugMenu();
            }
        }
    }
}
