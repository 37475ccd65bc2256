using System.Collections.Generic;
using BelnoRo.CableUnlocker;
using BelnoRo.Core.Logic;
using BelnoRo.Devices.DemoBmsAnalyzer;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.CableUnlocker
{
    public class CableUnlockTests
    {
        [Fact]
        public void AnAdapterWhoseEncodedDeviceIdDoesNotMatchItsDeviceIdIsNotUnlocked()
        {
            // the stand-in's channel behind the cable adapter, with an adapter in its place whose
            // device ID was encoded with another key than the one it holds
            var channel = (DemoBmsChannel)new DemoBmsAnalyzerDeviceDriver().SupportedDevices[0].CreateDriverInstance(null).MeasurmentChannels[1];
            var adapter = new DemoCableAdapter(new byte[64]);
            channel.Bus.Attach(adapter);
            // the unlocker as BatterySlot creates it, for an idle slot on that channel
            var unlocker = new DeviceUnlocker(Fake<IBatterySlotBase>.With(new Dictionary<string, object> { ["DeviceChannel"] = channel }));

            var info = Wait<CableUnlockInformation>(done => unlocker.Unlock(channel, done));

            Assert.False(info.Success);
            Assert.False(unlocker.Unlocked);
            Assert.False(adapter.Unlocked);
            Assert.False(unlocker.PollState(channel, i => { }));
        }
    }
}
