using System;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// Charge measurement data of a channel; pooled, so it is valid only during the event.
    /// </summary>
    public class ChargeDataEventArgs : EventArgs
    {
        public ChargeDataEventArgs(IChargerData data)
        {
            Data = data;
        }

        public IChargerData Data { get; }
    }
}
