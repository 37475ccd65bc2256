using System;
using System.Linq;
using BelnoRo.BMS.TI_BQ2031H;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.TI_BQ2031H
{
    public class BQ2031HTests
    {
        private readonly PlayedDqGauge _gauge = new PlayedDqGauge();
        private readonly BQ2031H _plugin = new BQ2031H();

        public BQ2031HTests()
        {
            _gauge.Registers[0x01] = 0x12; // FLGS1
            _gauge.Registers[0x03] = 0x1A; // NACH
            _gauge.Registers[0x04] = 42; // BATID
            _gauge.Registers[0x05] = 200; // LMD
            _gauge.Registers[0x06] = 0x34; // FLGS2
            _gauge.Registers[0x17] = 0x90; // NACL: NAC 6800
            _plugin.Reset(_gauge, null);
        }

        private string ReadBMS(Func<BelnoRo.Core.Devices.Channels.BMS.IBMSResponse, string, bool> check)
            => Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(check(resp, data) ? data : "unexpected")));

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            _gauge.Failures = 20; // the first register answers on its last retry
            var xml = ReadBMS((resp, data) => resp.Success);

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "42", "0x12", "0x34", "2.00", "200" },
                new[] { Resource.BatID, Resource.Flgs1, Resource.Flgs2, Resource.NAC, Resource.LMD }.Select(k => all[k].Value));
            Assert.Equal(new[] { Resource.BatID }, _plugin.GetResultData(xml, ReadMode.BatteryIdentification).Keys);
            ((BQ2031H_Settings)_plugin.SettingsUI.SelectedObject).PrintBatteryID = false;
            Assert.Equal(4, _plugin.GetResultData(xml, ReadMode.Tracking).Count);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _gauge.Silent = true;
            Assert.Null(ReadBMS((resp, data) => !resp.Success));
            Assert.Equal(21, _gauge.Reads);
        }
    }
}
