using System;
using System.Linq;
using BelnoRo.BMS.Torlerio;
using BelnoRo.BMS.Torlerio.BmsRegisters;
using BelnoRo.BMS.Torlerio.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using Xunit;
using static BelnoRo.Tests.Callback;
using Plugin = BelnoRo.BMS.Torlerio.Torlerio;

namespace BelnoRo.Tests.Torlerio
{
    public class TorlerioTests
    {
        private readonly PlayedTorlerio _bms = new PlayedTorlerio();
        private readonly Plugin _plugin = new Plugin();

        public TorlerioTests()
        {
            _bms.Word(0x08, 2982);
            _bms.Word(0x09, 12600);
            _bms.Word(0x0A, -1500);
            _bms.Word(0x0E, 80);
            _bms.Word(0x0F, 3000);
            _bms.Word(0x10, 4400);
            _bms.Word(0x17, 42);
            _bms.Word(0x24, 4150);
            _bms.Word(0x47, 12);
            _plugin.Reset(_bms.Channel, null);
        }

        [Fact]
        public void ReadsIdentificationAndDynamicData()
        {
            var id = Wait<BMSIdentificationData>(done => _plugin.ReadBMS_BatIdRegs((guid, resp, data) => done(data)));
            Assert.Equal(42, id.CycleCount);

            // voltage, current (as its size), temperature and remaining capacity
            var values = Wait<double[]>(done => _plugin.GetDynamicData(this, (provider, resp, data) => done(data.Select(d => Math.Round(d.YValue, 2)).ToArray())));
            Assert.Equal(new[] { 12.6, 1.5, 25.05, 3.0 }, values);
        }

        [Fact]
        public void FullReadOutGivesTheResultData()
        {
            var xml = Wait<string>(done => _plugin.ReadBMS((guid, resp, data) => done(data)));

            var result = _plugin.GetResultData(xml, ReadMode.All);
            Assert.Equal(new[] { "12.600", "4.150", "12", "80 %" },
                new[] { Resource.Voltage, Resource.VoltageData1, Resource.LastChargeTime, Resource.AbsoluteStateOfCharge }.Select(key => result[key].Value));
            Assert.Equal(new[] { Resource.Voltage, Resource.Temperature, Resource.AbsoluteStateOfCharge, Resource.RemainingCapacityAh, Resource.FullChargedCapacityAh, Resource.CycleCount },
                _plugin.GetResultData(xml, ReadMode.None).Keys);
        }

        private class CustomSet : ICustomRegisterSet
        {
            public UInt16Register CycleCount = new UInt16Register(Registers.CycleCount, ReadMode.All, "Cycles");
        }

        private class DynamicSet : IDynamicRegisterSet
        {
            private ICustomRegisterSet[] _sets = { new CustomSet(), new CustomSet() };
            internal UInt16Register this[int i] => ((CustomSet)_sets[i]).CycleCount;
            public string DynamicTagFormat => "Set{0}";
        }

        [Fact]
        public void ADynamicSetIsLoadedBackFromItsSavedText()
        {
            var saved = new DynamicSet();
            saved[0].TryParse(new byte[] { 42, 0 });
            saved[1].TryParse(new byte[] { 7, 0 });
            var loaded = new DynamicSet();
            new Exporter(loaded).Deserialize(new Exporter(saved).Serialize());
            Assert.Equal(new ushort[] { 42, 7 }, new[] { loaded[0].Value, loaded[1].Value });
        }

        [Fact]
        public void AFailedReadIsReportedWhenTheChannelDoesNotAnswer()
        {
            _bms.Silent = true;
            var response = Wait<IBMSResponse>(done => _plugin.ReadBMS((guid, resp, data) => done(data == null ? resp : null)));
            Assert.False(response.Success);
        }
    }
}
