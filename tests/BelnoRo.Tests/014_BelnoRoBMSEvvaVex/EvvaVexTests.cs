using System;
using System.Linq;
using BelnoRo.BMS.EvvaVex;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;
using Plugin = BelnoRo.BMS.EvvaVex.EvvaVex;

namespace BelnoRo.Tests.EvvaVexPlugin
{
    public class EvvaVexTests
    {
        private readonly PlayedEvvaVex _bms = new PlayedEvvaVex();
        private readonly Plugin _plugin = new Plugin();

        public EvvaVexTests()
        {
            // a 7S pack with firmware 4.8, which reports a third of the pack voltage over four cells
            _bms.Word(0x1A, 0x0408);
            _bms.Word(0x17, 42);
            _bms.Word(0x18, 2200);
            _bms.Word(0x19, 16000);
            _bms.Word(0x1B, (41 << 9) | (3 << 5) | 15);
            _bms.Word(0x1C, 1234);
            _bms.Text(0x20, "Maker");
            _bms.Text(0x21, "Pack");
            _bms.Text(0x22, "LION");
            _bms.Word(0x08, 2982);
            _bms.Word(0x09, 12000);
            _bms.Word(0x0A, -750);
            _bms.Word(0x0D, 80);
            _bms.Word(0x0F, 1500);
            _plugin.Reset(_bms.Channel, PlayedEvvaVex.Play<IBatterySlotBase>((method, args) => null));
            _plugin.UsingChipMode("EvvaVex_7S");
        }

        [Fact]
        public void ReadsAndTranslatesItsEventLog()
        {
            var time = new DateTime(2021, 3, 15, 10, 20, 30);
            _bms.Log.Add((0x5A, time, 3700));
            _bms.Log.Add((0x5A, time.AddMinutes(1), 3700));
            _bms.Log.Add((0xA5, time.AddMinutes(2), 3600));
            _bms.Log.Add((0x3C, time.AddMinutes(3), 3600));

            var log = Wait<BMSEventLogData>(done => _plugin.ReadBMSEventLog((guid, resp, data, result) => done(data)));
            Assert.Equal(new[] { 1, 2, 3, 4 }, log.EventLog.Select(item => item.Index));

            Assert.True(_plugin.TranslateBMSEventLog(log));
            Assert.Equal(new[] { "1", "2021-03-15 10:20:30", Resource.code5A + " (" + Resource.Repeats + ")", "3.700", "-0.020", "1.000", "2.000", "25.1", "0040" },
                log.EventLog[0].ReportColumns);
            Assert.Equal(new[] { "3", "4" }, log.EventLog.Skip(1).Select(item => item.ReportColumns[0]));
            Assert.Equal(new[] { Resource.codeA5, "3C" }, log.EventLog.Skip(1).Select(item => item.ReportColumns[2]));
            Assert.Equal(_plugin.EventLogColumnHeaders.Length, log.EventLog[2].ReportColumns.Length);
        }

        [Fact]
        public void ReadsAnEventLogOfASingleRecord()
        {
            _bms.Log.Add((0x5A, new DateTime(2021, 3, 15, 10, 20, 30), 3700));

            var log = Wait<BMSEventLogData>(done => _plugin.ReadBMSEventLog((guid, resp, data, result) => done(data)));
            Assert.Equal(new[] { 1 }, log.EventLog.Select(item => item.Index));
        }

        [Fact]
        public void AnEventLogReadoutOfABatteryThatNoLongerAnswersEndsAsFailed()
        {
            Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            _bms.Silent = true;

            var result = Wait<ResultInformation>(done => _plugin.ReadBMSEventLog((guid, resp, data, info) => done(info)));
            Assert.Equal(MessageType.Error, result.Type);
        }

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            var id = Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            Assert.Equal(new object[] { "Maker", "Pack", "LION", (ushort)1234, (ushort)42, new DateTime(2021, 3, 15), 28.0, 4.4, true },
                new object[] { id.ManufacturerName, id.DeviceName, id.DeviceChemistry, id.SerialNumber, id.CycleCount, id.ManufactureDate, id.DesignVoltage, id.DesignCapacity, id.IsmACapacity });

            // voltage, current (twice the raw value), temperature, remaining capacity, state of charge
            var values = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => Math.Round(d.YValue, 2)).ToArray())));
            Assert.Equal(new[] { 21.0, 1.5, 25.05, 3.0, 80.0 }, values);
        }

        [Fact]
        public void TrackingOfAPackCountingInEnergyGivesItsRemainingAsEnergy()
        {
            _bms.Word(0x03, 0x8000);
            var data = Wait<BMSTrackingData>(done => _plugin.ReadBMS_TrackingRegs((guid, resp, tracking) => done(tracking)));
            Assert.False(data.Capacity);
        }

        [Fact]
        public void FullReadOutGivesTheResultData()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var result = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal("Maker", result[Resource.ManufacturerName].Value);
            Assert.Equal("4.8", result[Resource.BMSVersion].Value);
            Assert.Equal("21.000", result[Resource.Voltage].Value);
            Assert.Equal("4.400", result[Resource.DesignedCapacityAh].Value);
            Assert.Equal(new[] { Resource.Temperature, Resource.Voltage, Resource.AbsoluteStateOfCharge, Resource.RemainingCapacityAh, Resource.FullChargedCapacityAh, Resource.CycleCount },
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
