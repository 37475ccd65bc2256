using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.BatteryInterfaces.FENRETO
{
    /// <summary>
    /// The battery interface behind a FENRETO connector, reached through the CAN register reader
    /// channel; it forwards the logic states as the generic battery does.
    /// </summary>
    internal class FENRETO : GenericBattery
    {
        internal FENRETO(DeviceUnlocker parent, IBMSChannel channel) : base(parent, channel)
        {
        }
    }
}
