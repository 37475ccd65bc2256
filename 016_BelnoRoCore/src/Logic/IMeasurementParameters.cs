/*
 * Read-only settings of one measurement program. They cover which steps run (pre-charge,
 * discharge, recharge, charge) with their percentages, BMS tracking and log reading, the pause
 * between discharge and charge, looping, repetition and reporting options.
 */
using System.ComponentModel;

namespace BelnoRo.Core.Logic
{
	public interface IMeasurementParameters
	{
		int DataVersion { get; }

		string Name { get; }

		bool UseExternalLoad { get; }

		bool TrackBatteryBMS { get; }

		bool MustReadBMSLog { get; }

		int BMSCheckInterval { get; }

		bool MustPreCharge { get; }

		float PreChargePercentage { get; }

		bool MustDischarge { get; }

		bool MustReCharge { get; }

		bool MustCharge { get; }

		float ReChargePercentage { get; }

		bool MeasureChargeCurrent { get; }

		int PauseBetweenDischargeAndCharge { get; }
        
        bool LoopMeasurmentSteps { get; }

		bool PrintReportAutomatically { get; }

		bool CalculateImpedancePercentage { get; }

		int TimesRepeatAnalysis { get; }

        /// <summary>
        /// BindingList raises change notifications, so a control bound to it follows edits of the
        /// profile points.
        /// </summary>
        BindingList<DischargePluginPoint> DischargePluginProfile { get; }
    }
}
