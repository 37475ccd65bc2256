namespace BelnoRo.Core.Devices.Channels.BMS
{
    public enum FailureCode
    {
        /// <summary>
        /// Zero means no failure; codes from 0xFD up are timeout and forced results.
        /// </summary>
        None = 0,

        /// <summary>
        /// Any kind of Failure.
        /// </summary>
        GeneralFailure = 1,

        /// <summary>
        /// Returned if an address is sent and no response is received.
        /// </summary>
        DeviceNak = 2,

        /// <summary>
        /// Returned if an address is sent and ack is received, but the following register data is not acknowledged.
        /// </summary>
        RegisterNak = 3,

        /// <summary>
        /// Returned if an address and a register was acknowledged but the data is not acknowledged.
        /// </summary>
        DataNak = 4,

        /// <summary>
        /// Returned from a loop back i2c test.
        /// </summary>
        LoopBackFailed = 5,

        /// <summary>
        /// Returned if the bus is busy.
        /// </summary>
        BusBusy = 6,

        /// <summary>
        /// Returned if the channel could not be claimed.
        /// </summary>
        ClaimFailed = 7,

        /// <summary>
        /// Returned if the mode has changed, but the expected mode is not returned.
        /// </summary>
        InvalidMode = 8,

        /// <summary>
        /// Returned if the write was not successfull.
        /// </summary>
        WriteFailed = 9,

        /// <summary>
        /// Returned if claiming the usart peripheral has failed.
        /// </summary>
        UsartClaimFailed = 10,

        /// <summary>
        /// Returned if the previously claimed BMS-Channel (int) is not within the allowed range.
        /// </summary>
        InvalidBatChannel = 11,

        /// <summary>
        /// Returned if the bms break signal was not successfull.
        /// </summary>
        UsartBreakFailed = 12,

        /// <summary>
        ///  Returned if the i2cconfiguration is not supported.
        /// </summary>
        InvalidArgument = 13,

        /// <summary>
        /// Returned if the peripheral is disabled.
        /// </summary>
        PeriphDisabled = 14,

        /// <summary>
        /// Returned if an CAN BusError occurred.
        /// </summary>
        BusError = 15,

        /// <summary>
        /// Returned if the module has lost the arbitrary, someone else has send the one ore more bits.
        /// </summary>
        ArbitraryLoss = 16,

        /// <summary>
        /// Returned if the CAN hardware module is unable to distinguish the received data. The CAN is Overrun!
        /// </summary>
        Overrun = 17,

        /// <summary>
        /// Returned if the packet error code (PEC) of a response does not match.
        /// </summary>
        PecError = 18,

        /// <summary>
        /// Returned if only some of several requested registers matched.
        /// </summary>
        MultipleRegisterPartiallyMatched = 19,

        /// <summary>
        /// Returned if the device rejected the command.
        /// </summary>
        Return_CommandRejected = 20,


        /// <summary>
        /// Returned if a communication timeout has occurred.
        /// </summary>
        Timeout = 0xFD,

        /// <summary>
        /// Error code for forced failures.
        /// </summary>
        ForcedFailure = 0xFE,

        /// <summary>
        /// Error code for force aborted transactions.
        /// </summary>
        ForceAbort = 0xFF

    }
}
