using System;
using System.Collections.Generic;
using System.Linq;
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

namespace BelnoRo.Tests.SmartBat
{
    /// <summary>
    /// A test-played BMS channel with a smart battery at 0x0B behind it: it answers each register
    /// read from the table the test sets (a word low byte first, a block with its count byte first;
    /// a register not set reads 0 or an empty block),
    /// adds the SMBus packet error code when Pec is set (else a 0xFF byte), and answers with no
    /// data at all when Silent is set.
    /// </summary>
    internal class PlayedSmartBattery : IBMSChannel
    {
        internal readonly Dictionary<byte, byte[]> Registers = new Dictionary<byte, byte[]>();
        internal bool Pec, Silent;
        internal int CorruptPecOf = -1;

        internal void Word(byte register, int value) => Registers[register] = new[] { (byte)value, (byte)(value >> 8) };

        internal void Block(byte register, string text) => Registers[register] = new[] { (byte)text.Length }.Concat(text.Select(c => (byte)c)).ToArray();

        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback)
        {
            var head = new byte[] { (byte)(config.Address << 1), regAddress, (byte)(config.Address << 1 | 1) };
            var data = new byte[Silent ? 0 : length];
            if (!Silent)
            {
                var payload = Registers.TryGetValue(regAddress, out var value) ? value : new byte[length > 3 ? 1 : 2];
                payload.CopyTo(data, 0);
                data[payload.Length] = Pec ? (byte)(Crc8(head.Concat(payload)) ^ (regAddress == CorruptPecOf ? 1 : 0)) : (byte)0xFF;
            }
            Task.Run(() => callback(this, new Reply(regAddress, data, head.Concat(data).ToArray())));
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
        public string Name => "played smart battery";
        public string FullName => Name;
        public string ChannelString => Name;
        public LowLevelChannel ID => default;
        public IDevice Parent => null;
        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public LogFilter Filter { get; set; }
        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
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
        /// The channel's answer to one register read, with the bus bytes of an I2C read.
        /// </summary>
        private class Reply : IBMSResponse
        {
            internal Reply(int register, byte[] data, byte[] busData)
            {
                Register = register;
                Data = data;
                BusData = busData;
                FailureCode = data.Length != 0 ? FailureCode.None : FailureCode.Timeout;
            }

            public int Register { get; }
            public byte[] Data { get; }
            public byte[] BusData { get; }
            public FailureCode FailureCode { get; set; }
            public bool Success => Data.Length != 0;
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
