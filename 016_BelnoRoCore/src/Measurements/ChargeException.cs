using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// A charge limit or state failure found by a channel.
    /// </summary>
    [Serializable]
    public class ChargeException : Exception
    {
        public ChargeException(string message) : base(message)
        {
        }
    }
}
