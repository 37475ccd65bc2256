/*
 * Holds the constant power step's settings for XML serialization, with defaults of one minute, 200
 * W and an end voltage of 0.
 */
using System;
using System.Xml.Serialization;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Measurements.ConstantPowerMeasurement
{
    public class ConstantPowerSettings
    {
        public ConstantPowerSettings()
        {
            Duration = TimeSpan.FromMinutes(1);
            dSetValue = 200; // W
            EndVoltage = 0;
        }

        [XmlIgnore]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Duration is stored in XML as whole milliseconds; the cast drops fractions of a
        /// millisecond.
        /// </summary>
        [XmlElement("Duration")]
        public Int64 DurationTicks
        {
            get
            {
                return (Int64)Duration.TotalMilliseconds;
            }
            set
            {
                Duration = TimeSpan.FromMilliseconds(value);
            }
        }

        public double EndVoltage { get; set; }
        public double dSetValue { get; set; }
    }
}
