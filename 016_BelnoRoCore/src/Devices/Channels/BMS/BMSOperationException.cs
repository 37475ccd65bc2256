/*
 * Exception type that BMSTransaction rethrows from response callbacks; other callback exceptions
 * are only logged.
 */
using System;

namespace BelnoRo.Core.Devices.Channels.BMS
{
    [Serializable]
    public class BMSOperationException : Exception
    {
        public BMSOperationException()
        {
        }

        public BMSOperationException(string message) : base(message)
        {
        }
    }
}
