using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Devices.Inverters;
using BelnoRo.Devices.Inverters.Versions.V4;
using BelnoRo.Devices.Inverters.Versions.V4.Responses.Native;
using Xunit;
using V1Status = BelnoRo.Devices.Inverters.Versions.V1.Responses.DischargeStatus;
using V2Status = BelnoRo.Devices.Inverters.Versions.V2.Responses.DischargeStatus;
using V3Status = BelnoRo.Devices.Inverters.Versions.V3.Responses.DischargeStatus;
using V4Status = BelnoRo.Devices.Inverters.Versions.V4.Responses.DischargeStatus;

namespace BelnoRo.Tests.Inverters
{
    public class InverterTests
    {
        private readonly PlayedInverterComm _comm = new PlayedInverterComm();

        private IInverter Driver(DischargerVersion version) => version.GetDriver(new InverterCommunication(0, 50, _comm));

        [Fact]
        public void V1StatusIsReadFromItsFieldsAndNeedsThemAll()
        {
            var status = V1Status.ParseInverterResponse(_comm, new Version(5, 0), "1,0,1,198,32,224,1F8,162,190,1");
            Assert.True(status.Valid && status.DCErrorCode && !status.ACErrorCode && status.DCPowerClipping && status.FanOn);
            Assert.Equal(230, status.ACVoltage, 3);
            Assert.Equal(50, status.DCVoltage, 3);
            Assert.Equal(17, status.DCCurrent, 3);
            Assert.Equal(505, status.DCPower, 3);
            Assert.Equal(42, status.TemperaturePercentage);

            Assert.False(V1Status.ParseInverterResponse(_comm, new Version(5, 0), "1,0,1,198").Valid);
        }

        [Fact]
        public void V2StatusIsReadFromItsFieldsAndNeedsThemAll()
        {
            var status = V2Status.ParseInverterResponse(_comm, new Version(1, 0), "0,1,0,0,59D8,32,9C4,3E8,64,172,1");
            Assert.True(status.Valid && status.DCErrorCode && status.FanOn);
            Assert.Equal(230, status.ACVoltage, 3);
            Assert.Equal(25, status.DCVoltage, 3);
            Assert.Equal(1, status.DCCurrent, 3);
            Assert.Equal(50, status.TemperaturePercentage);

            Assert.False(V2Status.ParseInverterResponse(_comm, new Version(1, 0), "0,1,0,0,59D8,32,9C4,3E8,64,172").Valid);
        }

        [Fact]
        public void V3StatusIsReadFromItsFieldsAndNeedsThemAll()
        {
            var status = V3Status.ParseInverterResponse(_comm, new Version(1, 0), "0,0,1,0,5BCC,C350,9C4,7D0,3E8,800,19,0,2,1,4,3");
            Assert.True(status.Valid && status.GeneralErrorCode);
            Assert.Equal(235, status.ACVoltage, 3);
            Assert.Equal(50, status.ACFrequency, 3);
            Assert.Equal(2, status.DCCurrent, 3);
            Assert.Equal(InverterStatus.AcError, status.LastErrorStatus);
            Assert.Equal(InverterResetCause.PowerOnReset, status.ResetCause);
            Assert.Equal(3, status.ResetCount);

            Assert.False(V3Status.ParseInverterResponse(_comm, new Version(1, 0), "0,0,1,0,5BCC,C350,9C4,7D0,3E8,800,19,0,2,1,4").Valid);
        }

        [Fact]
        public void V4StatusIsJoinedFromItsPacketsAndReadFromItsLayout()
        {
            var native = new DischargerStatusNative
            {
                ErrorStatus = DischargerStatusNative.ERR_FLAG_DC_ERROR | DischargerStatusNative.ERR_FLAG_FAN_ON,
                Frequency = 500,
                LoadInfo = new[] { new LoadInformationNative { Connected = 1, FanFrequency = 2550, Ntc = new[] { new NtcInfo { Temperature = 315, NtcValue = 1200 }, new NtcInfo { Temperature = 402, NtcValue = 1100 } } } },
                DcVoltage = 48u << 15,
                DcCurrent = 5u << 15,
                MaximumTemperature = 50
            };
            var status = V4Status.ParseInverterResponse(_comm, Driver(DischargerVersion.V4), null, Reply(BelnoRo.Core.Utils.StructureToByteArray(native)));
            Assert.True(status.Valid && status.DCErrorCode && status.FanOn && !status.ACErrorCode);
            Assert.Equal(50, status.ACFrequency, 3);
            Assert.Equal(48, status.DCVoltage, 3);
            Assert.Equal(5, status.DCCurrent, 3);
            Assert.Equal(40, status.TemperaturePercentage);
            var load = status.LoadInformation.Single();
            Assert.True(load.Connected);
            Assert.Equal(25.5, load.FanFrequency, 3);
            Assert.Equal(new[] { 31.5, 40.2 }, load.NtcTemperature);
            Assert.Equal(new short[] { 1200, 1100 }, load.NtcCounts);

            Assert.False(V4Status.ParseInverterResponse(_comm, Driver(DischargerVersion.V4), null, Reply(new byte[10])).Valid);
        }

