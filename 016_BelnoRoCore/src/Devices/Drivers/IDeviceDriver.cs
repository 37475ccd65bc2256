#region + Imports +

using BelnoRo.Core.Plugins;

#endregion

namespace BelnoRo.Core.Devices.Drivers
{
    /// <summary>
    /// Interface to identify and describe a device driver.
    /// </summary>
    public interface IDeviceDriver : IPlugin
    {
        /// <summary>
        /// Gets the supported devices.
        /// </summary>
        /// <value>
        /// The supported devices.
        /// </value>
        DriverInfo[] SupportedDevices { get; } 
    }
}
