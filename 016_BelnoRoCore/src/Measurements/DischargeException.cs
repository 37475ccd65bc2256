using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// A discharge limit or state failure found by a channel.
    /// </summary>
    [Serializable]
    public class DischargeException : Exception
    {
        public DischargeException(string message) : base(message)
        {
        }
    }
}
