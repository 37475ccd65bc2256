/*
 * Holds the user settings, defaulting to 250 W engine power, a 1.8 peak factor and a 0.4 maximum
 * impedance, which is the limit each saved reading is checked against.
 */
using System;

namespace BelnoRo.Measurements.SingleDynamicLoad
{
    [Serializable]
    public class SingleDynamicLoadSettings
    {
        public SingleDynamicLoadSettings()
        {
            PeakFactor = 1.8;
            EnginePower = 250; // W
            MaximumImpedance = 0.4;
        }

        public double PeakFactor { get; set; }
        public double EnginePower { get; set; }
        public double MaximumImpedance { get; set; }
    }
}
