/*
 * Provides a fixed sample battery definition: a 36 V, 10 Ah lithium-ion pack with sample current,
 * temperature and tolerance values. Derived values follow from these, so RatedEnergy is 36 × 10 =
 * 360 and MinimumVoltage is 36 × 0.9 = 32.4. Each limit getter returns the rated or minimum value
 * itself without applying a tolerance, so the lower and upper cut-off limits are both 32.4. The
 * BMS flags are false, and TryGetBMSInterface always fails and returns a null interface.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using System.Collections.Generic;
using System.Drawing;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class BatteryParameters : IBatteryParameters  // dummy class implementing IBatteryParameters
    {
        public int DataVersion { get; } = 2147483647;
        public float NominalVoltage { get; } = 36;
        public float RatedCapicity { get; } = 10;
        public bool MinimumVoltageEndTest { get; } = true;
        public int TrickleChargeDurationAfterMaxVoltage { get; } = 100;
        public float MinimumChargeCurrent { get; } = 0.1f;
        public int TrickleChargeDurationAfterMinChargeCurrent { get; } = 30;
        public float MaximumContinuesCurrent { get; } = 10f;
        public float MaximumPeakCurrent { get; } = 14f;
        public int PeakDuration { get; } = 10;
        public float MaximumDischargeTemperature { get; } = 65;
        public float MaximumChargeTemperature { get; } = 55;
        public float RatedImpedance { get; } = 0.25f;
        public float CapacityTolerance { get; } = 10;
        public float ImpedanceTolerance { get; } = 10;
        public float CutOffVoltageTolerance { get; } = 5;
        public float EnergyTolerance { get; } = 10;
        public string Brand { get; } = "Test Battery";
        public string ModelName { get; } = "Test Model";
        public string BarCodeMatch { get; } = "";
        public BatteryChemistry Chemistry { get; } = BatteryChemistry.LiIon;
        public string AdditionalMessage { get; } = "Test Battery Message";
        public float RatedEnergy => NominalVoltage * RatedCapicity;
        public float MinimumVoltage => NominalVoltage * 0.9f;
        /// <summary>
        /// Each instance gets its own one-element lists holding a fresh sample charger and
        /// measurement set.
        /// </summary>
        public IList<IChargerParameters> Chargers { get; } = new List<IChargerParameters> { new ChargerParameters() };
        public IList<IMeasurementParameters> Measurements { get; } = new List<IMeasurementParameters> { new MeasurementParameters() };
        public string BMSChip { get; }
        public byte BMSAddress { get; }
        public bool HasBMS { get; }
        public bool ForceBMSTracking { get; }
        public bool BMSCanReadLog { get; }
        /// <summary>
        /// The out parameter is assigned null before returning false, since C# requires every out
        /// parameter to be set.
        /// </summary>
        public bool TryGetBMSInterface(out IBMSPlugin bms, IBMSChannel channel, IBatterySlotBase batterySlot)
        {
            bms = null;
            return false;
        }

        public bool BatteryRatedInEnergy { get; }
        /// <summary>
        /// The image bytes are an empty array, while Picture and ConnectorPicture stay null.
        /// </summary>
        public byte[] ImageByteArray { get; } = new byte[0];
        public Image Picture { get; }
        public Image ConnectorPicture { get; }
        public bool HasCustomImage { get; }
        /// <summary>
        /// Returns RatedEnergy unchanged (360); EnergyTolerance is not applied here.
        /// </summary>
        public float GetLowerLimitEnergy()
        {
            return RatedEnergy;
        }

        public float GetLowerLimitCapicity()
        {
            return RatedCapicity;
        }

        /// <summary>
        /// Returns RatedImpedance (0.25) as the upper limit, with ImpedanceTolerance left out.
        /// </summary>
        public float GetUpperLimitImpedance()
        {
            return RatedImpedance;
        }

        public float GetLowerLimitCutOffVoltage()
        {
            return MinimumVoltage;
        }

        /// <summary>
        /// Returns the same 32.4 as the lower and upper cut-off limits.
        /// </summary>
        public float GetBatteryOffCutOffVoltage()
        {
            return MinimumVoltage;
        }

        public float GetUpperLimitCutOffVoltage()
        {
            return MinimumVoltage;
        }

        public bool MayUpdate()
        {
            return false;
        }
    }
}
