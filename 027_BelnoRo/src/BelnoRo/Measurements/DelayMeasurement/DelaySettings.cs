using System;
using System.Xml.Serialization;

namespace BelnoRo.Measurements.DelayMeasurement
{
	/// <summary>
	/// Settings as a mono object
	/// </summary>
	public class DelaySettings
	{
		public DelaySettings()
		{
			Duration = new TimeSpan(0, 1, 0); // one minute
		}

		// timespan can't be XML serialized
		// therefore only DurationTicks is serialized
		[XmlIgnore]
		public TimeSpan Duration { get; set; }

		// serialize timespan as an integer number of milliseconds so that the back-end program understands
		[XmlElement("Duration")]
		public long DurationTicks
		{
			// The value is whole milliseconds; any sub-millisecond part of Duration is dropped, so
			// a saved and reloaded value can be slightly shorter.
			get { return (long)Duration.TotalMilliseconds; }
			set { Duration = TimeSpan.FromMilliseconds(value); }
		}
	}
}
