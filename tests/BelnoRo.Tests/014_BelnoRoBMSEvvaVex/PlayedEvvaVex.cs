using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.EvvaVexPlugin
{
    /// <summary>
    /// A test-played BMS channel with an EvvaVex BMS at 0x0B behind it. It answers each SBS register
    /// read from the table the test sets (a word low byte first, a block as its bytes, a register not
    /// set reads 0 or an empty block) and, when Silent is set, answers every request with a timeout.
    /// The event log: entering factory mode takes the key 0x2CB7; the pointer reset makes the next log
    /// read answer an empty block while the BMS prepares the log, and each later read answers the next
    /// record. Raw reads carry the SMBus packet error code as their last byte.
    /// </summary>
    internal class PlayedEvvaVex
    {
        internal readonly Dictionary<byte, byte[]> Registers = new Dictionary<byte, byte[]>();
        internal readonly List<(byte Code, DateTime Time, ushort Millivolts)> Log = new List<(byte, DateTime, ushort)>();
        internal bool Silent;
        private bool _factoryMode;
        private int _logPointer;

        internal PlayedEvvaVex() => Channel = Play<IBMSChannel>(Answer);

        internal IBMSChannel Channel { get; }

        internal void Word(byte register, int value) => Registers[register] = new[] { (byte)value, (byte)(value >> 8) };

        internal void Text(byte register, string text) => Registers[register] = Encoding.ASCII.GetBytes(text);

        private object Answer(string method, object[] args)
        {
            if (method == "ClaimChannel" || method == "ReleaseChannel")
                return true;
            if (method == "StartJalmetecTimer")
                Task.Run(() => ((TimerCallback)args[1])(null));
            else if (method == "BMSRead" && args[1] is IBmsRegisterBase reg)
                Reply(args[2], reg.Register, Registers.TryGetValue(reg.Register, out var value) ? value : new byte[reg.Length == 2 ? 2 : 0]);
            else if (method == "BMSRead")
                Reply(args[3], (byte)args[1], RawRead((byte)args[1], (byte)args[2]));
            else if (method == "BMSWrite")
                Reply(args[3], (byte)args[1], Write((byte)args[1], (byte[])args[2]) ? new byte[0] : null);
            return method.StartsWith("BMS") ? (object)true : null;
        }

        private bool Write(byte register, byte[] data)
        {
            if (register == 0x50)
                return _factoryMode = BitConverter.ToUInt16(data, 0) == 0x2CB7;
            if (register == 0x52)
                _factoryMode = false;
            else if (register == 0 && BitConverter.ToUInt16(data, 0) == 0x5A00)
                _logPointer = 0;
            return true;
        }

        private byte[] RawRead(byte register, byte length)
        {
            if (register == 0x55 && !_factoryMode)
                return null;
            var payload = register != 0x55 ? Registers[register] : _logPointer++ == 0 ? new byte[1] : Record(_logPointer - 1);
            var pec = new ChecksumCRC8().CalculateStd(new byte[] { 0x16, register, 0x17 }.Concat(payload).ToArray());
            return payload.Concat(new[] { pec }).Concat(new byte[length]).Take(length).ToArray();
        }

        /// <summary>
        /// Record number (from 1) as the BMS sends it: its length byte, the counts, the code, the date
        /// word byte-swapped, the time and six words.
        /// </summary>
        private byte[] Record(int number)
        {
            var (code, time, millivolts) = Log[number - 1];
            var date = (ushort)(((time.Year - 2000) << 9) | (time.Month << 5) | time.Day);
            var data = new MemoryStream();
            var writer = new BinaryWriter(data);
            writer.Write((byte)22);
            writer.Write((ushort)Log.Count);
            writer.Write((ushort)number);
            writer.Write(code);
            writer.Write((ushort)(date << 8 | date >> 8));
            writer.Write(new[] { (byte)time.Hour, (byte)time.Minute, (byte)time.Second });
            // -20 mA in 2 mA units, 1 of 2 Ah, status 0x0040, 25.05 °C
            foreach (var word in new ushort[] { millivolts, 0xFFF6, 500, 1000, 0x40, 2982 })
                writer.Write(word);
            return data.ToArray();
        }

        /// <summary>
        /// Answers on another thread, as the analyzer does; null data is a refused request.
        /// </summary>
        private void Reply(object callback, int register, byte[] data)
        {
            var reply = new Response { Register = register, Data = Silent || data == null ? new byte[0] : data };
            reply.FailureCode = Silent ? FailureCode.Timeout : data == null ? FailureCode.DataNak : FailureCode.None;
            reply.BusData = new byte[] { 0x16, (byte)register, 0x17 }.Concat(reply.Data).ToArray();
            Task.Run(() => ((Action<object, IBMSResponse>)callback)(this, reply));
        }

        /// <summary>
        /// An object of interface T whose every call goes to answer (method name and arguments);
        /// a null answer gives the default of the return type.
        /// </summary>
        internal static T Play<T>(Func<string, object[], object> answer) => (T)new Player(typeof(T), answer).GetTransparentProxy();

        private class Player : RealProxy
        {
            private readonly Func<string, object[], object> _answer;

            internal Player(Type type, Func<string, object[], object> answer) : base(type) => _answer = answer;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = _answer(call.MethodName, call.Args) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Response : ISBSResponse
        {
            public int Register { get; set; }
            public byte[] Data { get; set; }
            public byte[] BusData { get; set; }
            public FailureCode FailureCode { get; set; }
            public bool Success => FailureCode == FailureCode.None;
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
            public bool DataComplete => Success;
            public byte ReceivedChecksum => 0;
            public byte CalculatedChecksum => 0;
            public bool ValidPEC => true;
        }
    }
}
