using System;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;

using static System.Math;
using static BelnoRo.Core.Devices.InverterResponse;

namespace BelnoRo.Devices.Inverters.Versions.V1.Responses
{
    /// <summary>
    /// Represents a discharge status message from the inverter/discharger. This has the required error information and some
    /// other status/measurement information. This data is only available through the serial connection; the USB connection
    /// only sends the health status update periodically to trigger custom polling of this data through the serial interface.
    /// 
    /// DC Error Code (1 bit) | AC Error Code (1 bit) | DC Power Clipping (1 bit) | Reserved (5 bits)                             | AC Voltage (16 bits) | AC Frequency (16 bits) | DC Voltage (16 bits) | Output Current (16 bits) | DC Power (16 bits) | Reserved (16 bits) | Temperature (16 bits) | Reserved (8 bits) | 0x0D0A
    /// -----------------------------------------------------------------------------------------------------------------------------------------------
    /// 1                     | 0                     | 0                         | 0 0 0 0 0                                     | 0B18                 | 0BB8                   | 0B7D                 | 1D30                     | 2800               | 0000               | 0190                  | 0D0A              | "\x01\x00\x00\x00\x00\x00B\x18;\xB8;}\x1D0(\x00\x00\x01\x90\r\n"
    ///  </summary>
    public class DischargeStatus : InverterResponse, IDischargerStatus
    {
        /// <summary>
        /// Temperature with no fan cooling.
        /// </summary>
        public const double TemperatureAmbient = 580;

        /// <summary>
        /// The fan will be turned on when this temperature is observed or exceeded.
        /// </summary>
        public const double TemperatureFanOn = 331;

        /// <summary>
        /// The temperature at which the fan will be turned off.
        /// </summary>
        public const double TemperatureFanOff = 371;

        /// <summary>
        /// The critical temperature reading, used as the reference for the temperature percentage.
        /// </summary>
        public const double TemperatureCritical = 160;

        private const int DC_ERROR_CODE     = 0;

        private const int AC_ERROR_CODE     = 1;

        private const int DC_POWER_CLIPPING = 2;

        private const int AC_VOLTAGE        = 3;

        private const int AC_FREQUENCY      = 4;

        private const int DC_VOLTAGE        = 5;

        private const int DC_CURRENT        = 6;

        private const int DC_POWER          = 7;

        private const int TEMPERATURE       = 8;

        private const int FAN_ON            = 9;

        private const int FieldCount        = 10;

        private bool _valid;

        /// <summary>
        /// Information about the connected loads; not available on this version.
        /// </summary>
        public LoadInformation[] LoadInformation { get; } = new LoadInformation[0];

        private DischargeStatus()
        {
            _valid = true; // Assume valid response
        }

        /// <summary>
        /// Parse the raw message from the inverter and return a data structure with the various pieces of information.
        /// </summary>
        /// <param name="message">The message from the inverter.</param>
        /// <param name="logger">The logger used to report parsing problems.</param>
        /// <param name="inverterVersion">The inverter version, used to decide whether the fan state is reported.</param>
        /// <returns>The variable response type. This can have ANY data variability, and thus there is
        /// no base response as bits/command ids may be different for different responses.</returns>
        public static DischargeStatus ParseInverterResponse(ILogger logger, Version inverterVersion, string message)
        {
            // Starts as valid; only the catch below sets it false, so a message with too many
            // fields still parses as valid.
            DischargeStatus response = new DischargeStatus();
            // Index order follows the field constants above. A message with too few fields throws
            // IndexOutOfRange inside the try and gives an invalid response.
            string[] values = InverterResponse.GetValues(message);

            try
            {
                response.ACErrorCode        = IsTrue(values[AC_ERROR_CODE]);
                response.DCErrorCode        = IsTrue(values[DC_ERROR_CODE]);
                response.DCPowerClipping    = IsTrue(values[DC_POWER_CLIPPING]);
                // Raw counts are scaled linearly, so a raw 408 gives 230 V.
                response.ACVoltage          = HexToInt(values[AC_VOLTAGE]) * 230d / 408d;
                // For example, a raw 548 gives 50 V.
                response.DCVoltage          = HexToInt(values[DC_VOLTAGE]) * 50d / 548d;
                // The factor is 50/50, so the frequency is the raw count unchanged.
                response.ACFrequency        = HexToInt(values[AC_FREQUENCY]) * 50d / 50d;
                // For example, a raw 354 gives 505 W.
                response.DCPower            = HexToInt(values[DC_POWER]) * 505d / 354d;
                // The same scaled value feeds both properties, so they always match. For example,
                // a raw 504 gives 17 A.
                response.OutputCurrent = response.DCCurrent = HexToInt(values[DC_CURRENT]) * 17d / 504d;
                // Kept as the raw count; TemperaturePercentage below depends on this unscaled
                // value.
                response.Temperature        = HexToInt(values[TEMPERATURE]);
                // Only firmware with major version 5 or higher sends the fan field. On older or
                // unknown firmware FanOn is forced false and values[FAN_ON] is never read.
                if (inverterVersion != null && inverterVersion.Major >= 5)
                    response.FanOn          = IsTrue(values[FAN_ON]);
                else
                    response.FanOn          = false;
            }
            catch (Exception ex)
            {
                response._valid = false;
                logger.LogError(Source.InverterCommunication, "Discharge parse exception: {0}", ex.Message);
            }

            // Extra fields are only logged. The response keeps whatever validity the parse gave
            // it.
            if (values.Length > FieldCount)
                logger.LogError(Source.InverterCommunication, "To Much Values for status response: {0} - {1}", message, DischargeStatus.GetBytes(message));

            if (response._valid == false)
                logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0} - {1}", message, DischargeStatus.GetBytes(message));

