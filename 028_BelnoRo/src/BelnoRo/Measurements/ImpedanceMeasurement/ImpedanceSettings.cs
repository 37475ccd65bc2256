/*
 * Serializable user settings for the resistance step.
 */
using System;

namespace BelnoRo.Measurements.ImpedanceMeasurement
{
    /// <summary>
    /// the user configurable settings for the measurement
    /// </summary>
    [Serializable]
    public class ImpedanceSettings
    {
        #region public members
        public ImpedanceSettings()
        {
            // Duration is compared in seconds against millisecond run times; dSetValue is the full
            // load current and MaximumImpedance the pass limit.
            Duration = 10;
            dSetValue = 5;
            MaximumImpedance = 0.35;
        }

        public long Duration { get; set; }
        public double dSetValue { get; set; }
        public double MaximumImpedance { get; set; }
        #endregion
    }
}
