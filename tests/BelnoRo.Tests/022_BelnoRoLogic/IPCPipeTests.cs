using System;
using System.Threading.Tasks;
using BelnoRo.Logic.Windows;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class IPCPipeTests
    {
        [Fact]
        public void TheRunningInstanceTakesTheFilesOfASecondStartAndItsPipeClosesWithNoClientWaiting()
        {
            var name = "BelnoRoTests-" + Guid.NewGuid().ToString("N");
            var received = new TaskCompletionSource<string>();
            var server = new IPCPipeServer(name, 4096);
            server.MessageHandlers += message => received.TrySetResult(message);

            Assert.True(IPCPipeClient.SendMessage(name, 4096, "C:\\results\\one.res\n"));
            Assert.Equal("C:\\results\\one.res\n", received.Task.Result);

            Assert.True(Task.Run(() => server.Dispose()).Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
