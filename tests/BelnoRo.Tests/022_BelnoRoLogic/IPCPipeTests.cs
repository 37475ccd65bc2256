using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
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
            var received = new BlockingCollection<string>();
            var server = new IPCPipeServer(name, 4096);
            server.MessageHandlers += message =>
            {
                if (message == "failing") throw new InvalidOperationException(message);
                if (message != "") received.Add(message);
            };

            Assert.Equal(true, Send(name, "C:\\results\\one.res\n"));
            Assert.Equal("C:\\results\\one.res\n", received.Take());

            // a handler that fails, then a client that leaves before its answer: the next start is still served
            Assert.Equal(false, Send(name, "failing"));
            using (var leaving = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                leaving.Connect(2000);
            Assert.Equal(true, Send(name, "C:\\results\\two.res\n"));
            Assert.Equal("C:\\results\\two.res\n", received.Take());

            Assert.True(Task.Run(() => server.Dispose()).Wait(TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// A second start's message: whether the server answered "OK", or null when no answer came within 10 s.
        /// </summary>
        private static bool? Send(string name, string message)
        {
            var sent = Task.Run(() => IPCPipeClient.SendMessage(name, 4096, message));
            return sent.Wait(TimeSpan.FromSeconds(10)) ? sent.Result : (bool?)null;
        }
    }
}
