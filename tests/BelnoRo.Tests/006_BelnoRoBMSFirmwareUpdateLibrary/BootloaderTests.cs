using System;
using System.Collections.Generic;
using System.IO;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.DemoBmsAnalyzer;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.BmsFirmwareUpdate
{
    public class BootloaderTests
    {
        [Fact]
        public void DownloadReadsTheStandInBatterysApplicationIntoAFile()
        {
            // the stand-in analyzer's channel with the battery's bootloader on its BMS bus
            var channel = (DemoBmsChannel)new DemoBmsAnalyzerDeviceDriver().SupportedDevices[0].CreateDriverInstance(null).MeasurmentChannels[0];
            var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            try
            {
                var monitor = Fake<IProgressMonitor>.With(new Dictionary<string, object>());
                Assert.Equal(BMSPrepeareResult.Success, Wait<BMSPrepeareResult>(done => new Bootloader(false).Download(channel, target, monitor, (result, info) => done(result))));
                Assert.Equal(channel.BatteryBootloader.Application, File.ReadAllBytes(target + ".enc"));
                Assert.True(channel.BatteryBootloader.Running);
            }
            finally
            {
                File.Delete(target);
                File.Delete(target + ".enc");
            }
        }
    }
}
