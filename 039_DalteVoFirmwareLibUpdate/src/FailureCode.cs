namespace DalteVo.Firmware.LibUpdate {
    /// <summary>
    /// Numeric codes of failures in device communication.
    /// </summary>
    public enum FailureCode {
        None = 0x00,
        GeneralFailure = 0x01,
        DeviceNak = 0x02,
        RegisterNak = 0x03,
        DataNak = 0x04,
        /// <summary>
        /// Values from 0xfa up are outcomes raised on the host side rather than device NAK codes.
        /// </summary>
        CommunicationError = 0xfa,
        DeviceConnectionLost = 0xfb,
        UnknownError = 0xfc,
        Timeout = 0xfd,
        ForcedFailure = 0xfe,
        ForceAbort = 0xff
    }
}
