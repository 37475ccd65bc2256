using System;
using System.Collections.Generic;
using System.Reflection;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Measurements;
using BelnoRo.Devices.BA1000;
using Xunit;

namespace BelnoRo.Tests.BA1000
{
    public class BA1000Tests
    {
        /// <summary>
        /// The USB enumeration keeps a device only where a loaded driver plug-in names its product and
        /// vendor ID: the BA1000's (PID 0x0026, VID 0x088D), and not the two swapped.
        /// </summary>
        [Fact]
        public void TheLoadedDriverPluginsClaimTheBA1000ByItsProductAndVendorID()
        {
            Assert.True(PluginManager.HasDeviceDriverFor(0x0026, 0x088D));
            Assert.False(PluginManager.HasDeviceDriverFor(0x088D, 0x0026));
        }

        /// <summary>
        /// Channel reports as the device reads them from its bulk pipe: channel A sums 100
        /// voltage samples of 1000 counts each (24.17 V at the nominal reference), each report
        /// stands for 100 ms of samples; after a second the idle channel sends its data.
        /// </summary>
        [Fact]
        public void ChannelReportsBecomeIdleDataOfTheChannel()
        {
            using (var device = Assert.Single(new DeviceDrivers().SupportedDevices).CreateDriverInstance("0001"))
            {
                var handler = new IdleDataHandler();
                device.MeasurmentChannels[0].Initialize(handler);
                var dataReceived = typeof(Device).GetMethod("DataReceived", BindingFlags.NonPublic | BindingFlags.Instance);

                for (byte counter = 0; counter < 15; counter++)
                {
                    var report = new byte[140];
                    report[0] = 1;
                    report[1] = counter;
                    BitConverter.GetBytes(101679030u).CopyTo(report, 8);
                    BitConverter.GetBytes(1000u).CopyTo(report, 24);
                    BitConverter.GetBytes(100000000u).CopyTo(report, 28);
                    BitConverter.GetBytes(100u).CopyTo(report, 32);
                    dataReceived.Invoke(device, new object[] { report });
                }

                Assert.Equal(24.17, Assert.Single(handler.VBat), 3);
            }
        }

        private class IdleDataHandler : IMeasurementHandler
        {
            public readonly List<double> VBat = new List<double>();

            public void IdleEvent(IdleEvents evt, EventArgs args)
            {
                if (args is IdleDataEventArgs data) VBat.Add(data.Data.VBat);
            }

            public void Tick(int msPassed) { }
            public void ButtonEvent(ChannelButtonEventArgs args) { }
            public void DischargeEvent(DischargeEvents evt, EventArgs args) { }
            public void ChargeEvent(ChargeEvents evt, EventArgs args) { }
            public void BMSEvent(BMSEvents evt, EventArgs args) { }
            public void LogMessage(MessageType type, string message) { }
            public void ClearLogError() { }
            public bool DischargeStarted => false;
        }
    }
}
