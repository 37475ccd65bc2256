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

namespace BelnoRo.Tests.CANBusBat
{
    /// <summary>
    /// A test-played analyzer slot with a TWS battery on the CAN bus behind the cable's converter
    /// at 0x50. The battery's bootloader answers the firmware information of vendor 0x088D,
    /// product 1. Reading 0x10 takes the converter's next frame (its length, the ID low byte first,
    /// the data length, the data, CRC-8 after it): the answer (0x425) to a parameter request (0x424,
    /// written to 0x20) first, else the next status broadcast in turn. The cable's FIFO reset drops
    /// a waiting answer. Silent makes every transfer time out; BusSilent leaves the bus quiet, so
    /// the converter answers frames of length 0. The cable's charge and discharge mode commands
    /// succeed and land in Modes once answered.
    /// </summary>
    internal class PlayedCanBusBattery
    {
        internal ushort[] BroadcastIds = { 0x404, 0x405, 0x406, 0x407, 0x408, 0x415, 0x419 };
        internal readonly Dictionary<ushort, byte[]> Broadcasts = new Dictionary<ushort, byte[]>();
        internal readonly Dictionary<ushort, uint> Parameters = new Dictionary<ushort, uint>();
        internal bool Silent, BusSilent;
        internal readonly BlockingCollection<string> Modes = new BlockingCollection<string>();
        private readonly ConcurrentQueue<byte[]> _answers = new ConcurrentQueue<byte[]>();
        private int _next;

        internal PlayedCanBusBattery()
        {
            Channel = Play<IBMSChannel>(Answer);
            var cable = Play<ICableUnlocker>((method, args) => method == "ResetFifo" ? ResetFifo((EventHandler<CableAdapterEventArgs>)args[0]) : method.EndsWith("Mode") ? SetMode(method, (EventHandler<CableAdapterEventArgs>)args[0]) : (object)null);
            Slot = Play<IBatterySlotBase>((method, args) => method == "get_CableUnlocker" ? cable : method == "get_BMSChannel" ? Channel : null);
        }

        internal IBMSChannel Channel { get; }

        internal IBatterySlotBase Slot { get; }

        private object ResetFifo(EventHandler<CableAdapterEventArgs> callback)
        {
            while (_answers.TryDequeue(out _)) { }
            Task.Run(() => callback(this, CableAdapterEventArgs.Create(new Response(0, new byte[0], FailureCode.None))));
            return true;
        }

        private object SetMode(string mode, EventHandler<CableAdapterEventArgs> callback)
        {
            Task.Run(() =>
            {
                callback(this, CableAdapterEventArgs.Create(new Response(0, new byte[0], FailureCode.None)));
                Modes.Add(mode);
            });
            return true;
        }

        private object Answer(string method, object[] args)
        {
            if (method == "BMSRead" && args[1] is IBmsRegisterBase register)
                Reply(args[2], register.Register, Bootloader(register));
            else if (method == "BMSRead")
                Reply(args[3], (byte)args[1], Frame((byte)args[2]));
            else if (method == "BMSWrite")
                Reply(args[3], (byte)args[1], Take((byte[])args[2]));
            return method == "ClaimChannel" || method == "ReleaseChannel" || method.StartsWith("BMS") ? (object)true : null;
        }

        private static byte[] Bootloader(IBmsRegisterBase register)
        {
            var data = new byte[register.Length];
            if (register.Register == 0x63)
                BitConverter.GetBytes((ushort)0x088D).CopyTo(data, 0);
            if (register.Register == 0x64)
                data[0] = 1;
            return data;
        }

        private byte[] Take(byte[] data)
        {
            var frame = data.Skip(1).Take(data[0]).ToArray();
            if (BitConverter.ToUInt32(frame, 0) == 0x424)
            {
                var parameter = (ushort)(frame[7] | frame[8] << 8);
                var value = Parameters.TryGetValue(parameter, out var set) ? set : 0;
                _answers.Enqueue(Message(0x425, new byte[] { 1, 0, frame[7], frame[8] }.Concat(BitConverter.GetBytes(value)).ToArray()));
            }
            return new byte[0];
        }

        private static byte[] Message(uint id, byte[] payload) => BitConverter.GetBytes(id).Concat(new[] { (byte)payload.Length }).Concat(payload).ToArray();

        private byte[] Frame(byte length)
        {
            var id = BroadcastIds[_next++ % BroadcastIds.Length];
            var message = BusSilent ? new byte[0] : _answers.TryDequeue(out var answer) ? answer : Message(id, Broadcasts.TryGetValue(id, out var payload) ? payload : new byte[8]);
            var data = new[] { (byte)message.Length }.Concat(message).ToArray();
            var crc = new ChecksumCRC8().Calculate(0, new byte[] { 0xA0, 0x10, 0xA1 }.Concat(data).ToArray());
            return data.Concat(new[] { crc }).Concat(new byte[length]).Take(length).ToArray();
        }

        /// <summary>
        /// Answers on another thread, as the analyzer does.
        /// </summary>
        private void Reply(object callback, int register, byte[] data)
        {
            var reply = Silent ? new Response(register, new byte[0], FailureCode.Timeout) : new Response(register, data, FailureCode.None);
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
        /// The channel's answer, with the bus bytes of an I2C read at 0x50.
        /// </summary>
        private class Response : ISBSResponse
        {
            internal Response(int register, byte[] data, FailureCode failure)
            {
                Register = register;
                Data = data;
                FailureCode = failure;
            }

            public int Register { get; }
            public byte[] Data { get; }
            public byte[] BusData => new byte[] { 0xA0, 0x10, 0xA1 }.Concat(Data).ToArray();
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
