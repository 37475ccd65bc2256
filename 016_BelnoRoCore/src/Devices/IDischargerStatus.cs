/*
 * Cloneable discharger status snapshot: error and clipping flags, AC and DC readings, a DC power
 * integrator, output current, temperature, DAC voltage, fan PWM values, per-load information, fan
 * state, validity, error code, last error status and reset cause. InverterResetCause is a bit set,
 * so several causes can be reported together, such as PinReset | IwdgReset = 0x12.
 */
#region + Imports +

using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Inverters;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    public interface IDischargerStatus : ICloneable<IDischargerStatus>, IDischargerResponse
    {
        bool DCErrorCode { get; }
        bool ACErrorCode { get; }
        bool GeneralErrorCode { get; }
        bool DCPowerClipping { get; }

        bool HasError { get; }

        double ACVoltage { get; }
        double ACFrequency { get; }
        double DCVoltage { get; }
        double DCCurrent { get; }
        double DCPower { get; }
        int DCPowerIntegrator { get; }
        double OutputCurrent { get; }
        double Temperature { get; }
        double DacVoltage { get; }

        ushort HouseFanPwmValue { get; }
        ushort LoadFanPwmValue { get; }

        LoadInformation[] LoadInformation { get; }

        int TemperaturePercentage { get; }

        bool FanOn { get; }

        bool Valid { get; }

        ErrorCode ErrorCode { get; }
        InverterStatus LastErrorStatus { get; }
        InverterResetCause ResetCause { get; }
    }

    [Flags]
    public enum InverterResetCause
    {
        None = 0x00,
        OptionByteReset = 0x01,
        PinReset = 0x02,
        PowerOnReset = 0x04,
        SoftwareReset = 0x08,
        IwdgReset = 0x10,
        WwdgReset = 0x20,
        LowPowerReset = 0x40,

        /// <summary>
        /// Offline uses bit 15, well above the reset-cause bits, so it can be tested apart from
        /// them.
        /// </summary>
        Offline = 0x8000
    }
}
