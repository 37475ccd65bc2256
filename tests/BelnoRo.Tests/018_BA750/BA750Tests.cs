using System;
using System.Collections.Generic;
using System.Linq;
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

            // 100 samples a report (10 ms of the sample clock), reference 3103 counts, battery A at
            // 2590 counts (48 V), B at 1295 counts (24 V); discharger on neither channel
            for (int n = 0; n < 250; n++)
            {
                var report = Report(0x01, 1, (byte)n);
                report[7] = 0xFF;
                report[8] = report[9] = 100;
                BitConverter.GetBytes((uint)(3103.0303 * 32768)).CopyTo(report, 16);
                BitConverter.GetBytes(2590u * 2590u * 100u).CopyTo(report, 38);
                BitConverter.GetBytes(1295u * 1295u * 100u).CopyTo(report, 50);
                device.OnUsbDataReceived(new DataRecievedEventArgs(report));
            }

            Assert.Equal(48.0, handlers[0].VBat.Last(), 1);
            Assert.Equal(24.0, handlers[1].VBat.Last(), 1);
        }

        private class RecordingHandler : IMeasurementHandler
        {
            internal readonly List<double> VBat = new List<double>();

            public void IdleEvent(IdleEvents evt, EventArgs args)
            {
                if (args is IdleDataEventArgs idle)
                    VBat.Add(idle.Data.VBat);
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
