namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Result of a tester's DAC output measurement, handed to the callback of
    /// IDevice.DoDacOutputMeasurement.
    /// </summary>
    public class AnalogOffsetValues
    {
    }
}
