namespace BelnoRo.Core.Devices.Drivers
{
    /// <summary>
    /// Inverter Driver Connection Type
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// USB device
        /// </summary>
        USB,

        /// <summary>
        /// USB DemoDevice
        /// </summary>
        DemoDevice
    }
}
