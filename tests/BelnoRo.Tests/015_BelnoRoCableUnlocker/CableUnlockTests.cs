using System;
using System.Threading.Tasks;
using BelnoRo.CableUnlocker;
using BelnoRo.Core.Logic;
using Xunit;

namespace BelnoRo.Tests.CableUnlocker
{
    public class CableUnlockTests
    {
        /// <summary>
        /// The unlocker as BatterySlot creates it, for an idle slot with the cable on its channel.
        /// </summary>
        private static DeviceUnlocker UnlockerFor(PlayedCable cable)
            => new DeviceUnlocker(PlayedCable.Play<IBatterySlotBase>((method, args) => method == "get_DeviceChannel" ? cable.Channel : null));

        private static T Run<T>(Func<Action<T>, bool> start)
        {
            var done = new TaskCompletionSource<T>();
            Assert.True(start(done.SetResult));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        [Fact]
        public void UnlockAuthenticatesThePlayedCableWhichThenPollsUnlockedUntilLocked()
        {
            var cable = new PlayedCable(PlayedCable.Key);
            var unlocker = UnlockerFor(cable);

            var info = Run<CableUnlockInformation>(done => unlocker.Unlock(cable.Channel, done));

            Assert.True(info.Success);
            Assert.True(unlocker.Unlocked);
            Assert.True(cable.Unlocked);
            Assert.Equal((ushort)0x088D, info.FirmwareInformation.VendorID);
            Assert.True(info.HsiStatus.Stable);
            Assert.True(Run<CableUnlockInformation>(done => unlocker.PollState(cable.Channel, done)).Success);

            Run<object>(done => unlocker.Lock(args => done(args)));
            Assert.False(cable.Unlocked);
            Assert.False(unlocker.Unlocked);
        }

        [Fact]
        public void AWrongAuthenticationAnswerLeavesTheCableLocked()
        {
            // the cable's encoded device ID was made with another key than the one it holds
            var cable = new PlayedCable(new byte[64]);
            var unlocker = UnlockerFor(cable);

            var info = Run<CableUnlockInformation>(done => unlocker.Unlock(cable.Channel, done));

            Assert.False(info.Success);
            Assert.False(unlocker.Unlocked);
            Assert.Equal(0, cable.UnlockWrites);
            Assert.False(unlocker.PollState(cable.Channel, i => { }));
        }
    }
}
