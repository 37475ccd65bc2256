using System;
using System.Xml.Serialization;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Filters
{
    /// <summary>
    /// First order low pass over the samples added with +. Alpha is the weight of a new sample at
    /// one sample per second; at other rates the weight is scaled so that the filter follows the
    /// same time constant. The first sample sets the value.
    /// </summary>
    [Serializable]
    public class IIRFilter
    {
        public IIRFilter()
        {
        }

        public IIRFilter(double alpha, double rateHz, ILogger logger)
        {
            Alpha = alpha;
            RateHz = rateHz;
            Logger = logger;
        }

        public double Alpha { get; set; }
        public double RateHz { get; set; }
        public double Value { get; set; }
        public bool Initialized { get; set; }

        [XmlIgnore]
        [field: NonSerialized]
        public ILogger Logger { get; set; }

        public static IIRFilter operator +(IIRFilter filter, double sample)
        {
            if (!filter.Initialized)
            {
                filter.Value = sample;
                filter.Initialized = true;
                return filter;
            }

            double weight = filter.RateHz > 0 ? 1 - Math.Pow(1 - filter.Alpha, 1 / filter.RateHz) : filter.Alpha;
            filter.Value += weight * (sample - filter.Value);
            return filter;
        }

        public static implicit operator double(IIRFilter filter) => filter.Value;
    }
}
