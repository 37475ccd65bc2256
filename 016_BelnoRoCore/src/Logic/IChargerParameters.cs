/*
 * Read-only description of a charger model: a bar-code match string, rated and nominal current and
 * voltage with tolerances, charge duration settings and an optional picture.
 */
using System;
using System.Drawing;

namespace BelnoRo.Core.Logic
{
	public interface IChargerParameters
	{
		string ModelName { get; }

		string BarCodeMatch { get; }

		float RatedCurrent { get; }

		bool BatteryHasIntegratedCharger { get; }

		float NominalVoltage { get; }

		float OutputVoltage { get; }

		float ChargerOutputVoltageErrorTolerance { get; }

		float NominalCurrentTolerance { get; }

		long SaveMaxiumChargeDuration { get; }

		TimeSpan MaxiumChargeDuration { get; }

		bool ManualSetChargeDuration { get; }

		Image Picture { get; }

		byte[] ImageByteArray { get; }

		bool HasCustomImage { get; }

		#region functions
		/// <summary>
		/// These functions give the accepted range for charge voltage and an upper bound for charge
		/// current.
		/// </summary>
		float GetLowerLimitChargeVoltage();

		float GetUpperLimitChargeVoltage();

		float GetUpperLimitChargeCurrent();
		#endregion
	}
}
