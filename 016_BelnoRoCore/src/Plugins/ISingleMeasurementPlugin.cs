using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Logic;
using System.Drawing;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Measured data to steer the Test process
	/// </summary> 
	public interface ISingleMeasurementPlugin : IMeasurementPlugin
	{
		#region properties

		/// <summary>
		/// Relative priority (low number is higher priority) of this plugin determines its selection timing.
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// When no valid test parameters are found use this plugin to test.
		/// </summary>
		bool DefaultVisible { get; }

		/// <summary>
		/// Display name and description in the current user interface language.
		/// </summary>
		string LocalizedName { get; }

		string LocalizedDescription { get; }

		Image ExampleImage { get; }

		/// <summary>
		/// Making default settings
		/// </summary>
		void GenerateSettings(IBatteryParameters batteryParameters, float constant, float peakFactor);

		/// <summary>
		/// Generate discharge profiles
		/// </summary>
		void CalculateDischargeParameters(IBatteryParameters batteryParameters);

		/// <summary>
		/// Unit of the configured profile values.
		/// </summary>
		DynamicDataTypes ConfigurationUnitType { get; }

		/// <summary>
		/// Tells whether GenerateSettings makes use of peakFactor.
		/// </summary>
		bool UsesPeakFactor { get; }

		bool ValidateParameters { get; }
		#endregion
	}
}
