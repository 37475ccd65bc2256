using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using System.Windows.Forms;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Measured data to steer the Test process
	/// </summary> 
	public interface IMeasurementPlugin : IPlugin, IDictifyableOutput
	{
		/// <summary>
		/// Restores the settings of this plugin to their defaults.
		/// </summary>
		void ResetSettings();

		bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters batteryParameters);

		/// <summary>
		/// Text about the way the measurement is ended()
		/// </summary>
		string GetEndConditionDescription();

		/// <summary>
		/// Text about the measurement
		/// </summary>
		string GetMeasurementDescription();

		/// <summary>
		/// Calculate the remaining runtime of the measurement
		/// </summary>
		int GetRemainingRunTime(double msRunTime);

		/// <summary>
		/// Current to apply at this point of the run, based on the elapsed milliseconds and the
		/// last measured data.
		/// </summary>
		double GetRequiredCurrent(double msRunTime, IDischargerData measuredData);

		/// <summary>
		/// Must be called before a step runs, so the data and log callbacks are set.
		/// </summary>
		void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback);

		void SetVariableStore(IVariableStore store);

		/// <summary>
		/// Called with each sample to decide whether the discharge continues.
		/// </summary>
		MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData);

		/// <summary>
		/// Calculates the expected average and maximum discharge current and estimated min duration of first step.
		/// </summary>
		/// <returns>Expected average and maximum discharge current and estimated duration of first step </returns>
		void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration);

        /// <summary>
        /// Scales the currents of the profile by this factor.
        /// </summary>
        void ScaleDown(double factor);

        /// <summary>
        /// Builds a placeholder record and its values for a run that produced no usable data.
        /// </summary>
        IMeasurementData CreateInvalidData(out ValidatableValue[] result);
    }
}
