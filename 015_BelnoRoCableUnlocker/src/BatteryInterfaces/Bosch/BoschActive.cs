using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.BatteryInterfaces.Bosch
{
    /// <summary>
    /// The battery interface behind a Bosch active connector; it forwards the logic states as the
    /// generic battery does.
    /// </summary>
    internal class BoschActive : GenericBattery
    {
        internal BoschActive(DeviceUnlocker parent, IBMSChannel channel) : base(parent, channel)
        {
        }
    }
}
