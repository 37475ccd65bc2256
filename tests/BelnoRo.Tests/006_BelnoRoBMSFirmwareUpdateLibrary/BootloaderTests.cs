using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using Xunit;

namespace BelnoRo.Tests.BmsFirmwareUpdate
{
    public class BootloaderTests : IDisposable
    {
        private readonly byte[] _image = new byte[PlayedBms.ApplicationSize];
        private readonly PlayedBms _bms = new PlayedBms();
        private readonly Bootloader _bootloader = new Bootloader(true);
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private const string FirmwareFile = "VID0042_PID0042_RevA_V015.bctbin";

        public BootloaderTests()
        {
            // the firmware folder beside the program, here a folder of the test's own
            typeof(Bootloader).GetField("FirmwareLocation", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _dir);
            new Random(7).NextBytes(_image);
            File.WriteAllBytes(Path.Combine(_dir, FirmwareFile), _image);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private static BMSPrepeareResult Run(Func<Action<BMSPrepeareResult, ResultInformation>, bool> start)
        {
            var done = new TaskCompletionSource<BMSPrepeareResult>();
            Assert.True(start((result, info) => done.TrySetResult(result)));
            Assert.True(done.Task.Wait(20000));
            return done.Task.Result;
        }

        [Fact]
        public void UpdateWritesTheWholeImage()
        {
            // version 14 on the device, version 15 in the firmware folder
            Assert.Equal(BMSPrepeareResult.Success, Run(done => _bootloader.Update(_bms, new QuietMonitor(), done)));
            Assert.Equal(_image, _bms.Application);
            Assert.Equal(1, _bms.State);
        }

        [Fact]
        public void UpdateFailsWhenTheBootloaderRefusesToErase()
        {
            _bms.RefusedCommand = 1;
            Assert.Equal(BMSPrepeareResult.ProgrammingFailure, Run(done => _bootloader.Update(_bms, FirmwareFile, new QuietMonitor(), done)));
        }

        [Fact]
        public void DownloadReadsTheApplicationIntoAFile()
        {
            _image.CopyTo(_bms.Application, 0);
            var target = Path.Combine(_dir, "read.bin");
            Assert.Equal(BMSPrepeareResult.Success, Run(done => _bootloader.Download(_bms, target, new QuietMonitor(), done)));
            Assert.Equal(_image, File.ReadAllBytes(target + ".enc"));
        }
    }
}
