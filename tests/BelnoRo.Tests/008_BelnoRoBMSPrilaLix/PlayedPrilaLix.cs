using System;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.PrilaLixPlugin
{
    /// <summary>
    /// A test-played BMS channel with a PrilaLix pack behind it: each serial request is answered,
    /// on another thread, with the 29-byte frame built from the values the test sets, or with a
    /// timeout when Silent is set.
    /// </summary>
    internal class PlayedPrilaLix : IBMSChannel
    {
        internal short Temperature = 2980; // 0.1 K
        internal ushort Voltage = 25600;   // mV
        internal short Current = -1500;    // mA
        internal byte StateOfCharge = 85;
        internal ushort Remaining = 12500; // mAh
        internal ushort Cycles = 42;
        internal bool Silent;
        internal int Requests;
        internal byte[] Request;
        internal BMSChannelConfiguration Config;

        internal byte[] Frame()
        {
            var f = new byte[29];
            f[0] = 0xAA; f[1] = 0x55; f[2] = 0x27; f[3] = 0x0B;
            Put(f, 7, (ushort)Temperature);
            Put(f, 9, Voltage);
            Put(f, 11, (ushort)Current);
            f[13] = StateOfCharge;
            Put(f, 14, Remaining);
            Put(f, 16, Cycles);
            f[27] = f[9]; f[28] = f[10];
            return f;
        }

        private static void Put(byte[] f, int at, ushort value)
        {
            f[at] = (byte)(value >> 8);
            f[at + 1] = (byte)value;
        }

        public bool BMSWriteRead(BMSChannelConfiguration config, byte regAddress, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback)
        {
            Requests++;
            Request = writedata;
            Config = config;
            var data = Silent ? new byte[0] : Frame();
            Task.Run(() => callback(this, new Reply(regAddress, data)));
            return true;
        }

        public bool ClaimChannel(IBMSClient plugin) => true;
        public bool ReleaseChannel(IBMSClient plugin) => true;
        public bool BMSChannelReset(BMSChannelConfiguration config) => true;
        public IBMSChannel BaseChannel => this;
        public CommunicationProtocol Protocol => default;
        public string Name => "played PrilaLix";
        public string FullName => Name;
        public string ChannelString => Name;
        public LowLevelChannel ID => default;
        public IDevice Parent => null;
        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public LogFilter Filter { get; set; }
        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name) => throw new NotSupportedException();
        public JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name) => throw new NotSupportedException();
        public JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name) => throw new NotSupportedException();
        public void Debug(Source source, string format, params object[] args) { }
        public void Info(Source source, string format, params object[] args) { }
        public void Warning(Source source, string format, params object[] args) { }
        public void Error(Source source, string format, params object[] args) { }
        public void LogException(Source source, Exception exception) { }
        public void LogException(Source source, Exception exception, string message) { }
        public void LogException(Source source, Exception exception, string message, Level level) { }

        private class Reply : IBMSResponse
        {
            internal Reply(int register, byte[] data)
            {
                Register = register;
                Data = data;
                FailureCode = data.Length != 0 ? FailureCode.None : FailureCode.Timeout;
            }

            public int Register { get; }
            public byte[] Data { get; }
            public byte[] BusData => Data;
            public FailureCode FailureCode { get; set; }
            public bool Success => Data.Length != 0;
            public BMSAction Action => BMSAction.WriteRead;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
