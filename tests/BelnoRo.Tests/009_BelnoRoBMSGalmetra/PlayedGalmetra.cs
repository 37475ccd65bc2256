using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.Logic;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.GalmetraPlugin
{
    /// <summary>
    /// A test-played analyzer slot with the cable's I2C-to-CAN converter at 0x50 and a Galmetra
    /// battery on its CAN bus. A CAN frame written to 0x20 (its length, the ID, the data length, the
    /// data, CRC-8 over the bus bytes) that asks for an object (02, object ID low byte first) puts the
    /// battery's ISO-TP answer into the receive buffer: a single frame for up to 5 bytes, else a first
    /// frame and consecutive frames; reading 0x10 takes the next frame (ID 0 and length 0 when there
    /// is none), CRC-8 after it. The cable's FIFO reset empties the buffer. An object not set is not
    /// answered; Silent makes every transfer of the converter time out.
    /// </summary>
    internal class PlayedGalmetra
    {
        internal readonly Dictionary<ushort, byte[]> Objects = new Dictionary<ushort, byte[]>();
        internal bool Silent;
        private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();

        internal PlayedGalmetra()
        {
            Channel = Play<IBMSChannel>(Answer);
            var cable = Play<ICableUnlocker>((method, args) => method == "ResetFifo" ? ResetFifo((EventHandler<CableAdapterEventArgs>)args[0]) : (object)null);
            Slot = Play<IBatterySlotBase>((method, args) => method == "get_CableUnlocker" ? cable : method == "get_BMSChannel" ? Channel : null);
        }

        internal IBMSChannel Channel { get; }

        internal IBatterySlotBase Slot { get; }

        private object ResetFifo(EventHandler<CableAdapterEventArgs> callback)
        {
            while (_received.TryDequeue(out _)) { }
            Task.Run(() => callback(this, CableAdapterEventArgs.Create(new Response { Data = new byte[0] })));
            return true;
        }

        private object Answer(string method, object[] args)
        {
            if (method == "BMSWrite")
                Reply(args[3], Write((byte)args[1], (byte[])args[2]) ? new byte[0] : null);
            else if (method == "BMSRead")
                Reply(args[3], Read((byte)args[1], (byte)args[2]));
            return method == "ClaimChannel" || method == "ReleaseChannel" || method.StartsWith("BMS") ? (object)true : null;
        }

        private static byte Crc(IEnumerable<byte> bytes) => new ChecksumCRC8().CalculateStd(bytes.ToArray());

        private bool Write(byte register, byte[] data)
        {
            if (register != 0x20 || data[0] != data.Length - 2 || Crc(new byte[] { 0xA0, register }.Concat(data.Take(data.Length - 1))) != data.Last())
                return false;
            var frame = data.Skip(6).Take(data[5]).ToArray();
            if (frame[0] == 2 && Objects.TryGetValue((ushort)(frame[1] | frame[2] << 8), out var payload))
            {
                var length = payload.Length + 2;
                if (payload.Length <= 5)
                    _received.Enqueue(new[] { (byte)length, frame[1], frame[2] }.Concat(payload).ToArray());
                else
                {
                    _received.Enqueue(new[] { (byte)(0x10 | length >> 8), (byte)length, frame[1], frame[2] }.Concat(payload.Take(4)).ToArray());
                    for (int i = 4, n = 1; i < payload.Length; i += 7, n++)
                        _received.Enqueue(new[] { (byte)(0x20 | n & 0xF) }.Concat(payload.Skip(i).Take(7)).ToArray());
                }
            }
            return true;
        }

        private byte[] Read(byte register, byte length)
        {
            var frame = _received.TryDequeue(out var next) ? next : new byte[0];
            var message = BitConverter.GetBytes(frame.Length == 0 ? 0u : 0x80400400u).Concat(new[] { (byte)frame.Length }).Concat(frame).ToArray();
            var data = new[] { (byte)message.Length }.Concat(message).ToArray();
            return data.Concat(new[] { Crc(new byte[] { 0xA0, register, 0xA1 }.Concat(data)) }).Concat(new byte[length]).Take(length).ToArray();
        }

        /// <summary>
        /// Answers on another thread, as the analyzer does; null data is a refused request.
        /// </summary>
        private void Reply(object callback, byte[] data)
        {
            var reply = new Response { Data = Silent || data == null ? new byte[0] : data };
            reply.FailureCode = Silent ? FailureCode.Timeout : data == null ? FailureCode.DataNak : FailureCode.None;
            Task.Run(() => ((Action<object, IBMSResponse>)callback)(this, reply));
        }

        /// <summary>
        /// An object of interface T whose every call goes to answer (method name and arguments);
        /// a null answer gives the default of the return type.
        /// </summary>
        private static T Play<T>(Func<string, object[], object> answer) => (T)new Player(typeof(T), answer).GetTransparentProxy();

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

        /// <summary>
        /// The converter's answer, with the bus bytes of an I2C read at 0x50.
        /// </summary>
        private class Response : IBMSResponse
        {
            public int Register => 0x10;
            public byte[] Data { get; set; }
            public byte[] BusData => new byte[] { 0xA0, 0x10, 0xA1 }.Concat(Data).ToArray();
            public FailureCode FailureCode { get; set; }
            public bool Success => FailureCode == FailureCode.None;
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
