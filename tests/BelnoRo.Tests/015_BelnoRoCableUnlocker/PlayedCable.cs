using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BelnoRo.CableUnlocker;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Tests.CableUnlocker
{
    /// <summary>
    /// A test-played cable adapter behind an IBMSChannel: it answers the unlocker's register reads
    /// from its memory and takes the unlock data only when it decodes to its own device ID.
    /// </summary>
    internal class PlayedCable
    {
        internal static readonly byte[] Key = Enumerable.Range(0, 64).Select(i => (byte)(i * 37 + 11)).ToArray();
        internal static readonly byte[] DeviceId = Enumerable.Range(0, 12).Select(i => (byte)(0xA0 + i)).ToArray();
        internal readonly Dictionary<Registers, byte[]> Memory = new Dictionary<Registers, byte[]>();
        internal bool Unlocked;
        internal int UnlockWrites;

        /// <param name="idKey">the key the cable encoded its device ID with; a genuine cable uses its own key</param>
        internal PlayedCable(byte[] idKey)
        {
            Memory[Registers.VendorID] = BitConverter.GetBytes((ushort)0x088D);
            Memory[Registers.ProductID] = BitConverter.GetBytes((ushort)7);
            Memory[Registers.HardwareRevision] = BitConverter.GetBytes((ushort)'A');
            Memory[Registers.BmsVersion] = BitConverter.GetBytes((ushort)30);
            Memory[Registers.DeviceID] = DeviceId;
            Memory[Registers.DeviceIDEncoded] = Tea("Encode", DeviceId.Concat(new byte[] { 1, 2, 3, 4 }).ToArray(), idKey);
            Memory[Registers.AuthenticationData] = Key;
            Memory[Registers.HsiStatus] = new byte[] { 0x40, 0x1F, 10, 0, 0x41, 0x1F, 0x40, 1 };
            Memory[Registers.CanStatus] = new byte[7];
            Memory[Registers.AnalogData] = new byte[14];
            Channel = Play<IBMSChannel>(Answer);
        }

        internal IBMSChannel Channel { get; }

        internal static byte[] Tea(string method, byte[] data, byte[] key) => (byte[])typeof(DeviceUnlocker).Assembly
            .GetType("BelnoRo.CableUnlocker.Teab").GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { data, key });

        private object Answer(string method, object[] args)
        {
            if (method == "ClaimChannel" || method == "ReleaseChannel")
                return true;
            if ((method != "BMSRead" && method != "BMSWrite") || args.Length != 3)
                return null;
            var reg = (IBmsRegisterBase)args[1];
            var answer = method == "BMSRead" ? Read((Registers)reg.Register) : Write((Registers)reg.Register, reg.RawWriteValue);
            answer.Register = reg.Register;
            ((Action<object, IBMSResponse>)args[2])(this, answer);
            return true;
        }

        private Answer Read(Registers reg)
        {
            if (reg == Registers.State)
                return new Answer(BitConverter.GetBytes((ushort)(Unlocked ? 1 : 0)));
            return new Answer(Memory.TryGetValue(reg, out var data) ? data : new byte[2]);
        }

        /// <summary>
        /// The unlock data must decode with the cable's key to its device ID; any other value
        /// written to the state register locks the cable.
        /// </summary>
        private Answer Write(Registers reg, byte[] data)
        {
            if (reg == Registers.UnlockData)
            {
                UnlockWrites++;
                Unlocked = Tea("Decode", data, Key).Take(DeviceId.Length).SequenceEqual(DeviceId);
                return new Answer(Unlocked ? data : null);
            }
            if (reg == Registers.State)
                Unlocked = false;
            return new Answer(data);
        }

        /// <summary>
        /// An object of the interface T whose calls go to answer (method name, arguments); a null
        /// answer gives the return type's default.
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
                var result = _answer(call.MethodName, call.Args)
                             ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }

    internal class Answer : ISBSResponse
    {
        internal Answer(byte[] data)
        {
            Data = data ?? new byte[0];
            Success = data != null;
            FailureCode = Success ? FailureCode.None : FailureCode.DataNak;
        }

        public BMSAction Action => BMSAction.Read;
        public Channel Channel => Channel.A;
        public BMSChannelConfiguration ChannelConfiguration => null;
        public int Register { get; set; }
        public byte[] Data { get; }
        public bool Success { get; }
        public FailureCode FailureCode { get; set; }
        public byte[] BusData => Data;
        public bool DataComplete => Success;
        public byte ReceivedChecksum => 0;
        public byte CalculatedChecksum => 0;
        public bool ValidPEC => true;
    }
}
