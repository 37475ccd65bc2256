using System.Linq;
using Xunit;

namespace BelnoRo.Tests.UI.Devices
{
    /// <summary>
    /// The BMS, device, help and debug jobs of the main window's menus on the demo analyzer.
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
            Assert.Contains("Devices test BMS", shown[7]);
            Assert.EndsWith(": " + NoBmsAccess, shown[8]);
            Assert.EndsWith(": " + NoBmsAccess, shown[9]);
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
        public void TheDebugMenuStaysHiddenAfterAWrongPassword()
        {
            Assert.False(_run.DebugMenuAfterWrongPassword());
        }
    }
}
