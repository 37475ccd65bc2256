using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.BmsFirmwareUpdate
{
    /// <summary>
    /// A test-played BMS channel with a BMS bootloader behind it: it answers the register reads and
    /// writes on its own thread, as the tester does, and keeps the application flash, the state
    /// (application or bootloader), the status of the last command and the TEA key the device
    /// decrypts the written blocks with. Timers under a second run on that thread; the longer
    /// phase timeouts never fire.
    /// </summary>
    internal class PlayedBms : IBMSChannel
    {
        internal const uint StartAddress = 0x1000, ApplicationSize = 256, PageSize = 128;
        internal readonly byte[] Application = new byte[ApplicationSize];
        internal readonly byte[] Key = new byte[64];
        /// <summary>
        /// A bootloader command the device refuses (NAK).
        /// </summary>
        internal byte RefusedCommand;
        internal ushort State = 1;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly byte[] _status = new byte[5];
        private uint _pointer;
        private static readonly MethodInfo Decode = typeof(Bootloader).Assembly
            .GetType("BelnoRo.BMS.FirmwareUpdateLibrary.TeabV2").GetMethod("Decode", BindingFlags.NonPublic | BindingFlags.Static);

        internal PlayedBms()
        {
            new Random(3).NextBytes(Key);
            new Thread(() => { foreach (var answer in _queue.GetConsumingEnumerable()) answer(); }) { IsBackground = true }.Start();
        }

        public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            _queue.Add(() => callback(this, new Reply(reg.Register, Answer(reg.Register, reg.Length), true)));
            return true;
        }

        public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
        {
            var value = reg.RawWriteValue;
            _queue.Add(() => callback(this, new Reply(reg.Register, new byte[0], Take(reg.Register, value))));
            return true;
        }

        private byte[] Answer(byte register, int length)
        {
            var data = new byte[length];
            switch (register)
            {
                case 84: // state: 0 is the bootloader
                    BitConverter.GetBytes(State).CopyTo(data, 0);
                    break;
                case 0x60: // version 14, revision A, the application on pages 32 and 33
                    data[0] = 14;
                    data[1] = (byte)'A';
                    Buffer.BlockCopy(new uint[] { StartAddress + ApplicationSize, ApplicationSize, 34, PageSize, StartAddress / PageSize, StartAddress }, 0, data, 2, 24);
                    break;
                case 0x61: // data
                    Array.Copy(Application, _pointer - StartAddress, data, 0, length);
                    _pointer += (uint)length;
                    break;
                case 0x62:
                    _status.CopyTo(data, 0);
                    break;
                case 0x63: // vendor and product ID
                case 0x64:
                    data[0] = 0x42;
                    break;
                case 0x81:
                    Key.CopyTo(data, 0);
                    break;
            }
            return data;
        }

        private bool Take(byte register, byte[] value)
        {
            if (register == 0x61)
            {
                ((byte[])Decode.Invoke(null, new object[] { value, Key })).CopyTo(Application, _pointer - StartAddress);
                BitConverter.GetBytes(_pointer).CopyTo(_status, 1);
                _pointer += (uint)value.Length;
                return true;
            }
            if (value[0] == RefusedCommand)
                return false;
            // the flash address of the status: 0 after an erase, the end of the application after the CRC check
            var address = value[0] == 1 ? 0 : _pointer;
            if (value[0] == 3 || value[0] == 4) // write or read data from an address
                _pointer = BitConverter.ToUInt32(value, 1);
            if (value[0] == 6 || value[0] == 7) // go to the bootloader or the application
                State = (ushort)(value[0] - 6);
            BitConverter.GetBytes(address).CopyTo(_status, 1);
            return true;
        }

        public JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name)
        {
            if (dueTime < 1000)
                _queue.Add(() => { Thread.Sleep(dueTime); callback(null); });
            return null;
        }

        public bool ClaimChannel(IBMSClient plugin) => true;
        public bool ReleaseChannel(IBMSClient plugin) => true;
        public bool BMSChannelReset(BMSChannelConfiguration config) => true;
        public IBMSChannel BaseChannel => this;
        public CommunicationProtocol Protocol => CommunicationProtocol.I2C;
        public string Name => "played BMS";
        public string FullName => Name;
        public string ChannelString => Name;
        public LowLevelChannel ID => default;
        public IDevice Parent => null;
        public TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => null;
        public LogFilter Filter { get; set; }
        public bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWriteRead(BMSChannelConfiguration config, byte regAddress, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
        public bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback) => throw new NotSupportedException();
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
        /// The channel's answer to one register read or write.
        /// </summary>
        private class Reply : ISBSResponse
        {
            internal Reply(int register, byte[] data, bool success)
            {
                Register = register;
                Data = BusData = data;
                FailureCode = success ? FailureCode.None : FailureCode.DeviceNak;
            }

            public int Register { get; }
            public byte[] Data { get; }
            public byte[] BusData { get; }
            public FailureCode FailureCode { get; set; }
            public bool Success => FailureCode == FailureCode.None;
            public BMSAction Action => default;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
            public bool DataComplete => Success;
            public byte ReceivedChecksum => 0;
            public byte CalculatedChecksum => 0;
            public bool ValidPEC => true;
        }
    }

    /// <summary>
    /// A progress monitor that shows nothing.
    /// </summary>
    internal class QuietMonitor : IProgressMonitor
    {
        public event Action<object, EventArgs> Closed { add { } remove { } }
        public string LastStepText => "";
        public bool UserCanceld => false;
        public void ShowMonitor() { }
        public void SetMarqueeStyle(bool enable) { }
        public void SetStepCount(int steps) { }
        public void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone) { }
        public void Step(string text, int offset = -1) { }
        public void StartStep(string text) { }
        public void FinishedStep() { }
        public void Done() { }
        public void Close() { }
    }
}
