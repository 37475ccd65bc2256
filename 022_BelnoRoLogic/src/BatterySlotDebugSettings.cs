using BelnoRo.Core.Devices;

namespace BelnoRo.Logic
{
    /// <summary>
    /// A class that holds several debug settings for a battery slot
    /// </summary>
    public class BatterySlotDebugSettings
    {
        /// <summary>
        /// Disable the cable adapter poll for known adapters
        /// This was needed for testing discharge/charge with the Peaktech 8260 power supply which have DUT sense
        /// CableAdapters can detect the DUTSense and end the poll
        /// </summary>
        public bool DisableCableAdapterPoll { get; set; } = false;

        /// <summary>
        /// Enable a charger to the slot after detecting a busy battery
        /// </summary>
        public bool EnableCharger { get; set; } = false;

        /// <summary>
        /// DischargeOptions for the internal Discharger 
        /// </summary>
        public DischargeOptions DischargeOptions { get; } = new DischargeOptions();
    }
}
