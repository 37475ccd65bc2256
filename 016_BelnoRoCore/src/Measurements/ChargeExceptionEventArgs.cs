using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// The failure that ended or prevented a charge.
    /// </summary>
    public class ChargeExceptionEventArgs : EventArgs
    {
        public ChargeExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
