using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.Torlerio
{
    /// <summary>
    /// A test-played BMS channel with a Torlerio BMS behind it: it answers each word read from the
    /// table the test sets (low byte first; a register not set reads 0) on another thread, as the
    /// analyzer does, and answers every read with a timeout when Silent is set.
    /// </summary>
    internal class PlayedTorlerio : RealProxy
    {
        internal readonly Dictionary<byte, byte[]> Registers = new Dictionary<byte, byte[]>();
        internal bool Silent;

        internal PlayedTorlerio() : base(typeof(IBMSChannel))
        {
        }

        internal IBMSChannel Channel => (IBMSChannel)GetTransparentProxy();

        internal void Word(byte register, int value) => Registers[register] = new[] { (byte)value, (byte)(value >> 8) };

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            object result = null;
            if (call.MethodName == "BMSRead" && call.ArgCount == 4)
            {
                var register = (byte)call.Args[1];
                var reply = new Reply { Register = register, Data = Silent ? new byte[0] : Registers.TryGetValue(register, out var data) ? data : new byte[2] };
                Task.Run(() => ((Action<object, IBMSResponse>)call.Args[3])(this, reply));
                result = true;
            }
            else if (call.MethodName == "ClaimChannel" || call.MethodName == "ReleaseChannel")
                result = true;
            return new ReturnMessage(result ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null), null, 0, call.LogicalCallContext, call);
        }

        private class Reply : IBMSResponse
        {
            public int Register { get; set; }
            public byte[] Data { get; set; }
            public byte[] BusData => Data;
            public FailureCode FailureCode { get; set; }
            public bool Success => Data.Length != 0;
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
