/*
 * Serializable settings for this discharge; the constructor defaults are 7 current, peak factor
 * 1.8 and a 0.4 impedance limit, giving a 12.6 pulse.
 */
using System;

namespace BelnoRo.Measurements.SingleStaticLoad
{
    [Serializable()]
    public class SingleStaticLoadSettings
    {
        public SingleStaticLoadSettings()
        {
            PeakFactor = 1.8;
            ConstantCurrent = 7;
            MaximumImpedance = 0.4;
        }

        public double PeakFactor { get; set; }

        public double ConstantCurrent { get; set; }

        public double MaximumImpedance { get; set; }
    }
}
