using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using LowLevelChannel = BelnoRo.Core.LowLevelInterface.Channel;

namespace BelnoRo.Tests.BriletecPlugin
{
    /// <summary>
    /// A test-played BMS channel with a Briletec BMS behind it. Each raw register read is answered
    /// from the table the test sets (a word low byte first, a block as its length byte and bytes),
    /// padded with zeros to the length asked; when Silent is set every read times out.
    /// </summary>
    internal class PlayedBriletec
    {
        internal readonly Dictionary<byte, byte[]> Registers = new Dictionary<byte, byte[]>();
        internal bool Silent;

        internal PlayedBriletec() => Channel = (IBMSChannel)new Player(Answer).GetTransparentProxy();

        internal IBMSChannel Channel { get; }

        internal void Word(byte register, int value) => Registers[register] = new[] { (byte)value, (byte)(value >> 8) };

        internal void Text(byte register, string text) => Registers[register] = new[] { (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();

        private object Answer(string method, object[] args)
        {
            if (method == "BMSRead")
            {
                var register = (byte)args[1];
                var data = Registers.TryGetValue(register, out var value) ? value : new byte[0];
                var reply = new Response { Register = register, Data = Silent ? new byte[0] : data.Concat(new byte[(byte)args[2]]).Take((byte)args[2]).ToArray() };
                reply.FailureCode = Silent ? FailureCode.Timeout : FailureCode.None;
                // answered on another thread, as the analyzer does
                Task.Run(() => ((Action<object, IBMSResponse>)args[3])(this, reply));
            }
            return method == "BMSRead" || method == "ClaimChannel" || method == "ReleaseChannel" ? (object)true : null;
        }

        /// <summary>
        /// An IBMSChannel whose every call goes to answer (method name and arguments).
        /// </summary>
        private class Player : RealProxy
        {
            private readonly Func<string, object[], object> _answer;

            internal Player(Func<string, object[], object> answer) : base(typeof(IBMSChannel)) => _answer = answer;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = _answer(call.MethodName, call.Args) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Response : IBMSResponse
        {
            public int Register { get; set; }
            public byte[] Data { get; set; }
            public byte[] BusData => Data;
            public FailureCode FailureCode { get; set; }
            public bool Success => FailureCode == FailureCode.None;
            public BMSAction Action => BMSAction.Read;
            public LowLevelChannel Channel => default;
            public BMSChannelConfiguration ChannelConfiguration => null;
        }
    }
}
