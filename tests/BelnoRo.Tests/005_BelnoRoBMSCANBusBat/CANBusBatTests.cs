using System;
using System.Linq;
using BelnoRo.BMS.CANBus_Bat;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.CANBusBat
{
    public class CANBusBatTests
    {
        private readonly PlayedCanBusBattery _battery = new PlayedCanBusBattery();
        private readonly CANBus_Battery _plugin = new CANBus_Battery();

        public CANBusBatTests()
        {
            // 36.5 V at -1.5 A (discharging), 20 of 25 Ah left, 25 °C on the pack sensor
            _battery.Broadcasts[0x404] = new byte[] { 0x24, 0xFA, 0x94, 0x8E, 80, 95, 0, 0 };
            _battery.Broadcasts[0x405] = new byte[] { 0x20, 0x4E, 0xA8, 0x61, 0, 0, 0, 0 };
            _battery.Broadcasts[0x415] = new byte[] { 24, 26, 26, 24, 25, 0, 0, 0 };
            // serial 1234, made on 15 June 2021 (BCD), 25 Ah design capacity, 42 cycles
            _battery.Parameters[2] = 0x1234;
            _battery.Parameters[3] = 0x210615;
            _battery.Parameters[11] = 25000;
            _battery.Parameters[12] = 42;
            _plugin.Reset(_battery.Channel, _battery.Slot);
            _plugin.UsingChipMode("TWS_10SxP");
        }

        private BMSIdentificationData ReadIdentification() => Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));

        [Fact]
        public void ReadsIdentificationAndDynamicDataFromTheBus()
        {
            var id = ReadIdentification();
            Assert.Equal(new object[] { (ushort)1234, new DateTime(2021, 6, 15), 25.0, (ushort)42 },
                new object[] { id.SerialNumber, id.ManufactureDate, id.DesignCapacity, id.CycleCount });

            var dynamic = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => d.YValue).ToArray())));
            Assert.Equal(new[] { 36.5, 1.5, 25, 20 }, dynamic);

            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));
            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "1234", "36.500", 20.0.ToString(), "80" }, new[] { Resource.SerialNum, Resource.Voltage, Resource.RemainingCapacityAh, Resource.RelativeStateOfCharge }.Select(k => all[k].Value));
            Assert.False(_plugin.GetResultData(xml, ReadMode.BatteryIdentification).ContainsKey(Resource.Voltage));
        }

        [Fact]
        public void AFullReadCompletesWhileTheFastStatusFrameRepeatsBetweenTheOthers()
        {
            _battery.BroadcastIds = new ushort[] { 0x405, 0x404, 0x404, 0x406, 0x404, 0x404, 0x407, 0x404, 0x404, 0x408, 0x404, 0x404, 0x415, 0x404, 0x404, 0x419 };
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));
            Assert.Equal("36.500", _plugin.GetResultData(xml, ReadMode.All)[Resource.Voltage].Value);
        }

        [Fact]
        public void AResetAfterTheSwitchToChargeModeSwitchesTheBatteryBackToDischargeMode()
        {
            Assert.Equal("SetDischargeMode", NextMode());
            _plugin.LogicStateChanged(LogicState.Ready);
            _plugin.LogicStateChanged(LogicState.PrepareForCharging);
            Assert.Equal("SetChargeMode", NextMode());
            _plugin.Reset(_battery.Channel, _battery.Slot);
            Assert.Equal("SetDischargeMode", NextMode());
        }

        [Fact]
        public void AResetReportsTheDischargeCommandOnItsWay()
        {
            Assert.True(_plugin.Reset(_battery.Channel, _battery.Slot));
        }

        private string NextMode() => _battery.Modes.TryTake(out var mode, 5000) ? mode : null;

        [Theory, InlineData(true), InlineData(false)]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer(bool channelSilent)
        {
            // a silent channel fails the firmware information; behind an answering converter a
            // quiet bus leaves the parameter requests unanswered until the tries run out
            _battery.Silent = channelSilent;
            _battery.BusSilent = true;
            Assert.Null(ReadIdentification());
            Assert.Empty(Wait<object[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data))));
        }
    }
}
