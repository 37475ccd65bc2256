namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// Used to serialize the bms channel configuration.
    /// </summary>
    public partial class BMSChannelConfiguration
    {
        /// <summary>
        /// The bms device address
        /// </summary>
        public string BMSAddress { get; set; }

        /// <summary>
        /// The speed of the communication in kHz.
        /// </summary>
        public uint CommunicationSpeedIn100kHz { get; set; }

        /// <summary>
        /// The selected protocol
        /// </summary>
        public CommunicationProtocol Protocol { get; set; }

        /// <summary>
        /// Copies all three fields; other must not be null, or a NullReferenceException is thrown.
        /// </summary>
        public void CopyValuesFrom(BMSChannelConfiguration other)
        {
            BMSAddress = other.BMSAddress;
            CommunicationSpeedIn100kHz = other.CommunicationSpeedIn100kHz;
            Protocol = other.Protocol;
        }
    }
}
