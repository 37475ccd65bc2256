/*
 * Turns one discharger status reply into a DischargeStatus. The inherited GetValues splits the
 * message into fields, and each field at a fixed index becomes a flag or a scaled number. If any
 * conversion throws, the instance is marked invalid and the raw message is logged with a hex dump
 * of its bytes. Extra fields are only logged. TemperaturePercentage is worked out after parsing.
 * Clone makes a shallow MemberwiseClone copy, so the LoadInformation array is shared between
 * copies.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Text;

namespace BelnoRo.Devices.Inverters.Versions.V2.Responses
{
	public class DischargeStatus : InverterResponse, IDischargerStatus, ICloneable<IDischargerStatus>, IDischargerResponse
	{
		public LoadInformation[] LoadInformation { get; } = new LoadInformation[] { };

		/// <summary>
		/// Instances start out valid. Only ParseInverterResponse creates them, and it clears the
		/// flag when a conversion fails.
		/// </summary>
		private DischargeStatus()
		{
			_valid = true;
		}

		public static DischargeStatus ParseInverterResponse(ILogger logger, Version inverterVersion, string message)
		{
			// These are positions in the field array. If there are fewer than FieldCount fields,
			// the indexing throws inside the try and marks the status invalid.
			const int AC_ERROR_CODE = 0;
			const int DC_ERROR_CODE = 1;
			const int GENERAL_ERROR_CODE = 2;
			const int DC_POWER_CLIPPING = 3;
			const int AC_VOLTAGE = 4;
			const int AC_FREQUENCY = 5;
			const int DC_VOLTAGE = 6;
			const int DC_CURRENT = 7;
			const int DC_POWER = 8;
			const int TEMPERATURE = 9;
			const int FAN_ON = 10;
			const int FieldCount = 11;
			var status = new DischargeStatus();
			var values = GetValues(message);

			// Fields are set in this order. When one throws, the fields set before it keep their
			// parsed values and the rest stay at their defaults.
			try
			{
				status.ACErrorCode = IsTrue(values[AC_ERROR_CODE]);
				status.DCErrorCode = IsTrue(values[DC_ERROR_CODE]);
				status.GeneralErrorCode = IsTrue(values[GENERAL_ERROR_CODE]);
				status.DCPowerClipping = IsTrue(values[DC_POWER_CLIPPING]);
				// The voltages arrive in hundredths, so a raw 23000 becomes 230.0.
				status.ACVoltage = HexToInt(values[AC_VOLTAGE]) / 100.0;
				status.DCVoltage = HexToInt(values[DC_VOLTAGE]) / 100.0;
				// Frequency, power and temperature are used unscaled.
				status.ACFrequency = HexToInt(values[AC_FREQUENCY]);
				status.DCPower = HexToInt(values[DC_POWER]);
				// The current arrives in thousandths, so a raw 1500 becomes 1.5. OutputCurrent is
				// given the same value as DCCurrent.
				status.OutputCurrent = status.DCCurrent = HexToInt(values[DC_CURRENT]) / 1000.0;
				status.Temperature = HexToInt(values[TEMPERATURE]);
				status.FanOn = IsTrue(values[FAN_ON]);
			}
			catch (Exception ex)
			{
				status._valid = false;
				logger.LogError(Source.InverterCommunication, "Discharge parse exception: {0}", ex.Message);
			}

			// Surplus fields do not make the status invalid.
			if (values.Length > FieldCount)
				logger.LogError(Source.InverterCommunication, "To Much Values for status response: {0} - {1}", message, DischargeStatus.GetBytes(message));

			if (!status._valid)
				logger.LogError(Source.InverterCommunication, "Parsing discharger status failed: {0} - {1}", message, DischargeStatus.GetBytes(message));

			// The percentage runs from 0 at TemperatureAmbient up to 100 at TemperatureCritical. A
			// raw 370 gives 1 - (370-160)/(580-160) = 0.5, which is 50.
			if (status._valid)
				status.TemperaturePercentage = (int)(Math.Round((1.0 - (status.Temperature - TemperatureCritical) / (TemperatureAmbient - TemperatureCritical)), 3) * 100.0);
			// Readings below TemperatureCritical can give more than 100; only the low side is
			// clamped. An invalid status keeps 0.
			if (status.TemperaturePercentage < 0)
				status.TemperaturePercentage = 0;
			return status;
		}

		/// <summary>
		/// Gives the message's ASCII bytes as dash-separated hex, so "AB" becomes "41-42".
		/// Characters outside ASCII show up as 3F.
		/// </summary>
		private static string GetBytes(string message)
		{
			byte[] value = System.Text.Encoding.ASCII.GetBytes(message);
			return BitConverter.ToString(value);
		}

		public bool DCErrorCode { get; private set; }
		public bool ACErrorCode { get; private set; }
		public bool GeneralErrorCode { get; private set; }
		public bool DCPowerClipping { get; private set; }

		/// <summary>
		/// Power clipping is not counted as an error.
		/// </summary>
		public bool HasError => DCErrorCode || ACErrorCode || GeneralErrorCode;
		public double ACVoltage { get; private set; }
		public double ACFrequency { get; private set; }
		public double DCVoltage { get; private set; }
		public double DCCurrent { get; private set; }
		public double DCPower { get; private set; }
		public int DCPowerIntegrator { get; }
		public double OutputCurrent { get; private set; }
		public double Temperature { get; private set; }
		public int TemperaturePercentage { get; private set; }
		public double DacVoltage { get; }
		public ushort HouseFanPwmValue { get; }
		public ushort LoadFanPwmValue { get; }
		public bool FanOn { get; private set; }
		public ErrorCode ErrorCode => default(ErrorCode);
		public InverterStatus LastErrorStatus => default(InverterStatus);
		public InverterResetCause ResetCause => default(InverterResetCause);

		/// <summary>
		/// The arguments list the flags first, but the format indices print the measurements before
		/// the error flags.
		/// </summary>
		public override string ToString() => Utils.Format("Vac: {4,6:0.00} | Fac: {5,3:0} | Vdc: {6,6:0.00} | Idc: {7,6:0.00} | Wdc: {8,5:0.00} | Temp: {9,4:0} | Errors (DC: {0,5}, AC: {1,5}, General: {2,5}, Clipping: {3,5})", DCErrorCode, ACErrorCode, GeneralErrorCode, DCPowerClipping, ACVoltage, ACFrequency, DCVoltage, DCCurrent, DCPower,Temperature);

		/// <summary>
		/// These constants use the same raw units as Temperature.
		/// </summary>
		public const double TemperatureAmbient = 580;
		public const double TemperatureFanOn = 331;
		public const double TemperatureFanOff = 371;
		public const double TemperatureCritical = 160;

		public override bool Valid { get { return _valid; } }

		/// <summary>
		/// This is a shallow copy, so reference-typed members are shared with the original.
		/// </summary>
		public IDischargerStatus Clone()
		{
			return (IDischargerStatus) this.MemberwiseClone();
		}

		private bool _valid;
	}
}
