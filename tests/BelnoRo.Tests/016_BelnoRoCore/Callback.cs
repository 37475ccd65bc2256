using System;
using System.Threading.Tasks;
using Xunit;

namespace BelnoRo.Tests
{
    /// <summary>
    /// Waits for the answer of a call that reports through a callback, as the BMS plug-ins' reads and
    /// commands do: the call must be accepted and answer within 20 s.
    /// </summary>
    public static class Callback
    {
        public static T Wait<T>(Func<Action<T>, bool> start)
        {
            var done = new TaskCompletionSource<T>();
            Assert.True(start(result => done.TrySetResult(result)));
            Assert.True(done.Task.Wait(20000));
            return done.Task.Result;
        }
    }
}
