/*
 * Exception whose message is the given name and which carries a numeric status; the protected
 * constructor lets it be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace BelnoRo.Core.WebServices
{
    [Serializable]
    public class WebServiceInternalException : Exception
    {
        public WebServiceInternalException(string name, long status) : base(name)
        {
            Status = status;
        }

        protected WebServiceInternalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public long Status { get; private set; }
    }
}
