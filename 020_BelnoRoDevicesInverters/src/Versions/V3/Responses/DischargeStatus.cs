/*
 * Turns one status reply from the discharger into a snapshot of error flags, scaled electrical
 * readings, temperatures, fan, reset, watchdog and UART state. ParseInverterResponse splits the
 * message into fields and reads them by the fixed index constants. When a required field is
 * missing or unparsable, it marks the result invalid and logs the failure instead of throwing.
 * Only a valid result gets a temperature percentage, derived from the raw Temperature reading
 * against the critical and ambient constants. The constructor and setters are private, so
 * instances come only from the parser.
 */
using System;
using System.Text;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;

namespace BelnoRo.Devices.Inverters.Versions.V3.Responses
{
    /// <summary>
    /// Contains the inverter information
    /// </summary>
    public class DischargeStatus : InverterResponse, IDischargerStatus
    {
        #region Constants

        public const int TemperatureAdcBits = 12; // resolution
        public const double TemperatureAdcCounts = 4096.0; // adc count
        public const double TemperatureAmbient = 2048.0;
        /// <summary>
        /// 4096 × 0.156 = 638.976 counts; the temperature percentage reaches 100 when the raw
        /// reading falls to this value.
        /// </summary>
        public const double TemperatureCritical = TemperatureAdcCounts * 0.156;
        public const double TemperatureFanOn = 331.0;
        public const double TemperatureFanOff = 371.0;
        #endregion

        #region Constructor

        /// <summary>
        /// Starts valid; the parser clears the flag if reading any required field throws.
        /// </summary>
        DischargeStatus()
        {
            _valid = true;
        }

        /// <summary>
        /// Fields 0 to 15 are required. Fields 16 to 18 are read only when the reply is long
        /// enough, so shorter replies stay valid and leave those properties at their defaults.
        /// inverterVersion is not consulted.
        /// </summary>
        public static DischargeStatus ParseInverterResponse(ILogger logger, Version inverterVersion, string message)
        {
            var device = new DischargeStatus();
            var s = GetValues(message);
            try
            {
                // 0:ACErrorCode, 1:DCErrorCode, 2:GeneralErrorCode, 3:DCPowerClipping, 
                // 4:ACVoltage, 5:ACFrequency, 6:DCVoltage, 7:DCCurrent, 8:DCPower, 9:NTC_IDX, 
                // 10:Temperature, 11:FanON, 12:ERROR_CODE, 13:LAST_ERROR, 14:ResetCause, 
                // 15:ResetCount, 16:LAST_MISSING_WATCHDOG_FLAGS

                device.ACErrorCode = IsTrue(s[AC_ERROR_CODE]);
                device.DCErrorCode = IsTrue(s[DC_ERROR_CODE]);
                device.GeneralErrorCode = IsTrue(s[GENERAL_ERROR_CODE]);
                device.DCPowerClipping = IsTrue(s[DC_POWER_CLIPPING]);
                // Raw counts are scaled per field. For example, an AC voltage of 0x5A3C = 23100
                // gives 231.00, and a frequency of 50000 gives 50.000. Power is in tenths and
                // current in thousandths.
                device.ACVoltage = HexToInt(s[AC_VOLTAGE]) / 100.0;
                device.DCVoltage = HexToInt(s[DC_VOLTAGE]) / 100.0;
                device.ACFrequency = HexToInt(s[AC_FREQUENCY]) / 1000.0;
                device.DCPower = HexToInt(s[DC_POWER]) / 10.0;
                // OutputCurrent always holds the same value as DCCurrent.
                device.OutputCurrent = device.DCCurrent = HexToInt(s[DC_CURRENT]) / 1000.0;
                // The value at index 10 goes to McuTemperature and the one at index 9 (NTC_IDX) to
                // Temperature; both are kept unscaled.
                device.McuTemperature = HexToInt(s[TEMPERATURE]);
                device.Temperature = HexToInt(s[NTC_IDX]);
                device.FanOn = IsTrue(s[FAN_ON]);
                device.ErrorCode = (ErrorCode)HexToInt(s[ERROR_CODE]);
                device.LastErrorStatus = (InverterStatus) HexToUint(s[LAST_ERROR]);
                device.ResetCause = (InverterResetCause)HexToUint(s[RESET_CAUSE]);
                device.ResetCount = HexToInt(s[RESET_COUNT]);

                // These length checks guard the optional trailing fields; an index past the end
                // would throw and invalidate the whole reply.
                if (s.Length > LAST_MISSING_WATCHDOG_FLAGS)
                    device.WatchDogFlags = (InverterWatchdogFlags)HexToInt(s[LAST_MISSING_WATCHDOG_FLAGS]);
                
                if (s.Length > UART_ERROR_COUNTER)
                    device.UartErrorCounter = HexToInt(s[UART_ERROR_COUNTER]);

                if (s.Length > LAST_UART_ERROR_STATUS)
                {
                    // One word carries two values: the low byte is the UART error status and the
                    // high byte the error character. For example, 0x4105 gives status 5 and 'A'.
                    var last = HexToUshort(s[LAST_UART_ERROR_STATUS]);
                    device.LastUartErrorStatus = (UartErrorStatus)(last & 0xff);
                    device.LastUartErrorByte = (char)((last >> 8) & 0xff);
                }
            }
            catch (Exception ex)
            {
                // A failure stops parsing at that field. Fields already read keep their values,
                // and the result is reported invalid rather than thrown.
                device._valid = false;
                logger.LogError(Source.InverterCommunication, "Discharge parse exception: {0}", ex.Message);
            }

            // Fields beyond the 19 known ones are only logged; the reply still parses and can stay
            // valid.
            if(s.Length > FieldCount)
                logger.LogError(Source.InverterCommunication, "To Much Values for status response: {0} - {1}", message, GetBytes(message));

            if (!device._valid)
                logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0} - {1}", message, GetBytes(message));

