using System;
using System.Linq;
using Xunit;

namespace BelnoRo.Tests.UI
{
    /// <summary>
    /// The program started as a user starts it with /DEMO, once for all the tests of the collection
    /// (it holds its single-instance lock until the process ends), in an application domain of its
    /// own; the tests' runners work in that domain. The company information prompt of a first start
    /// is closed, as a user may close it. The program stays open until the test process ends:
    /// closing its windows while other tests use Windows Forms can crash Mono's X11 driver.
    /// </summary>
    public class DemoProgramFixture
    {
        private readonly AppDomain _domain = AppDomain.CreateDomain("BelnoRo /DEMO", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });

        public DemoProgramFixture()
        {
            Program = Runner<ProgramRunner>();
            Program.Start();
            Program.WaitForMainWindow();
        }

        public ProgramRunner Program { get; }

        public T Runner<T>() where T : MarshalByRefObject => (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
    }

    [CollectionDefinition("Demo program")]
    public class DemoProgramCollection : ICollectionFixture<DemoProgramFixture>
    {
    }

    [Collection("Demo program")]
    public class ProgramTests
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

        [Fact]
        public void AnOldResultFileWhoseRenamedTwinExistsIsLeftAndDoesNotStopTheStart()
        {
            var files = _program.RenameOldResultBesideItsTwin();

            Assert.Equal(new[] { "SN-7.bctdata", "SN-7.results" }, files);
        }
    }
}
