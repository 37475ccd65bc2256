using System;

namespace BelnoRo.Core.Measurements
{
    /// <summary>
    /// Whether the charger or discharger of a channel can be used, sent with the idle availability events.
    /// </summary>
    public class IdleAvailabilityEventArgs : EventArgs
    {
        public IdleAvailabilityEventArgs(bool available)
        {
            Available = available;
        }

        public bool Available { get; }
    }
}
