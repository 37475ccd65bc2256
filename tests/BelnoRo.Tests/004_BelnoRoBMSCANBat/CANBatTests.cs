using System;
using System.Linq;
using System.Text;
using BelnoRo.BMS.CAN_Bat;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.CAN_Bat
{
    public class CANBatTests
    {
        private readonly PlayedCanBridge _bridge = new PlayedCanBridge();
        private readonly CAN_Battery _plugin = new CAN_Battery();

        public CANBatTests()
        {
            _bridge.Objects[(0x2000, 4)] = Encoding.ASCII.GetBytes("Northwind\0");
            _bridge.Objects[(0x2000, 11)] = Encoding.ASCII.GetBytes("4711");
            _bridge.Objects[(0x1008, 0)] = Encoding.ASCII.GetBytes("CB-1");
            _bridge.Word(0x2004, 9, 2982); // 25.05 °C
            _bridge.Word(0x2004, 10, 36500);
            _bridge.Word(0x2004, 11, -150);
            _bridge.Word(0x2004, 16, 2500);
            _bridge.Word(0x2004, 24, 42);
            _bridge.Word(0x2004, 25, 5000);
            _bridge.Word(0x2004, 26, 36000);
            for (int cell = 35; cell <= 44; cell++)
                _bridge.Word(0x2004, cell, 3600 + cell);
            _plugin.Reset(_bridge, null);
            _plugin.UsingChipMode("ElverelO1");
        }

        [Fact]
        public void ReadsIdentificationAndDynamicDataThroughTheBridge()
        {
            var id = Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            Assert.Equal(new object[] { "Northwind", "CB-1", (ushort)4711, 36.0, 50.0, (ushort)42 },
                new object[] { id.ManufacturerName, id.DeviceName, id.SerialNumber, id.DesignVoltage, id.DesignCapacity, id.CycleCount });

            var dynamic = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => Math.Round(d.YValue, 3)).ToArray())));
            Assert.Equal(new[] { 36.5, 1.5, 25.05, 25, 3.635, 3.644 }, dynamic);

            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));
            var all = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "Northwind", "36.500", "3.644" }, new[] { Resource.ManufacturerName, Resource.Voltage, Resource.Cell10Voltage }.Select(k => all[k].Value));
            Assert.False(_plugin.GetResultData(xml, ReadMode.BatteryIdentification).ContainsKey(Resource.Voltage));
        }

        [Fact]
        public void AFullReadRightAfterAnIdentificationReadCollectsEveryRegister()
        {
            Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));
            Assert.Equal("36.500", _plugin.GetResultData(xml, ReadMode.All)[Resource.Voltage].Value);
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _bridge.Silent = true;
            Assert.True(Wait<bool>(done => _plugin.ReadBMS((guid, resp, data) => done(resp.Success == false && data == null))));
            Assert.Empty(Wait<object[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data))));
        }

        [Fact]
        public void AReadGivesUpWhenTheIdBlockKeepsFailingItsChecksum()
        {
            _bridge.IdCrcWrong = true;
            Assert.Null(Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data))));
        }
    }
}
