using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// The failure that ended or prevented a discharge.
    /// </summary>
    public class DischargeExceptionEventArgs : EventArgs
    {
        public DischargeExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
