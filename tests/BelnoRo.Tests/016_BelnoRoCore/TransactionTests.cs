using System;
using System.Threading;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;
using Xunit;

namespace BelnoRo.Tests.Core
{
    /// <summary>
    /// BMS reads through BMSCommunication, the program's TransactionManager for the BMS bus, with a
    /// test-played analyzer that accepts every request and answers only when the test does.
    /// </summary>
    public class TransactionTests
    {
        private const int Register = 0x0D;
        private readonly PlayedAnalyzer _analyzer = new PlayedAnalyzer();
        private readonly BMSChannelConfiguration _config = new BMSChannelConfiguration { Address = 0x0B };
        private IBMSResponse _response;

        private BMSCommunication StartRead(int timeoutMs, ManualResetEventSlim answered)
        {
            var communication = new BMSCommunication(1, timeoutMs, _analyzer);
            Assert.True(communication.ClaimChannel(Channel.A, new Client()));
            Assert.True(communication.Read(Channel.A, _config, Register, 2, (sender, response) => { _response = response; answered.Set(); }));
            return communication;
        }

        [Fact]
        public void AnsweredReadCompletesWithTheBytesRead()
        {
            var answered = new ManualResetEventSlim();
            var communication = StartRead(10000, answered);

            communication.Response(new DataPacket { nDevice = (byte)Channel.A, nReadWrite = (byte)BMSAction.Read, nStartAddress = Register, nCount = 2, Data = new byte[] { 0x34, 0x12 } });

            Assert.True(answered.IsSet);
            Assert.True(_response.Success);
            Assert.Equal(new byte[] { 0x34, 0x12 }, _response.Data);
            Assert.False(communication.WaitingResponse);
        }

        [Fact]
        public void UnansweredReadIsRetriedOnceThenReportedAsTimedOut()
        {
            var answered = new ManualResetEventSlim();
            var communication = StartRead(50, answered);

            Assert.True(answered.Wait(5000));
            Assert.False(_response.Success);
            Assert.Equal(FailureCode.Timeout, _response.FailureCode);
            Assert.Equal(2, _analyzer.Reads);
            Assert.Equal(1L, (long)communication.Statistics.DroppedItems);
        }

        private sealed class Client : IBMSClient
        {
            public bool ResetState() => true;
            public BMSChannelConfiguration ChannelConfiguration => null;
            public string BmsPluginState => "";
        }

        private sealed class PlayedAnalyzer : IBmsCommunication
        {
            public int Reads;

            public bool BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length) => Interlocked.Increment(ref Reads) > 0;
            public bool BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data) => true;
            public bool BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte[] data, int readLength) => true;

            public string Name => "played";
            public string ScannedSerial => "played";
            public string LicenseSerial => "played";
            public string DeviceTypeString => "played";
            public IMeasurementChannel[] MeasurmentChannels => new IMeasurementChannel[0];

            public void Debug(Source source, string format, params object[] args) { }
            public void Info(Source source, string format, params object[] args) { }
            public void Warning(Source source, string format, params object[] args) { }
            public void Error(Source source, string format, params object[] args) { }
            public void LogException(Source source, Exception exception) { }
            public void LogException(Source source, Exception exception, string message) { }
            public void LogException(Source source, Exception exception, string message, Level level) { }
            public LogFilter Filter { get; set; }
        }
    }
}
