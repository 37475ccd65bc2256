using BelnoRo.CableUnlocker.ChannelWrappers.CAN;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.Interface
{
    /// <summary>
    /// The channel configurations of the devices behind the cable adapter, for the BMS plugins
    /// that talk to them.
    /// </summary>
    public static class ChannelConfigs
    {
        /// <summary>
        /// The battery behind the cable's CAN converter, as the CAN register reader channel
        /// reaches it.
        /// </summary>
        public static readonly BMSChannelConfiguration Battery = CanRegisterReaderChannel.CanBmsChannelConfiguration;
    }
}