            // The percentage is left at 0 when the parse failed or an AC error is reported.
            if (response._valid && response.ACErrorCode == false)
            {
                // Lower raw readings mean higher percentages. 160 (critical) gives 100 and 580
                // (ambient) gives 0. A raw 370 gives 1 - 210/420 = 0.5, so 50. Rounding to 3
                // places and then casting truncates, so 0.4976 becomes 0.498, then 49.8, then 49.
                response.TemperaturePercentage = (int)(Round(1 - (response.Temperature - TemperatureCritical) / 420, 3) * 100);
            }

            // Readings above 580 would give a negative value, so it is clamped at 0. Readings
            // below 160 give values above 100, which are not capped.
            if (response.TemperaturePercentage < 0)
                response.TemperaturePercentage = 0;

            return response;
        }

        /// <summary>
        /// Hex-dumps the message for the log, e.g. "0D-0A". ASCII encoding turns any char above
        /// 0x7F into '?' (3F).
        /// </summary>
        private static string GetBytes(string message)
        {
            byte[] b = Encoding.ASCII.GetBytes(message);
            return BitConverter.ToString(b);
        }

        /// <summary>
        /// Is there a DC error on the inverter?
        /// </summary>
        public bool DCErrorCode { get; private set; }

        /// <summary>
        /// Is there an AC error on the inverter?
        /// </summary>
        public bool ACErrorCode { get; private set; }

        /// <summary>
        /// Is there a general error on the inverter? Currently not used.
        /// </summary>
        public bool GeneralErrorCode => false;

        /// <summary>
        /// Is the DC power clipping on the inverter?
        /// </summary>
        public bool DCPowerClipping { get; private set; }

        /// <summary>
        /// Return true if any errors exist on the inverter.
        /// </summary>
        public bool HasError => (DCErrorCode || ACErrorCode || GeneralErrorCode);

        /// <summary>
        /// Return the current AC voltage in volts.
        /// </summary>
        public double ACVoltage { get; private set; }

        /// <summary>
        /// Return the current AC frequency in Hz.
        /// </summary>
        public double ACFrequency { get; private set; }

        /// <summary>
        /// Return the current DC voltage in volts.
        /// </summary>
        public double DCVoltage { get; private set; }

        /// <summary>
        /// Return the current DC current in amps.
        /// </summary>
        public double DCCurrent { get; private set; }

        /// <summary>
        /// Return the current DC power in watts.
        /// </summary>
        public double DCPower { get; private set; }

        /// <summary>
        /// Return the current DC Power Measurement Integrator
        /// </summary>
        public int DCPowerIntegrator { get; }

        /// <summary>
        /// Return the current output current.
        /// </summary>
        public double OutputCurrent { get; private set; }

        /// <summary>
        /// Return the current raw temperature reading.
        /// </summary>
        public double Temperature { get; private set; }

        #region IDischargerStatus (unsupported parameters)
        /// <summary>
        /// The DAC voltage.
        /// </summary>
        public double DacVoltage { get; }

        /// <summary>
        /// The PWM generator value for the Housing Fan
        /// </summary>
        public ushort HouseFanPwmValue { get; }

        /// <summary>
        /// The PWM generator value for the load infrastructure fan
        /// </summary>
        public ushort LoadFanPwmValue { get; }

        /// <summary>
        /// Return the temperature as a percentage (%).
        /// </summary>
        public int TemperaturePercentage { get; private set; }
        
        /// <summary>
        /// Returns a value indicating whether the fan is turned on.
        /// </summary>
        public bool FanOn { get; private set; }
        #endregion

        /// <summary>
        /// Basic error codes from the inverter available only on V4-5.
        /// </summary>
        public ErrorCode ErrorCode => ErrorCode.ErrorNone;

        /// <summary>
        /// The last error status available only on V4-5.
        /// </summary>
        public InverterStatus LastErrorStatus => InverterStatus.None;

        /// <summary>
        /// Available only on V4-5.
        /// </summary>
        public InverterResetCause ResetCause => InverterResetCause.SoftwareReset;
        
        /// <summary>
        /// Indicates whether there was a parsing error.
        /// </summary>
        public override bool Valid => _valid;

        /// <summary>
        /// Return a string encapsulation of this status response.
        /// </summary>
        /// <returns>A human-readable string encapsulation of the current state.</returns>
        public override string ToString()
        {
            return Utils.Format(
                "Vac: {3,6:0.00} | Fac: {4,3:0} | Vdc: {5,6:0.00} | Idc: {6,6:0.00} | Wdc: {7,5:0.00} | Temp: {8,4:0} | Errors (DC: {0,5}, AC: {1,5}, Clipping: {2,5})",
                DCErrorCode,
                ACErrorCode,
                DCPowerClipping,
                ACVoltage,
                ACFrequency,
                DCVoltage,
                DCCurrent,
                DCPower,
                Temperature);
        }

        /// <summary>
        /// Clone this status message.
        /// </summary>
        /// <returns>The cloned status message.</returns>
        public IDischargerStatus Clone()
        {
            // This is a shallow copy. LoadInformation is a shared empty array, not duplicated.
            return (IDischargerStatus)MemberwiseClone();
        }
    }
}
