/*
 * Provides a fixed sample measurement profile that pre-charges, discharges, recharges and charges,
 * with 100 percent charge targets, a pause of 100 between discharge and charge, a BMS check
 * interval of 10 and one analysis pass. External load, BMS tracking and log reading,
 * charge-current measurement, step looping and automatic printing stay false.
 */
using BelnoRo.Core.Logic;
using System.ComponentModel;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class MeasurementParameters : IMeasurementParameters  // dummy class implementing IMeasurementParameters
    {
        public int DataVersion { get; } = 2147483647;
        public string Name { get; } = "Test Parameters";
        public int BMSCheckInterval { get; } = 10;
        public bool MustPreCharge { get; } = true;
        public float PreChargePercentage { get; } = 100;
        public bool MustDischarge { get; } = true;
        public bool MustReCharge { get; } = true;
        public bool MustCharge { get; } = true;
        public float ReChargePercentage { get; } = 100;
        public int PauseBetweenDischargeAndCharge { get; } = 100;
        public bool CalculateImpedancePercentage { get; } = true;
        public int TimesRepeatAnalysis { get; } = 1;
        public bool UseExternalLoad { get; }
        public bool TrackBatteryBMS { get; }
        public bool MustReadBMSLog { get; }
        public bool MeasureChargeCurrent { get; }
        public bool LoopMeasurmentSteps { get; }
        public bool PrintReportAutomatically { get; }
        /// <summary>
        /// Each instance gets its own empty list, so the profile has no discharge points.
        /// </summary>
        public BindingList<DischargePluginPoint> DischargePluginProfile { get; } = new BindingList<DischargePluginPoint>();
    }
}
