/*
 * Describes a voltage range from a start to a stop value, with an outer MinMax band and optional
 * cell configurations. UpdateVoltageRange grows the range step by step, accepting a value only
 * when it lies close to the current stop.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace BelnoRo.Core.Data
{
	[Serializable]
	public class VoltageRange
	{
		private RangePeakPeak _minMax;
		private float _startVoltage;
		private float _stopVoltage;
		private SerialCells[] _cells;

		public VoltageRange(double start) : this((float)start)
		{
		}

		public VoltageRange(float start) : this(start, start, new RangePeakPeak(start, start))
		{
		}

		/// <summary>
		/// MinMax spans from the nominal value to the highest MaxV among the cells; an empty cells
		/// array makes Max throw.
		/// </summary>
		public VoltageRange(float nominal, params SerialCells[] cells) : this(nominal, nominal, new RangePeakPeak(nominal, cells.Max(c => c.MaxV)))
		{
			this.Cells = cells;
		}

		public VoltageRange(float start, float stop, RangePeakPeak minMax)
		{
			this._startVoltage = start;
			this._stopVoltage = stop;
			this._minMax = minMax;
		}

		[XmlIgnore]
		public float AverageVoltage => (this._startVoltage + this._stopVoltage) / 2;

		public float StartVoltage
		{
			get { return _startVoltage; }
			set { _startVoltage = value; }
		}

		public float StopVoltage
		{
			get { return _stopVoltage; }
			set { _stopVoltage = value; }
		}

		public RangePeakPeak MinMax
		{
			get { return _minMax; }
			set { _minMax = value; }
		}

		public SerialCells[] Cells
		{
			get { return _cells; }
			set { _cells = value; }
		}

		public bool UpdateVoltageRange(float tryAddValue, float rangeWidth)
		{
			/* Note that voltages can be negative! Be sure when you are adding voltages that they add, and when you are inspecting them that you take Math.Abs() */
			if (Math.Abs(tryAddValue - this._stopVoltage) > rangeWidth)
			{
				return false;
			}
			else
			{
				// An accepted value moves the stop, e.g. stop 12.0 with width 0.5 takes 12.4 but
				// rejects 13.0. MinMax is rebuilt with FormatToString false, so ToString no longer
				// shows it.
				this._stopVoltage = tryAddValue;
				this.MinMax = new RangePeakPeak(this._startVoltage, this._stopVoltage);
				return true;
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0:0.0}", this._startVoltage);
			// The stop is shown only when it differs from the start by more than 0.001.
			if (Math.Abs(this._startVoltage - this._stopVoltage) > 0.001)
			{
				builder.AppendFormat(" - {0:0.0}", this._stopVoltage);
			}
			if (this._minMax != null && this._minMax.FormatToString)
			{
				builder.AppendFormat(" ({0})", this._minMax);
			}
			return builder.ToString();
		}
	}
}
