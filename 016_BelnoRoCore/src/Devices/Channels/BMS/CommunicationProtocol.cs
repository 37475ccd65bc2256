namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// Enumeration of available communication protocols.
    /// </summary>
    public enum CommunicationProtocol
    {
        /// <summary>
        /// Values are stored in BMSChannelConfiguration.Protocol, so reordering would change what
        /// they mean.
        /// </summary>
        I2C,
        CAN
    }
}
