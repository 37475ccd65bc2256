using System;
using System.Collections.Generic;
using System.IO;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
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
                Assert.Equal(channel.BatteryBootloader.Application, File.ReadAllBytes(target));
                Assert.True(channel.BatteryBootloader.Running);
            }
            finally
            {
                File.Delete(target);
                File.Delete(target + ".enc");
            }
        }

        [Fact]
        public void AnAutomaticUpdateReportsAFailureWhenNoBootloaderAnswers()
        {
            var channel = (DemoBmsChannel)new DemoBmsAnalyzerDeviceDriver().SupportedDevices[0].CreateDriverInstance(null).MeasurmentChannels[0];
            channel.Bus.Attach(new NoBootloader());
            var monitor = Fake<IProgressMonitor>.With(new Dictionary<string, object>());
            Assert.Equal(BMSPrepeareResult.ProgrammingFailure, Wait<BMSPrepeareResult>(done => new Bootloader(false).Update(channel, monitor, (result, info) => done(result))));
        }

        [Fact]
        public void ProductsOneAndFiveCompareTheirVersionWithTheFilesOfProductFour()
        {
            // products 1 and 5 are updated from the files published under product 4
            var folder = Directory.CreateDirectory(Path.Combine(BelnoRo.Core.Utils.ApplicationPath, SystemSettings.FirmwareFileLocation)).FullName;
            var file = Path.Combine(folder, "VID7E57_PID0004_RevE_V010.bctbin");
            File.WriteAllBytes(file, new byte[0]);
            try
            {
                Assert.False(Bootloader.HasUpdate(0x7E57, 0x0001, 'E', 10));
                Assert.True(Bootloader.HasUpdate(0x7E57, 0x0005, 'E', 9));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A battery without the bootloader: nothing acknowledges the bootloader's address.
        /// </summary>
        private class NoBootloader : IDemoBusDevice
        {
            public byte Address => DemoBootloader.BusAddress;

            public FailureCode Transfer(BMSAction action, BMSChannelConfiguration config, int register, byte[] data, int length, out byte[] reply)
            {
                reply = null;
                return FailureCode.DeviceNak;
            }
        }
    }
}
