using System;
using System.Linq;
using System.Runtime.InteropServices;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters.Versions.V4.Responses.Native;

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses
{
    /// <summary>
    /// Status reply of the V4 inverter, the packet bytes laid out as DischargerStatusNative. DC
    /// voltage, current and power are fixed point with 15 fractional bits, as the limits are sent;
    /// the frequency is in tenths of a hertz, the temperature in degrees of the hottest load. No AC
    /// voltage is reported.
    /// </summary>
    public class DischargeStatus : InverterResponse, IDischargerStatus
    {
        private DischargerStatusNative _native;

        private DischargeStatus()
        {
        }

        /// <summary>
        /// A reply shorter than the native status is invalid. The temperature percentage runs from
        /// 0 at the inverter's ambient to 100 at its critical temperature.
        /// </summary>
        public static DischargeStatus ParseInverterResponse(ILogger logger, IInverter inverter, Version inverterVersion, DischargerPacket packet)
        {
            var status = new DischargeStatus();
            if (packet.Data.Length < Marshal.SizeOf(typeof(DischargerStatusNative)))
            {
                logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0}", packet);
                return status;
            }

            Utils.ByteArrayToStructure(packet.Data, out status._native);
            status._valid = true;
            status.LoadInformation = status._native.LoadInfo.Select(load => new LoadInformation
            {
                Connected = load.Connected != 0,
                FanFrequency = load.FanFrequency / 100.0,
                NtcTemperature = load.Ntc.Select(ntc => ntc.Temperature / 10.0).ToArray(),
                NtcCounts = load.Ntc.Select(ntc => ntc.NtcValue).ToArray()
            }).ToArray();
            var margin = (status.Temperature - inverter.TemperatureAmbient) / (inverter.TemperatureCritical - inverter.TemperatureAmbient);
            status.TemperaturePercentage = Math.Max(0, (int)(Math.Round(margin, 3) * 100));
            return status;
        }

        private bool Flag(uint flag) => (_native.ErrorStatus & flag) != 0;

        public bool ACErrorCode => Flag(DischargerStatusNative.ERR_FLAG_AC_ERROR);
        public bool DCErrorCode => Flag(DischargerStatusNative.ERR_FLAG_DC_ERROR);
        public bool GeneralErrorCode => Flag(DischargerStatusNative.ERR_FLAG_GENERAL_ERROR);
        public bool DCPowerClipping => Flag(DischargerStatusNative.ERR_FLAG_DC_POWER_CLIPPING);
        public bool FanOn => Flag(DischargerStatusNative.ERR_FLAG_FAN_ON);
        public bool HasError => ACErrorCode || DCErrorCode || GeneralErrorCode;

        public double ACVoltage => 0;
        public double ACFrequency => _native.Frequency / 10.0;
        public double DCVoltage => _native.DcVoltage.FromFixedPoint();
        public double DCCurrent => _native.DcCurrent.FromFixedPoint();
        public double DCPower => _native.DcPower.FromFixedPoint();
        public int DCPowerIntegrator => _native.DcPowerIntegrator;
        public double OutputCurrent => _native.AppliedDcCurrent.FromFixedPoint();
        public double DacVoltage => _native.CurrentDacValue.FromFixedPoint();
        public double Temperature => _native.MaximumTemperature;
        public int TemperaturePercentage { get; private set; }
        public ushort HouseFanPwmValue => _native.HouseFanPwmValue;
        public ushort LoadFanPwmValue => _native.LoadFanPwmValue;
        public LoadInformation[] LoadInformation { get; private set; } = new LoadInformation[0];

        /// <summary>
        /// The error flags are the bits of InverterStatus; the reply has no error code or reset
        /// cause.
        /// </summary>
        public InverterStatus LastErrorStatus => (InverterStatus)_native.ErrorStatus;
        public ErrorCode ErrorCode => default(ErrorCode);
        public InverterResetCause ResetCause => default(InverterResetCause);

        public override bool Valid => _valid;
        private bool _valid;

        public override string ToString()
        {
            return Utils.Format("Fac: {0,4:0.0} | Vdc: {1,6:0.00} | Idc: {2,6:0.00} | Wdc: {3,5:0.00} | Temp: {4,3:0} | Loads: {5} | Errors: {6}",
                ACFrequency, DCVoltage, DCCurrent, DCPower, Temperature, string.Join(", ", LoadInformation.Select(l => l.ToString())), LastErrorStatus);
        }

        /// <summary>
        /// A shallow copy: the clone shares the load information.
        /// </summary>
        public IDischargerStatus Clone()
        {
            return (IDischargerStatus)MemberwiseClone();
        }
    }
}
