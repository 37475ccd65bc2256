using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using System.Collections.Generic;
using System.Drawing;

namespace BelnoRo.Core.Logic
{
	/// <summary>
	/// Rated values, tolerances and BMS settings for one battery model.
	/// </summary>
	public interface IBatteryParameters
	{
		int DataVersion { get; }

		string Brand { get; }

		string ModelName { get; }

		string BarCodeMatch { get; }

		#region Battery definition

		/// <summary>
		/// The battery chemistry.
		/// </summary>
		BatteryChemistry Chemistry { get; }

		float NominalVoltage { get; }

		float RatedCapicity { get; }

		float RatedEnergy { get; }

		/// <summary>
		/// Cut off voltage when discharging.
		/// </summary>
		float MinimumVoltage { get; }

		bool MinimumVoltageEndTest { get; }

		/// <summary>
		/// Duration to keep charging after the maximum voltage is reached.
		/// </summary>
		int TrickleChargeDurationAfterMaxVoltage { get; }

		/// <summary>
		/// The minimum charge current that must be reached when charging.
		/// </summary>
		float MinimumChargeCurrent { get; }

		int TrickleChargeDurationAfterMinChargeCurrent { get; }

		/// <summary>
		/// Maximum current the battery can deliver continually ?
		/// </summary>
		float MaximumContinuesCurrent { get; }

		/// <summary>
		/// Maximum current the battery can deliver in short burst, but not continual ?
		/// </summary>
		float MaximumPeakCurrent { get; }

		/// <summary>
		/// Duration of Maximum current pulse in ms.
		/// </summary>
		int PeakDuration { get; }
		#endregion
		#region BMS Definition
		float MaximumDischargeTemperature { get; }

		float MaximumChargeTemperature { get; }

		/// <summary>
		/// chip name
		/// </summary>
		string BMSChip { get; }

		/// <summary>
		/// Dallas chip address
		/// </summary>
		byte BMSAddress { get; }

		bool HasBMS { get; }

		/// <summary>
		/// Force tracking on checked (or unchecked) which battery
		/// </summary>
		bool ForceBMSTracking { get; }

		bool BMSCanReadLog { get; }

		/// <summary>
		/// Returns false when no BMS plugin is available for this battery. On success bms is bound
		/// to the given channel and slot.
		/// </summary>
		bool TryGetBMSInterface(out IBMSPlugin bms, IBMSChannel channel, IBatterySlotBase batterySlot);

		#endregion

		float RatedImpedance { get; }

		float CapacityTolerance { get; }

		float ImpedanceTolerance { get; }

		float CutOffVoltageTolerance { get; }

		float EnergyTolerance { get; }

		string AdditionalMessage { get; }

		bool BatteryRatedInEnergy { get; }

		IList<IChargerParameters> Chargers { get; }

		IList<IMeasurementParameters> Measurements { get; }

		Image Picture { get; }

        Image ConnectorPicture { get; }

		byte[] ImageByteArray { get; }

		bool HasCustomImage { get; }
        #region validation functions
        /// <summary>
        /// Acceptance limits that are derived from the rated values and their tolerances.
        /// </summary>
        float GetLowerLimitEnergy();

		float GetLowerLimitCapicity();

		float GetUpperLimitImpedance();

		float GetLowerLimitCutOffVoltage();

		float GetBatteryOffCutOffVoltage();

		float GetUpperLimitCutOffVoltage();

		/// <summary>
		/// Tells whether this stored definition may be overwritten.
		/// </summary>
		bool MayUpdate();
		#endregion
	}
}
