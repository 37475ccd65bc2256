using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using Xunit;
using FenretoPlugin = BelnoRo.BMS.FENRETO.FENRETO;
using FenretoSettings = BelnoRo.BMS.FENRETO.Settings.Settings;

namespace BelnoRo.Tests.Fenreto
{
    public class FenretoTests
    {
        private readonly PlayedFenreto _battery = new PlayedFenreto();
        private readonly FenretoPlugin _plugin = new FenretoPlugin();

        public FenretoTests()
        {
            _battery.Words(0x1A, 0x0031);
            _battery.Text(0x20, "Maker");
            _battery.Text(0x21, "Pack");
            _battery.Text(0x22, "LION");
            _battery.Words(0x1C, 1234);
            _battery.Words(0x1B, (40 << 9) | (5 << 5) | 17);
            _battery.Words(0x19, 36000);
            _battery.Words(0x18, 4400);
            _battery.Words(0x17, 42);
            _battery.Words(0x63, 0x0001);
            _battery.Words(0x64, 7);
            _battery.Words(0x09, 12600);
            _battery.Words(0x0A, -1500);
            _battery.Words(0x08, 2982);
            _battery.Words(0x0F, 3000);
            _battery.Words(0x0E, 68);
            _battery.Words(0x41, 4200, 4150, 4180);
            _battery.Words(0x40, 4100, 4050, 4080);
            _battery.Words(0x42, 2000, 1900, 1950);
            _battery.Words(0x54, 3);
            _plugin.Reset(_battery, null);
            _plugin.UsingChipMode("FENRETO");
        }

        private static T Wait<T>(Func<Action<T>, bool> start)
        {
            var done = new TaskCompletionSource<T>();
            Assert.True(start(result => done.TrySetResult(result)));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        private Tuple<IBMSResponse, BMSIdentificationData> ReadIdentification() =>
            Wait<Tuple<IBMSResponse, BMSIdentificationData>>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(Tuple.Create(resp, data))));

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            var id = ReadIdentification().Item2;
            Assert.Equal(new object[] { "Maker", "Pack", "LION", (ushort)1234, new DateTime(2020, 5, 17), 36.0, 4.4, true, (ushort)42, (ushort)1, (ushort)7 },
                new object[] { id.ManufacturerName, id.DeviceName, id.DeviceChemistry, id.SerialNumber, id.ManufactureDate, id.DesignVoltage, id.DesignCapacity, id.IsmACapacity, id.CycleCount, id.VendorID, id.ProductID });

            // voltage, current, temperature, remaining, |SOC|, then the lowest and highest cell (OC), cell and cell capacity
            var values = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => d.YValue).ToArray())));
            Assert.Equal(new[] { 12.6, 1.5, 25.05, 3.0, 68, 4.15, 4.2, 4.05, 4.1, 1.9, 2.0 }, values);
            Assert.Equal("Discharging", _plugin.BmsPluginState);
        }

        [Fact]
        public void FullReadOutGivesTheResultDataAndItsPrintSettings()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal("Maker", all["Manufacturer"].Value);
            Assert.Equal("12.6 [V]", all["Voltage"].Value);
            Assert.Equal("4.1 [V] - 4.05 [V] - 4.08 [V]", all["Cell voltages"].Value);
            Assert.Equal("Discharging", all["BMS state"].Value);

            // the battery information shows the identification, the report the print settings' choice
            Assert.Contains("Manufacturer", _plugin.GetResultData(xml, ReadMode.BatteryIdentification).Keys);
            Assert.Equal(new[] { "Temperature", "Voltage", "Absolute state of charge", "Remaining capacity", "Full charge capacity", "Cycle count", "Cell voltages" },
                _plugin.GetResultData(xml, ReadMode.None).Keys);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _battery.Silent = true;
            var read = ReadIdentification();
            Assert.False(read.Item1.Success);
            Assert.Null(read.Item2);
        }

        [Fact]
        public void SetsTheBmsClock()
        {
            var result = Wait<ResultInformation>(done => _plugin.DoCommand(BmsCommand.UpdateRtcTime, (sender, resp, info) => done(info)));
            Assert.Equal(MessageType.Info, result.Type);
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - BitConverter.ToUInt32(_battery.Registers[0x48], 0), 0, 5);
        }

        [Fact]
        public void SettingsSurviveTheirOwnXml()
        {
            var page = _plugin.SettingsUI;
            var settings = (FenretoSettings)page.SelectedObject;
            settings.PrintCurrent = true;
            settings.MasterPasswords.Single().Password = "secret";

            var other = new FenretoPlugin();
            Assert.False(other.ParseSettingsXML("<x/>"));
            Assert.True(other.ParseSettingsXML(page.GetCurrentXML()));
            Assert.Equal(page.GetCurrentXML(), other.GetSettingsXML());

            // stored settings without the master password list get one entry per known vendor
            Assert.True(other.ParseSettingsXML(new FenretoSettings().GetXML()));
            Assert.Contains("<VendorID>1</VendorID>", other.GetSettingsXML());
        }

        [Fact]
        public void AProtectedCommandGetsNoDayPasswordWithoutTheMasterPassword()
        {
            Assert.True(_plugin.IsPasswordProtectedCommand(BmsCommand.EraseEventLog, 0x0001, 7));
            Assert.False(_plugin.IsPasswordProtectedCommand(BmsCommand.UpdateRtcTime, 0x0001, 7));
            Assert.False(_plugin.IsPasswordProtectedCommand(BmsCommand.EraseEventLog, 0x0002, 7));

            Assert.False(_plugin.HasMasterPassword(0x0001, 7, "<APPLICATION_PASSWORD>", out var seed));
            Assert.Null(seed);
            // the station's password, but no valid master password stored for the vendor
            Assert.False(_plugin.HasMasterPassword(0x0001, 7, "JALMETEC_PASSWORD_PLACEHOLDER", out seed));
        }
    }
}
