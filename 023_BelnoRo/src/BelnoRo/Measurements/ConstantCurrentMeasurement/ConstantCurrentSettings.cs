/*
 * Holds a constant-current step's settings: duration, end voltage and set current, defaulting to
 * one minute, 0 V and 6. For XML, Duration itself is ignored and is stored instead through
 * DurationTicks as a whole number of milliseconds.
 */
using System;
using System.Xml.Serialization;

namespace BelnoRo.Measurements.ConstantCurrentMeasurement
{
    public class ConstantCurrentSettings
    {
        public ConstantCurrentSettings()
        {
            this.Duration = new TimeSpan(0, 1, 0);
            this.dSetCurrent = 6;
            this.EndVoltage = 0;
        }

        [XmlIgnore]
        public TimeSpan Duration { get; set; }

        [XmlElement("Duration")]
        public Int64 DurationTicks
        {
            get
            {
                // The stored value is milliseconds, not TimeSpan ticks. The default one minute
                // serializes as 60000, and any fraction of a millisecond is dropped by the cast.
                return (long)this.Duration.TotalMilliseconds;
            }
            set
            {
                this.Duration = TimeSpan.FromMilliseconds(value);
            }
        }

        public double EndVoltage { get; set; }

        public double dSetCurrent { get; set; }
    }
}
