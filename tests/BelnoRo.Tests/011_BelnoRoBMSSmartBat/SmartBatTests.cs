using System;
using System.Linq;
using BelnoRo.BMS.SmartBat;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;
using SmartBatPlugin = BelnoRo.BMS.SmartBat.SmartBat;

namespace BelnoRo.Tests.SmartBat
{
    public class SmartBatTests
    {
        private readonly PlayedSmartBattery _battery = new PlayedSmartBattery();
        private readonly SmartBatPlugin _plugin = new SmartBatPlugin();

        public SmartBatTests()
        {
            // SBS 1.1 with PEC, both scales 1: mV, mA and mAh
            _battery.Word(0x1A, 0x0031);
            _battery.Word(0x17, 42);
            _battery.Word(0x18, 4400);
            _battery.Word(0x19, 14400);
            _battery.Word(0x1B, (40 << 9) | (5 << 5) | 17);
            _battery.Word(0x1C, 1234);
            _battery.Block(0x20, "Maker");
            _battery.Block(0x21, "Pack");
            _battery.Block(0x22, "LION");
            _battery.Word(0x08, 2981);
            _battery.Word(0x09, 12600);
            _battery.Word(0x0A, -1500);
            _battery.Word(0x0F, 3000);
            _plugin.Reset(_battery, null);
            _plugin.UsingChipMode("BQ2060");
        }

        private BMSIdentificationData ReadIdentification() => Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));

        [Theory, InlineData(true), InlineData(false)]
        public void ReadsIdentificationAndDynamicData(bool pec)
        {
            _battery.Pec = pec;
            if (!pec)
                _battery.Word(0x1A, 0x0021);

            var id = ReadIdentification();
            Assert.Equal(new object[] { "Maker", "Pack", "LION", (ushort)1234, (ushort)42, new DateTime(2020, 5, 17), 14.4, 4.4 },
                new object[] { id.ManufacturerName, id.DeviceName, id.DeviceChemistry, id.SerialNumber, id.CycleCount, id.ManufactureDate, id.DesignVoltage, id.DesignCapacity });

            var dynamic = Wait<IDynamicData[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data)));
            Assert.Equal(new[] { 12.6, 1.5, 24.95, 3.0 }, dynamic.Select(d => Math.Round(d.YValue, 2)));
        }

        [Fact]
        public void FullReadOutGivesTheResultData()
        {
            _battery.Pec = true;
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var result = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal("Maker", result[Resource.ManufacturerName].Value);
            Assert.Equal("1.1", result[Resource.ProtocolVersion].Value);
            Assert.Equal("True", result[Resource.SupportsPEC].Value);
            Assert.Equal("42", result[Resource.CycleCount].Value);
        }

        [Fact]
        public void ABatteryInWattHourModeReportsItsCapacitiesInWattHours()
        {
            _battery.Pec = true;
            // BatteryMode (0x03) with CAPACITY_MODE set
            _battery.Word(0x03, 0x8000);
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var result = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal("0x8000", result[Resource.BatteryMode].Value);
            Assert.True(result.ContainsKey(Resource.DesignedCapacityWh));
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _battery.Silent = true;
            Assert.Null(ReadIdentification());
        }

        [Fact]
        public void AWrongPacketErrorCodeFailsTheRead()
        {
            _battery.Pec = true;
            _battery.CorruptPecOf = 0x21;
            Assert.Null(ReadIdentification());
        }
    }
}