        /// <summary>
        /// A status reply as the V4 inverter sends it: letter, length and payload, in two packets.
        /// </summary>
        private static DischargerPacket Reply(byte[] payload)
        {
            var reply = new byte[] { (byte)'S', (byte)payload.Length, (byte)(payload.Length >> 8) }.Concat(payload).ToArray();
            var parts = new[] { reply.Take(8).ToArray(), reply.Skip(8).ToArray() };
            var packet = new DischargerPacket(new InverterDataPacket(DischargerCommType.Response, 1, 0, parts[0]));
            Assert.False(packet.AddData(new InverterDataPacket(DischargerCommType.Response, 1, 0, parts[0])));
            Assert.True(packet.AddData(new InverterDataPacket(DischargerCommType.Response, 1, 1, parts[1])));
            return packet;
        }

        [Fact]
        public void DemoInverterServesOneChannelAtATime()
        {
            var demo = Driver(DischargerVersion.Demo);
            Assert.True(demo.ClaimDischarger(Channel.A));
            Assert.True(demo.IsUsed);
            Assert.False(demo.ClaimDischarger(Channel.B));
            Assert.True(demo.ReleaseDischarger(Channel.A));
            Assert.True(demo.IsFree);
        }

        [Theory]
        [InlineData(0xABCDu, AuthenticationResult.Successful)]
        [InlineData(0x1234u, AuthenticationResult.InvalidInverterVersion)]
        public async Task AuthenticationAcceptsOnlyWhitelistedFirmware(uint checksum, AuthenticationResult expected)
        {
            _comm.AllowedInverterVersions = new[] { new AllowedFirmwareVersions(new Version(5, 0), 0xABCD) };
            _comm.AllowedInverter = new AllowedInverterVersion(new Version(1, 0), new Version(5, 0), new Version(4, 0));
            _comm.Answer = command => command == "V" ? $"V01,05,0,0,0,0,{checksum:X4}" : null;
            _comm.Inverter = Driver(DischargerVersion.V1);

            Assert.Equal(expected, await Authenticated());
        }

        private async Task<AuthenticationResult> Authenticated()
        {
            var result = new TaskCompletionSource<AuthenticationResult>();
            _comm.Inverter.Authenticate(r => result.TrySetResult(r));
            Assert.Same(result.Task, await Task.WhenAny(result.Task, Task.Delay(5000)));
            return await result.Task;
        }

        [Fact]
        public async Task AuthenticationWithoutAVersionReplyFails()
        {
            var file = Path.GetTempFileName();
            _comm.DischargerFirmwareFileName = file; // a full path stays as it is after the firmware folder
            try
            {
                _comm.Inverter = Driver(DischargerVersion.V2);
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal(AuthenticationResult.AuthenticationTimedOut, await Authenticated());
        }

        [Fact]
        public void InverterFirmwareEndingInAShortBlockIsSentFilledUpWithErasedFlash()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, Enumerable.Range(1, 40).Select(i => (byte)i).ToArray());
            _comm.DischargerFirmwareFileName = file; // a full path stays as it is after the firmware folder
            var blocks = new List<byte[]>();
            _comm.Bootload = data =>
            {
                if (data[0] == 'D')
                    blocks.Add(data);
                return blocks.Count < 2 ? "L" : "G";
            };
            try
            {
                var bootloader = Activator.CreateInstance(typeof(InverterCommunication).Assembly.GetType("BelnoRo.Devices.Inverters.Bootloaders.V1.Bootloader"), new InverterCommunication(0, 50, _comm));
                bootloader.GetType().GetMethod("StartProgramming").Invoke(bootloader, new object[] { new Action(() => { }) });
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal(new[] { (byte)'D' }.Concat(Enumerable.Range(33, 8).Select(i => (byte)i)).Concat(Enumerable.Repeat((byte)0xFF, 24)), blocks[1]);
        }
    }
}
