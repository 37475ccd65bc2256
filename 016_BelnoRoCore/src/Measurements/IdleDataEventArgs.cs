using System;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// Idle measurement data of a channel; pooled, so it is valid only during the event.
    /// </summary>
    public class IdleDataEventArgs : EventArgs
    {
        public IdleDataEventArgs(IIdleData data)
        {
            Data = data;
        }

        public IIdleData Data { get; }
    }
}
