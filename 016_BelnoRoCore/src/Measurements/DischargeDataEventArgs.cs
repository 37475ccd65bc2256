using System;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// Discharge measurement data of a channel; pooled, so it is valid only during the event.
    /// </summary>
    public class DischargeDataEventArgs : EventArgs
    {
        public DischargeDataEventArgs(IDischargerData data)
        {
            Data = data;
        }

        public IDischargerData Data { get; }
    }
}
