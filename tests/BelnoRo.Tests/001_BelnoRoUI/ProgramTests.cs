using System;
using System.Linq;
using Xunit;

namespace BelnoRo.Tests.UI
{
    /// <summary>
    /// The program started as a user starts it with /DEMO, once for the tests of this class.
    /// </summary>
    public class DemoProgramFixture : IDisposable
    {
        public DemoProgramFixture()
        {
            var domain = AppDomain.CreateDomain("BelnoRo /DEMO", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            Program = (ProgramRunner)domain.CreateInstanceAndUnwrap(typeof(ProgramRunner).Assembly.FullName, typeof(ProgramRunner).FullName);
            Program.Start();
        }

        public ProgramRunner Program { get; }

        public void Dispose() => Program.Exit(20000);
    }

    public class ProgramTests : IClassFixture<DemoProgramFixture>
    {
        private readonly ProgramRunner _program;

        public ProgramTests(DemoProgramFixture fixture) => _program = fixture.Program;

        [Fact]
        public void StartedWithDemoTheMainWindowListsTheDemoAnalyzer()
        {
            var rows = _program.WaitForDemoDevice(60000);

            Assert.Contains(rows, row => row.Contains("DemoAnalyzer"));
        }

        [Fact]
        public void TheMainMenusHoldTheirItemsAndTheDebugMenuStaysBehindItsPassword()
        {
            _program.WaitForDemoDevice(60000);
            var menus = _program.Menus();

            Assert.Contains("openToolStripMenuItem", menus["fileToolStripMenuItem1"]);
            Assert.Contains("exitToolStripMenuItem", menus["fileToolStripMenuItem1"]);
            Assert.Contains("startMeasurementToolStripMenuItem", menus["actionsToolStripMenuItem"]);
            Assert.Contains("quickTestToolStripMenuItem1", menus["actionsToolStripMenuItem"]);
            Assert.Contains("manageBatteryProfilesToolStripMenuItem", menus["optionsToolStripMenuItem"]);
            Assert.Contains("profileLicenseManagerToolStripMenuItem", menus["optionsToolStripMenuItem"]);
            Assert.Contains("aboutBatteryAnalyserToolStripMenuItem", menus["helpToolStripMenuItem"]);
            Assert.Contains(menus["devicesToolStripMenuItem"], item => item.Contains("Demo"));
            Assert.Contains("logWindowToolStripMenuItem", menus["debugToolStripMenuItem (hidden)"]);
        }
    }
}
