using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.BatteryInterfaces.Bosch
{
    /// <summary>
    /// The battery interface behind a Bosch classic connector; it forwards the logic states as
    /// the generic battery does.
    /// </summary>
    internal class BoschClassic : GenericBattery
    {
        internal BoschClassic(DeviceUnlocker parent, IBMSChannel channel) : base(parent, channel)
        {
        }
    }
}
