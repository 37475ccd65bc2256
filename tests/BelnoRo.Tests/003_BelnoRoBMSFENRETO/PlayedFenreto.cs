using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.Fenreto
{
    /// <summary>
    /// A test-played BMS channel with a FENRETO at 0x0B behind it: it answers each register read
    /// from the table the test sets (a word low byte first, any longer register as a block with its
    /// count byte first; a register not set reads 0 or an empty block), adds the SMBus packet error
    /// code when the configuration asks for it, and hands the bytes through the configuration's
    /// framer as a device would. A write stores its value. When Silent is set it answers with no
    /// data at all.
    /// </summary>
    internal class PlayedFenreto : IBMSChannel
    {
        internal readonly Dictionary<byte, byte[]> Registers = new Dictionary<byte, byte[]>();
        internal bool Silent;

        internal void Words(byte register, params int[] values) => Registers[register] = values.SelectMany(v => new[] { (byte)v, (byte)(v >> 8) }).ToArray();

        internal void Text(byte register, string text) => Registers[register] = text.Select(c => (byte)c).ToArray();

        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            var head = new[] { config.BusAddress, reg.Register, (byte)(config.BusAddress | 1) };
            var payload = Registers.TryGetValue(reg.Register, out var value) ? value : new byte[reg.Length == 2 ? 2 : 0];
            var data = reg.Length == 2 ? payload : new[] { (byte)payload.Length }.Concat(payload).ToArray();
            if (config.SoftwareExtension == BMSExtensionMode.SbsWithPec)
                data = data.Concat(new[] { Crc8(head.Concat(data)) }).ToArray();
            return Answer(config, BMSAction.Read, reg.Register, Silent ? new byte[0] : data, callback);
        }

        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            if (!Silent)
                Registers[reg.Register] = reg.RawWriteValue;
            return Answer(config, BMSAction.Write, reg.Register, Silent ? new byte[0] : new byte[] { 0 }, callback);
        }

        private bool Answer(BMSChannelConfiguration config, BMSAction action, byte register, byte[] data, Action<object, IBMSResponse> callback)
        {
            var response = config.Framer.FrameResponse(new Reply(config, action, register, data));
            Task.Run(() => callback(this, response));
            return true;
        }

        /// <summary>
        /// CRC-8 with the polynomial x^8 + x^2 + x + 1, as SMBus computes its packet error code.
        /// </summary>
        private static byte Crc8(IEnumerable<byte> bytes)
        {
            int crc = 0;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1;
            }
            return (byte)crc;
        }

        public bool ClaimChannel(IBMSClient plugin) => true;
        public bool ReleaseChannel(IBMSClient plugin) => true;
        public bool BMSChannelReset(BMSChannelConfiguration config) => true;
        public IBMSChannel BaseChannel => this;
        public CommunicationProtocol Protocol => CommunicationProtocol.I2C;
        public string Name => "played FENRETO";
        public string FullName => Name;
        public string ChannelString => Name;
        public LowLevelChannel ID => default;
        public IDevice Parent => null;
        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public LogFilter Filter { get; set; }
        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWriteRead(BMSChannelConfiguration config, byte regAddress, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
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

        /// <summary>
        /// The bytes the device received on the bus, before the framer reads them.
        /// </summary>
        private class Reply : IBMSResponse
        {
            internal Reply(BMSChannelConfiguration config, BMSAction action, int register, byte[] data)
            {
                ChannelConfiguration = config;
                Action = action;
                Register = register;
                Data = BusData = data;
                FailureCode = data.Length != 0 ? FailureCode.None : FailureCode.Timeout;
            }

            public BMSChannelConfiguration ChannelConfiguration { get; }
            public BMSAction Action { get; }
            public int Register { get; }
            public byte[] Data { get; }
            public byte[] BusData { get; }
            public FailureCode FailureCode { get; set; }
            public bool Success => Data.Length != 0;
            public LowLevelChannel Channel => default;
        }
    }
}
