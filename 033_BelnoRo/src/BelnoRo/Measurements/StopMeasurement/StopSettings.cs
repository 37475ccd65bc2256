/*
 * Holds StopMeasurement's cycle limit, StopCount, which defaults to one.
 */
namespace BelnoRo.Measurements.StopMeasurement
{
    public class StopSettings
    {
        public StopSettings()
        {
            StopCount = 1;
        }

        public short StopCount { get; set; }
    }
}
