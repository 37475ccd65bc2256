using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.USB;
using BelnoRo.Devices.BA750;
using Xunit;

namespace BelnoRo.Tests.BA750
{
    public class BA750Tests
    {
        // the device as the program creates it from its driver entry, its path taken as on connect
        private static Device NewDevice()
        {
            var device = (Device)new DeviceDrivers().SupportedDevices[0].CreateDriverInstance("1");
            ((DeviceInfo)device.DeviceInfo).Reset("played");
            return device;
        }

        private static byte[] Report(byte id, int offset = 0, params byte[] bytes)
        {
            var report = new byte[64];
            report[0] = id;
            bytes.CopyTo(report, offset);
            return report;
        }

        [Fact]
        public void ALicenceMatchingNoTableEntryIsCorruptedAndGetsTheFallbackLimits()
        {
            var device = NewDevice();
            device.OnUsbDataReceived(new DataRecievedEventArgs(Report(0x0A, 1, new byte[] { 0x01 }.Concat(Enumerable.Repeat((byte)0x5A, 32)).ToArray())));
            Assert.True(device.License.IsSet && device.License.IsCorrupted);
            Assert.Equal(DeviceValidity.BasicDevice, device.DeviceAuthentication);
            Assert.Equal("BA450/2", device.License.Name);
            Assert.Equal(250, device.DeviceRatings.MaximumPower);
            Assert.Equal(7, device.DeviceRatings.ContinuesDischargeCurrent);

            device.OnUsbDataReceived(new DataRecievedEventArgs(Report(0x0A, 1, Enumerable.Repeat((byte)0xFF, 33).ToArray())));
            Assert.False(device.License.IsSet || device.License.IsCorrupted);
        }

        [Fact]
        public void EachChannelTurnsItsSliceOfTheChannelReportsIntoIdleData()
        {
            var device = NewDevice();
            var handlers = device.MeasurmentChannels.Select(channel => { var handler = new RecordingHandler(); channel.Initialize(handler); return handler; }).ToArray();

            PlayChannelReports(device, 250);

            Assert.Equal(48.0, handlers[0].VBat.Last(), 1);
            Assert.Equal(24.0, handlers[1].VBat.Last(), 1);
        }

        /// <summary>
        /// The device's inverter check as the V3 inverter answers it once it has flashed itself
        /// (Updated), and as the inverter found after that restart answers it.
        /// </summary>
        [Fact]
        public void AFlashedInverterServesNoDischargeUntilItPassedTheCheckAgain()
        {
            var device = NewDevice();
            var handler = new RecordingHandler();
            device.MeasurmentChannels[0].Initialize(handler);
            var check = typeof(Device).GetMethod("InverterAuthenticated", BindingFlags.NonPublic | BindingFlags.Instance);
            var driver = typeof(Device).GetField("_inverter", BindingFlags.NonPublic | BindingFlags.Instance);

            // a V3 inverter on powered rails: the device makes its driver, which starts the check
            device.OnUsbDataReceived(new DataRecievedEventArgs(Report(0x03, 10, (byte)DischargerVersion.V3)));
            PlayChannelReports(device, 250);
            var flashed = driver.GetValue(device);
            Assert.NotNull(flashed);

            check.Invoke(device, new object[] { AuthenticationResult.Updated });
            Assert.False(handler.DischargerAvailable.Last());

            PlayChannelReports(device, 1);
            Assert.NotSame(flashed, driver.GetValue(device));
            check.Invoke(device, new object[] { AuthenticationResult.Successful });
            Assert.True(handler.DischargerAvailable.Last());
        }

        /// <summary>
        /// A restart of the device (a new reset count in its identity) empties the channels'
        /// averages; the first report after it shows the inverter rails as they are.
        /// </summary>
        [Fact]
        public void TheInverterRailsReadRightAgainAfterTheDeviceRestarted()
        {
            var device = NewDevice();
            device.OnUsbDataReceived(new DataRecievedEventArgs(Report(0x0A, 1, Enumerable.Repeat((byte)0xFF, 33).ToArray())));
            PlayChannelReports(device, 250);
            Assert.Equal(DischargerVersion.Discharger, device.DischargerVersion);

            device.OnUsbDataReceived(new DataRecievedEventArgs(Report(0x03, 9, 1)));
            PlayChannelReports(device, 1);
            Assert.Equal(DischargerVersion.Discharger, device.DischargerVersion);
        }

        /// <summary>
        /// 100 samples a report (10 ms of the sample clock), reference 3103 counts, battery A at
        /// 2590 counts (48 V), B at 1295 counts (24 V), the inverter rails at 10 V and 3.2 V;
        /// discharger on neither channel.
        /// </summary>
        private static void PlayChannelReports(Device device, int count)
        {
            for (int n = 0; n < count; n++)
            {
                var report = Report(0x01, 1, (byte)n);
                report[7] = 0xFF;
                report[8] = report[9] = 100;
                BitConverter.GetBytes((uint)(3103.0303 * 32768)).CopyTo(report, 16);
                BitConverter.GetBytes((ushort)2000).CopyTo(report, 20);
                BitConverter.GetBytes((ushort)2500).CopyTo(report, 22);
                BitConverter.GetBytes(2590u * 2590u * 100u).CopyTo(report, 38);
                BitConverter.GetBytes(1295u * 1295u * 100u).CopyTo(report, 50);
                device.OnUsbDataReceived(new DataRecievedEventArgs(report));
            }
        }

        private class RecordingHandler : IMeasurementHandler
        {
            internal readonly List<double> VBat = new List<double>();
            internal readonly List<bool> DischargerAvailable = new List<bool>();

            public void IdleEvent(IdleEvents evt, EventArgs args)
            {
                if (args is IdleDataEventArgs idle)
                    VBat.Add(idle.Data.VBat);
                else if (evt == IdleEvents.DischargerAvailable)
                    DischargerAvailable.Add(((IdleAvailabilityEventArgs)args).Available);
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
