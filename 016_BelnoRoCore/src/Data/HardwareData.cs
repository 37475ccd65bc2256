/*
 * Holds two discharger voltages with public setters; ToString prints both in volts to three
 * decimals.
 */
namespace BelnoRo.Core.Data
{
    public class HardwareData : IHardwareData
	{
		public double DischargerHighV { get; set; }
		public double DischargerLowV { get; set; }

		public override string ToString()
		{
			return string.Format("Hardware Data: high {0:0.000} [V] - low {1:0.000} [V]", DischargerHighV, DischargerLowV);
		}
    }
}
