using System;
using System.Linq;
using BelnoRo.BMS.TI_BQ27000;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.TI_BQ27000
{
    public class BQ27000Tests
    {
        private readonly PlayedGauge _gauge = new PlayedGauge();
        private readonly BQ27000 _plugin = new BQ27000();

        public BQ27000Tests()
        {
            _gauge.Word(0x06, 1200); // 27 °C
            _gauge.Word(0x08, 1260); // 12.60 V
            _gauge.Registers[0x0A] = 0x80; // charging
            _gauge.Registers[0x0B] = 85;
            _gauge.Word(0x0C, 2000);
            _gauge.Word(0x14, 1000);
            _gauge.Word(0x2A, 42);
            _plugin.Reset(_gauge, null);
            _plugin.UsingChipMode("Protanium_KLCxxPS");
        }

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "Charging", "12.60", "85.00", "2.86", "1.43", "42", "27.00" },
                new[] { Resource.FLAGS, Resource.VOLT, Resource.RSOC, Resource.NAC, Resource.AI, Resource.CYCT, Resource.TEMP }.Select(k => all[k].Value));
            Assert.Empty(_plugin.GetResultData(xml, ReadMode.BatteryIdentification));
            ((BQ27000_Settings)_plugin.SettingsUI.SelectedObject).PrintCYCT = false;
            Assert.Equal(6, _plugin.GetResultData(xml, ReadMode.Tracking).Count);

            var dynamic = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => Math.Round(d.YValue, 3)).ToArray())));
            Assert.Equal(new[] { 12.6, 1.428, 27, 2.856 }, dynamic);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _gauge.Silent = true;
            var failed = Wait<bool>(done => _plugin.ReadBMS((guid, resp, data) => done(resp.Success == false && data == null)));
            Assert.True(failed);
            Assert.Empty(Wait<object[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data))));
        }
    }
}
