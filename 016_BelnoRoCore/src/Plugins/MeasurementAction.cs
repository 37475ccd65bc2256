/*
 * Answer from IMeasurementPlugin.GetMeasurementAction: continue, end the measurement, or end the
 * discharge.
 */
namespace BelnoRo.Core.Plugins
{
	public enum MeasurementAction
	{
		ContinueMeasurement,
		EndOfMeasurement,
		EndDischarge
	}
}
