namespace BelnoRo.Devices.Inverters.Versions.V2.Responses
{
    /// <summary>
    /// Same codes as V1; each protocol version keeps its own enum.
    /// </summary>
    public enum DeviceTypes : byte
    {
        /// <summary>The BA controller is a 500VA Power Source</summary>
        BA500 = 0x01,

        /// <summary>The BA controller is a 750VA Power Source</summary>
        BA750 = 0x0B,

        /// <summary>The BA controller is a 1500VA Power Source</summary>
        BA1500 = 0x65
    }
}
