/*
 * Device model enums: inverter response kinds, indices of the device registers, and bit-flag sets
 * for reset causes, watchdog sources, relays and LEDs.
 */
namespace BelnoRo.Core.Devices
{
    public enum InverterResponseType
    {
        StatusResponse,
        VersionResponse,
        HardwareResponse,
        BootloaderResponse,
        DebugLine
    }

    public enum RegisterIndex
    {
        Relays = 0,
        LEDs,
        BMSMode,
        BMSBatteryAddress,
        CoreConfiguration,
        BMSInternalNackRetries,
        /// <summary>
        /// UartBaudRate1 to UartBaudRate4 take consecutive indices 6 to 9.
        /// </summary>
        UartBaudRate1,
        UartBaudRate2,
        UartBaudRate3,
        UartBaudRate4,
        UartStopBits,
        UartTimeout,
        ResetCause,
        ResetCount,
        SendDischargeDataCount,
        RawChannelA,
        RawChannelB,

        /// <summary>
        /// Maximum follows RawChannelB (16), so its value 17 equals the number of register indices
        /// before it.
        /// </summary>
        Maximum
    }

    /// <summary>
    /// Unlike InverterResetCause, bits start with ResetPin at 0x01 and there is no None member, so
    /// a zero value has no name.
    /// </summary>
    [System.Flags]
    public enum ResetCause
    {
        ResetPin            = 0x01,
        PowerOnReset        = 0x02,
        SoftwareReset       = 0x04,
        IwdgReset           = 0x08,
        WwdgReset           = 0x10,
        LowPowerReset       = 0x20
    }

    [System.Flags]
    public enum WatchDogFlags
    {
        AdcIrq              = 0x01,
        AdcProcessing       = 0x02,
        MsIrq               = 0x04,
        UsbIrq              = 0x08,
        FanIrq              = 0x10,
        NtcIrq              = 0x20,
        LoadLoop            = 0x40,
        DacIrq              = 0x80
    }

    /// <summary>
    /// Relay bits combine, for example Charge | ChargerPower gives 0x09; None is zero.
    /// </summary>
    [System.Flags]
    public enum RelayRegister
    {
        None                = 0x00,
        Charge              = 0x01,
        Discharge           = 0x02,
        ChargerSignal       = 0x04,
        ChargerPower        = 0x08
    }

    /// <summary>
    /// Colour bits (0x01, 0x02) and blink bits (0x10, 0x20) are separate, so Red | BlinkSlow gives
    /// 0x11.
    /// </summary>
    [System.Flags]
    public enum LedRegister
    {
        Off                 = 0x00,
        Red                 = 0x01,
        Green               = 0x02,
        BlinkSlow           = 0x10,
        BlinkFast           = 0x20,
    }
}
