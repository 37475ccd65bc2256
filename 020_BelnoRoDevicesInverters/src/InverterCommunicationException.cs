using System;

namespace BelnoRo.Devices.Inverters
{
    /// <summary>
    /// Thrown when an inverter reply does not fit the request it answers.
    /// </summary>
    public class InverterCommunicationException : Exception
    {
        public InverterCommunicationException(string message) : base(message)
        {
        }
    }
}
