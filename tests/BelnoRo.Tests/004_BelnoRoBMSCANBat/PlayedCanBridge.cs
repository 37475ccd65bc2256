using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.CAN_Bat
{
    /// <summary>
    /// A test-played BMS channel with the I2C-to-CAN bridge behind it: 0x50 answers the checksummed
    /// ID block, 0x53 holds the bridge registers (command 0, status 1, CAN address 2..7, data 12),
    /// each read or write framed with a CRC over register and bytes. Command 1 starts the slave,
    /// commands 2 and 3 fetch the object at (index, sub-index) from Objects (words high byte
    /// first, two zero bytes when unset). Silent answers every read with a timeout; IdCrcWrong spoils
    /// the ID block's checksum.
    /// </summary>
    internal class PlayedCanBridge : IBMSChannel
    {
        private static readonly ChecksumCRC16 Crc = new ChecksumCRC16(0xC86C);
        internal readonly Dictionary<(int, int), byte[]> Objects = new Dictionary<(int, int), byte[]>();
        private readonly byte[] _registers = new byte[300];
        internal bool Silent, IdCrcWrong;

        internal void Word(int index, int subIndex, int value) => Objects[(index, subIndex)] = new[] { (byte)(value >> 8), (byte)value };

        private static byte[] Framed(byte register, byte[] data) => data.Concat(BitConverter.GetBytes(Crc.CalculateStd(new[] { register }.Concat(data).ToArray()))).ToArray();

        public bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback)
        {
            var payload = data.Take(data.Length - 2).ToArray();
            if (config.Address != 0x53 || !Framed(regAddress, payload).SequenceEqual(data))
                _registers[1] = 4;
            else if (regAddress != 0)
                payload.CopyTo(_registers, regAddress);
            else if (payload[0] == 1)
                _registers[1] = 2;
            else if (_registers[1] == 2 && _registers[2] == 19)
            {
                var value = Objects.TryGetValue((_registers[4] | _registers[5] << 8, _registers[6]), out var bytes) ? bytes : new byte[2];
                _registers[7] = (byte)value.Length;
                value.CopyTo(_registers, 12);
            }
            Task.Run(() => callback(this, new Reply(regAddress, data)));
            return true;
        }

        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback)
        {
            var id = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            var data = Silent ? new byte[0]
                : config.Address == 0x50 ? id.Concat(BitConverter.GetBytes((ushort)(Crc.CalculateStd(id) ^ (IdCrcWrong ? 1 : 0)))).ToArray()
                : Framed(regAddress, _registers.Skip(regAddress).Take(length - 2).ToArray());
            Task.Run(() => callback(this, new Reply(regAddress, data)));
            return true;
        }

        public bool ClaimChannel(IBMSClient plugin) => true;
        public bool ReleaseChannel(IBMSClient plugin) => true;
        public bool BMSChannelReset(BMSChannelConfiguration config) => true;
        public IBMSChannel BaseChannel => this;
        public CommunicationProtocol Protocol => default;
        public string Name => "played CAN bridge";
        public string FullName => Name;
        public string ChannelString => Name;
        public LowLevelChannel ID => default;
        public IDevice Parent => null;
        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public LogFilter Filter { get; set; }
        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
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
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
