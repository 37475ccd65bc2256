namespace BelnoRo.Devices.Inverters.Versions.V1.Responses
{
    /// <summary>
    /// Byte codes the device reports for its model. V2 uses the same values, so changing a code
    /// here does not change V2.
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
