using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// A value read from a BMS is missing or out of its valid range.
    /// </summary>
    public class BMSValueException : Exception
    {
        public BMSValueException(string message) : base(message)
        {
        }
    }
}
