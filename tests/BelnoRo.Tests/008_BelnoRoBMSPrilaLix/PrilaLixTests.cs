using System.Linq;
using BelnoRo.BMS.PrilaLix;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.PrilaLixPlugin
{
    public class PrilaLixTests
    {
        private readonly PlayedPrilaLix _pack = new PlayedPrilaLix();
        private readonly PrilaLix _plugin = new PrilaLix();

        public PrilaLixTests()
        {
            _plugin.Reset(_pack, null);
            _plugin.UsingChipMode(_plugin.SupportedChips.Single());
        }

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            Assert.Equal("Protanium_PrilaLix", _plugin.SupportedChips.Single());
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));
            Assert.Equal(new byte[] { 0x55, 0xAA, 0x06, 0x0A, 0x00, 0x00, 0x00, 0x21, 0x31 }, _pack.Request);
            Assert.Equal(57600u, _pack.Config.Baudrate);

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "25.60", "12.50", "85.00", "1.50", "42", "25.00" },
                new[] { Resource.VOLT, Resource.NAC, Resource.RSOC, Resource.AI, Resource.CYCT, Resource.TEMP }.Select(k => all[k].Value));
            Assert.Empty(_plugin.GetResultData(xml, ReadMode.BatteryIdentification));
            ((PrilaLix_Settings)_plugin.SettingsUI.SelectedObject).PrintCYCT = false;
            Assert.Equal(5, _plugin.GetResultData(xml, ReadMode.Tracking).Count);

            var dynamic = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => d.YValue).ToArray())));
            Assert.Equal(new[] { 25.6, 1.5, 25, 12.5 }, dynamic);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _pack.Silent = true;
            Assert.True(Wait<bool>(done => _plugin.ReadBMS((guid, resp, data) => done(resp.Success == false && data == null))));
            Assert.Equal(6, _pack.Requests);
            Assert.Empty(Wait<object[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data))));

            // A frame whose voltage is above the pack's maximum is refused like a missing answer.
            _pack.Silent = false;
            _pack.Voltage = 48100;
            Assert.Null(Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data))));
        }
    }
}
