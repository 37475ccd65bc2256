using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BelnoRo.BMS.TI_BQ2031H;
using BelnoRo.Core.Plugins;
using Xunit;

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
        {
            var done = new TaskCompletionSource<string>();
            Assert.True(_plugin.ReadBMS((guid, resp, data) => done.TrySetResult(check(resp, data) ? data : "unexpected")));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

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

        [Fact]
        public void SettingsSurviveTheirOwnXml()
        {
            var page = _plugin.SettingsUI;
            var settings = (BQ2031H_Settings)page.SelectedObject;
            settings.PrintNAC = false;
            Assert.Equal("if enabled NAC is printed", TypeDescriptor.GetProperties(settings)["PrintNAC"].Description);

            var other = new BQ2031H();
            Assert.False(other.ParseSettingsXML("<x/>"));
            Assert.True(other.ParseSettingsXML(page.GetCurrentXML()));
            Assert.Equal(page.GetCurrentXML(), other.GetSettingsXML());
            Assert.Contains("<PrintNAC>false</PrintNAC>", other.GetSettingsXML());
        }
    }
}
