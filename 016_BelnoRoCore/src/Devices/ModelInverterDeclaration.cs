/*
 * Inverter status bit flags, UART error statuses and an empty special-features flag set.
 */
#region + Imports +

using BelnoRo.Core.Data;
using BelnoRo.Core.Plugins;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    [Flags]
    public enum InverterStatus
    {
        None = 0x00000000,

        AcError = 0x00000001,
        DcError = 0x00000002,
        GeneralError = 0x00000004,
        DcCurrentError = 0x00000008,
        TemperatureError = 0x00000010,
        NtcError = 0x00000020,
        DcOffsetError = 0x00000040,
        NtcOffsetError = 0x00000080,
        LoadsMissingError = 0x00000100,
        NtcReadoutTimeout = 0x00000200,

        /// <summary>
        /// Error bits sit in the low 16 bits; clipping and fan bits start at bit 16, and the
        /// software NTC bits use bits 29 and 30.
        /// </summary>
        DcPowerClipping = 0x00010000,
        FanOn = 0x00020000,
        TemperatureClipping = 0x00040000,
        SwNtcError = 0x20000000,
        SwNtcOffsetError = 0x40000000,

        /// <summary>
        /// 0x80000000 exceeds int's range, so unchecked casts it to the sign bit and Offline is
        /// negative.
        /// </summary>
        Offline = unchecked((int)0x80000000)
    }

    public enum UartErrorStatus
    {
        None = 0x00,
        ParityError = 0x01,
        FrameError = 0x02,
        NoiseError = 0x04,
        OverrunError = 0x08
    }

    [Flags]
    public enum SpecialFeatures
    {
        None
    }
}
