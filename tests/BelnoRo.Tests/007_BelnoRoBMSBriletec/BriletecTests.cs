using System;
using System.Linq;
using BelnoRo.BMS.Briletec;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;
using Plugin = BelnoRo.BMS.Briletec.Briletec;

namespace BelnoRo.Tests.BriletecPlugin
{
    public class BriletecTests
    {
        private readonly PlayedBriletec _bms = new PlayedBriletec();
        private readonly Plugin _plugin = new Plugin();

        public BriletecTests()
        {
            _bms.Word(0x08, 2982);
            _bms.Word(0x09, 12000);
            _bms.Word(0x0A, -750);
            _bms.Word(0x0D, 80);
            _bms.Word(0x0F, 1500);
            _bms.Word(0x17, 42);
            _bms.Word(0x18, 2200);
            _bms.Word(0x19, 12600);
            _bms.Word(0x1B, (41 << 9) | (3 << 5) | 15);
            _bms.Word(0x1C, 1234);
            _bms.Text(0x20, "Maker");
            _bms.Text(0x21, "Pack");
            _bms.Word(0xAA, 0xA5);
            _plugin.Reset(_bms.Channel, null);
        }

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            var id = Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            Assert.Equal(new object[] { "Maker", "Pack", (ushort)1234, (ushort)42, new DateTime(2021, 3, 15), 12.6, 2.2 },
                new object[] { id.ManufacturerName, id.DeviceName, id.SerialNumber, id.CycleCount, id.ManufactureDate, id.DesignVoltage, id.DesignCapacity });

            // voltage, current, temperature, remaining capacity, state of charge
            var values = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => Math.Round(d.YValue, 2)).ToArray())));
            Assert.Equal(new[] { 12.0, 0.75, 25.05, 1.5, 80.0 }, values);
        }

        [Fact]
        public void FullReadOutGivesTheResultData()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "Maker", "12.00", "-0.750", "2.200", "2021-03-15", Resource.codeA5 },
                new[] { Resource.ManufacturerName, Resource.Voltage, Resource.Current, Resource.DesignedCapacityAh, Resource.ManufacturerDate, Resource.LastCutOffReason }.Select(key => all[key].Value));
            // the report's readout rows hold the printed registers only; no mode but the print settings
            Assert.DoesNotContain(Resource.ManufacturerName, _plugin.GetResultData(xml, ReadMode.Complete).Keys);
            Assert.Contains(Resource.DeviceName, _plugin.GetResultData(xml, ReadMode.Complete).Keys);
            Assert.Equal(new[] { Resource.Temperature, Resource.Voltage, Resource.Current, Resource.RemainingCapacityAh, Resource.CycleCount },
                _plugin.GetResultData(xml, ReadMode.None).Keys);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _bms.Silent = true;
            var response = Wait<IBMSResponse>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data == null ? resp : null)));
            Assert.Equal(FailureCode.Timeout, response.FailureCode);
        }
    }
}
