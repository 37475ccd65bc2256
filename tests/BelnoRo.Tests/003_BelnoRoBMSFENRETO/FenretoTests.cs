using System;
using System.ComponentModel;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.DemoBmsAnalyzer;
using Xunit;
using static BelnoRo.Tests.Callback;
using FenretoPlugin = BelnoRo.BMS.FENRETO.FENRETO;
using FenretoSettings = BelnoRo.BMS.FENRETO.Settings.Settings;

namespace BelnoRo.Tests.Fenreto
{
    public class FenretoTests
    {
        private readonly FenretoPlugin _plugin = new FenretoPlugin();

        [Fact]
        public void FullReadOutOfTheStandInsChipGivesTheResultDataAndItsPrintSettings()
        {
            // the stand-in analyzer's channel with its battery's FENRETO chip on the BMS bus
            var device = new DemoBmsAnalyzerDeviceDriver().SupportedDevices[0].CreateDriverInstance(null);
            _plugin.Reset((IBMSChannel)device.MeasurmentChannels[0], null);
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal("Northwind Labs", all["Manufacturer"].Value);
            Assert.Equal("Discharging", all["BMS state"].Value);

            // the battery information shows the identification, the report the print settings' choice
            Assert.Contains("Manufacturer", _plugin.GetResultData(xml, ReadMode.BatteryIdentification).Keys);
            Assert.Equal(new[] { "Temperature", "Voltage", "Absolute state of charge", "Remaining capacity", "Full charge capacity", "Cycle count", "Cell voltages" },
                _plugin.GetResultData(xml, ReadMode.None).Keys);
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
