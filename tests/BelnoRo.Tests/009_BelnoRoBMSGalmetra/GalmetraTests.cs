using System;
using System.Text;
using System.Windows.Forms;
using BelnoRo.BMS.Galmetra;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;
using Plugin = BelnoRo.BMS.Galmetra.Galmetra;

namespace BelnoRo.Tests.GalmetraPlugin
{
    public class GalmetraTests
    {
        private readonly PlayedGalmetra _battery = new PlayedGalmetra();
        private readonly Plugin _plugin = new Plugin();

        public GalmetraTests()
        {
            // an A1C 906 006 with serial "00012345", 30000 full charge capacity, firmware 1.2.3,
            // 95 % state of health (bits 6-7 of byte 1, bits 0-4 of byte 2) and 42 cycles (from bit 5 of byte 2)
            _battery.Objects[0x0101] = Encoding.ASCII.GetBytes("00012345");
            _battery.Objects[0x0B] = new byte[] { 0, 0, (30000 & 7) << 5, (30000 >> 3) & 0xFF, 30000 >> 11, 0 };
            _battery.Objects[0x11] = new byte[] { 1, 2, 3 };
            _battery.Objects[0x0C] = new byte[] { 0, 0xC0, (95 >> 2) | (42 & 7) << 5, 42 >> 3, 0 };
            _plugin.Reset(_battery.Channel, _battery.Slot);
            _plugin.UsingChipMode("Galmetra_A1C_906_006");
        }

        private BMSIdentificationData ReadIdentification() => Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));

        [Fact]
        public void ReadsTheIdentificationThroughTheConverter()
        {
            var id = ReadIdentification();
            Assert.Equal(new object[] { "Galmetra", (ushort)12345, (ushort)42 }, new object[] { id.ManufacturerName, id.SerialNumber, id.CycleCount });
        }

        [Fact]
        public void FullReadOutGivesTheResultDataThatThePrintSettingsSelect()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "00012345", 30000.ToString("0.00"), "1.2.3", "95", "42" },
                new[] { all[Resource.SNR].Value, all[Resource.FCC].Value, all[Resource.FW_Version].Value, all[Resource.SOH].Value, all[Resource.CYCT].Value });

            ((Galmetra_Settings)_plugin.SettingsUI.SelectedObject).PrintSOH = false;
            var printed = _plugin.GetResultData(xml, ReadMode.None);
            Assert.Equal(4, printed.Count);
            Assert.False(printed.ContainsKey(Resource.SOH));
        }

        [Theory, InlineData(true), InlineData(false)]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer(bool converterSilent)
        {
            // a silent converter times out; behind an answering converter a silent battery leaves
            // its receive buffer empty until the converter gives up polling
            _battery.Silent = converterSilent;
            _battery.Objects.Remove(0x0101);
            Assert.Null(ReadIdentification());
        }

        [Fact]
        public void FirmwareUpdateIsOfferedForTheBatteryAlone()
        {
            using (var form = _plugin.GetUpdateForm(BootloadDevice.BMS))
                Assert.IsAssignableFrom<Form>(form);
            Assert.Throws<ArgumentException>(() => _plugin.GetUpdateForm(BootloadDevice.Cable));
        }
    }
}
