using System;

namespace BelnoRo.Core.Data.Dynamics
{
    /// <summary>
    /// Explicit numbering; these values may be stored with dynamic descriptions, so keep them
    /// fixed.
    /// </summary>
    public enum DynamicDataTypes: int
    {
        /// <summary>
        /// No unit; never stored.
        /// </summary>
        None = -1,

        /// <summary>
        /// Elapsed time, kept apart from TimeStamp, an absolute point in time.
        /// </summary>
        Time = 0,
        TimeStamp = 1,
        Voltage = 2,
        Current = 3,
        Resistance = 4,
        Temperature = 5,
        Capacity = 6,
        Energy = 7,

        /// <summary>
        /// The dynamic data is to be treated as digital IO.
        /// </summary>
        DigitalIO = 8,

        /// <summary>
        /// The Y value will represent the action to be taken.
        /// </summary>
        Action = 9,

        /// <summary>
        /// The Y value will represent the (pulsating) frequency in hertz.
        /// </summary>
        Frequency = 10,

        /// <summary>
        /// In the sample database, this value will allow only for DynamicStrings.
        /// </summary>
        String = 11,

        /// <summary>
        /// The value should be treated as a TimeSpan (difference in time) value.
        /// </summary>
        TimeSpan = 12,

        /// <summary>
        /// The dynamic data should be displayed as %.
        /// </summary>
        Percentage = 13,

        /// <summary>
        /// Power in watts, the unit of a profile configured by motor power.
        /// </summary>
        Power = 14,

        /// <summary>
        /// The highest temperature a BMS allows while charging.
        /// </summary>
        ChargeModeTempLimit = 15
    }
}
