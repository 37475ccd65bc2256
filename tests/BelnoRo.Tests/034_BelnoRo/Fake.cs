using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace BelnoRo.Tests
{
    /// <summary>
    /// Test double of an interface handed to an output plug-in by the program (034, 035, 036): a member
    /// answers the value given under its name (a Func is called with the arguments), any other member
    /// its default.
    /// </summary>
    public class Fake<T> : RealProxy
    {
        private readonly Dictionary<string, object> _values;

        private Fake(Dictionary<string, object> values) : base(typeof(T))
        {
            _values = values;
        }

        public static T With(Dictionary<string, object> values) => (T)new Fake<T>(values).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            if (!_values.TryGetValue(method.Name.Replace("get_", ""), out object value) && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                value = Activator.CreateInstance(method.ReturnType);
            if (value is Func<object[], object> func)
                value = func(call.Args);
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
