/*
 * Derives pack voltage limits by multiplying per-cell limits by the number of cells in series.
 */
using System;

namespace BelnoRo.Core.Data
{
	[Serializable]
	public class SerialCells
	{
		private readonly double _minV;
		private readonly double _lowNominalV;
		private readonly double _highNominalV;
		private readonly double _maxV;
		private readonly double _safeMaxV;

		/// <summary>
		/// Lets a plain cell count stand in for a SerialCells with the default per-cell limits,
		/// e.g. 4 gives MinV 12.4 and MaxV 16.88.
		/// </summary>
		public static implicit operator SerialCells(int x)
		{
			return new SerialCells(x, 3.1, 3.5, 3.6, 4.22, 4.1);
		}

		public SerialCells(int cellCount, double minV = 3.1, double lowNominalV = 3.5, double highNominalV = 3.6, double maxV = 4.22, double safeMaxV = 4.1)
		{
			this.Cells = cellCount;
			this._minV = minV;
			this._lowNominalV = lowNominalV;
			this._highNominalV = highNominalV;
			this._maxV = maxV;
			this._safeMaxV = safeMaxV;
		}

		public bool InRange(double voltage)
		{
			// Inclusive, and checks against MaxV rather than the lower MaxSafeV.
			return this.MinV <= voltage && this.MaxV >= voltage;
		}

		public int Cells { get; }
		public double MinV => this.Cells * this._minV;

		public double LowNominalV => this.Cells * this._lowNominalV;

		public double HighNominalV => this.Cells * this._highNominalV;

		/// <summary>
		/// Defaults to 4.1 V per cell, below the 4.22 V maximum.
		/// </summary>
		public double MaxSafeV => this.Cells * this._safeMaxV;

		public double MaxV => this.Cells * this._maxV;

		public override string ToString()
		{
			return $"Cells {this.Cells}: (min: {this.MinV:0.00} - max: {this.MaxV:0.00})";
		}
	}
}
