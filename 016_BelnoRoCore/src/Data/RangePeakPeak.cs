/*
 * An inclusive numeric interval with a two-decimal text form; FormatToString is only a flag read
 * by callers such as VoltageRange.
 */
using System;

namespace BelnoRo.Core.Data
{
	[Serializable]
	public class RangePeakPeak
	{
		public RangePeakPeak(double min, double max) : this(min, max, false)
		{
		}

		public RangePeakPeak(double min, double max, bool formatToString)
		{
			this.Min = min;
			this.Max = max;
			this.FormatToString = formatToString;
		}

		public double Min { get; set; }
		public double Max { get; set; }

		public bool FormatToString { get; set; }

		public bool InBetween(double test)
		{
			// Both ends count, e.g. with 3.0 to 4.2, the value 4.2 is inside.
			return test >= this.Min && test <= this.Max;
		}

		public override string ToString()
		{
			return $"{Min:0.00} - {Max:0.00}";
		}
	}
}