            // Percentage = (int)(round(1 − (T − 638.976) / (2048 − 638.976), 3) × 100). For T =
            // 1000: 361.024 / 1409.024 ≈ 0.256, and 1 − 0.256 = 0.744, giving 74. T = 2048 gives
            // 0. Readings above 2048 go negative and are clamped to 0 below, while readings under
            // 638.976 exceed 100 and are not capped.
            if (device._valid)
                device.TemperaturePercentage = (int)(Math.Round(1 - ((device.Temperature - TemperatureCritical) / (TemperatureAmbient - TemperatureCritical)), 3) * 100);
            if (device.TemperaturePercentage < 0)
                device.TemperaturePercentage = 0;

            return device;
        }

        /// <summary>
        /// Renders the message as dash-separated hex of its ASCII bytes for the error logs,
        /// exposing separators and control characters; any non-ASCII character becomes '?' (3F).
        /// </summary>
        private static string GetBytes(string message)
        {
            var raw = Encoding.ASCII.GetBytes(message);
            return BitConverter.ToString(raw);
        }
        #endregion

        #region Empty Load Information for legacy

        /// <summary>
        /// Always an empty array; this reply carries no per-load data.
        /// </summary>
        public LoadInformation[] LoadInformation { get; } = new LoadInformation[0];

        #endregion

        #region Private fields

        // ReSharper disable once InconsistentNaming
        bool _valid;
        #endregion

        #region Public Properties

        /// <summary>
        /// Positions of each value in the split reply. FieldCount is the number of known fields and
        /// only drives the too-many-values log.
        /// </summary>
        const int AC_ERROR_CODE = 0;
        const int DC_ERROR_CODE = 1;
        const int GENERAL_ERROR_CODE = 2;
        const int DC_POWER_CLIPPING = 3;
        const int AC_VOLTAGE = 4;
        const int AC_FREQUENCY = 5;
        const int DC_VOLTAGE = 6;
        const int DC_CURRENT = 7;
        const int DC_POWER = 8;
        const int NTC_IDX = 9;
        const int TEMPERATURE = 10;
        const int FAN_ON = 11;
        const int ERROR_CODE = 12;
        const int LAST_ERROR = 13;
        const int RESET_CAUSE = 14;
        const int RESET_COUNT = 15;
        const int LAST_MISSING_WATCHDOG_FLAGS = 16;
        const int UART_ERROR_COUNTER = 17;
        const int LAST_UART_ERROR_STATUS = 18;
        const int FieldCount = 19;

        public bool DCErrorCode { get; private set; }

        public bool ACErrorCode { get; private set; }

        public bool GeneralErrorCode { get; private set; }

        public bool DCPowerClipping { get; private set; }

        /// <summary>
        /// Power clipping is not counted as an error.
        /// </summary>
        public bool HasError
        {
            get
            {
                return DCErrorCode || ACErrorCode || GeneralErrorCode;
            }
        }

        public double ACVoltage { get; private set; }

        public double ACFrequency { get; private set; }

        public double DCVoltage { get; private set; }

        public double DCCurrent { get; private set; }

        public double DCPower { get; private set; }

        public int DCPowerIntegrator { get; }

        public double OutputCurrent { get; private set; }

        public double McuTemperature {get; private set;}

        public double Temperature { get; private set; }

        public int TemperaturePercentage { get; private set; }

        public double DacVoltage { get; }

        public ushort HouseFanPwmValue { get; }

        public ushort LoadFanPwmValue { get; }

        public bool FanOn { get; private set; }

        public ErrorCode ErrorCode { get; private set; }

        public InverterStatus LastErrorStatus { get; private set; }

        public InverterResetCause ResetCause { get; private set; }

        public int ResetCount { get; private set; }

        public InverterWatchdogFlags WatchDogFlags { get; private set; }

        public int UartErrorCounter { get; private set; }

        public UartErrorStatus LastUartErrorStatus { get; private set; }

        public char LastUartErrorByte { get; private set; }

        public override bool Valid
        {
            get { return _valid; }
        }

        public override string ToString()
        {
            return
                $"Vac: {ACVoltage,6:0.00} | Fac: {ACFrequency,3:0} | Vdc: {DCVoltage,6:0.00} | Idc: {DCCurrent,6:0.00} | Wdc: {DCPower,5:0.00} "
                + $"| Temp: {Temperature,4:0} | Errors (DC: {DCErrorCode,5}, AC: {ACErrorCode,5}, General: {GeneralErrorCode,5}, Clipping: {DCPowerClipping,5}) "
                + $"- Error ({ErrorCode} - {LastErrorStatus}) - ResetCause: {ResetCause} ResetCount: {ResetCount} "
                + $"- Watchdog: {WatchDogFlags} - Uart Error Counter: {UartErrorCounter} - Uart Error Status: {LastUartErrorStatus}";
        }
        #endregion

        #region ICloneable<IDischargeStatus> Support
        /// <summary>
        /// This is a shallow copy, so the LoadInformation array is shared with the original.
        /// </summary>
        public IDischargerStatus Clone()
        {
            return (IDischargerStatus)this.MemberwiseClone();
        }
        #endregion
    }
}
