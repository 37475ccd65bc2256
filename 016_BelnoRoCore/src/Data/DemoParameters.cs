/*
 * Holds six fixed battery values. They are set once in the constructor, because every setter is
 * private. The parameterless constructor fills them with built-in example numbers.
 */
namespace BelnoRo.Core.Data
{
	public class DemoParameters
	{
		/// <summary>
		/// Passes 10, 29.4, 36, 2, 42 and 175 in parameter order, from ratedCapacity through
		/// ratedImpedance.
		/// </summary>
		public DemoParameters()
			: this(10, 29.4, 36, 2, 42, 175)
		{
		}

		public DemoParameters(
			double ratedCapacity,
			double minimumVoltage,
			double nominalVoltage,
			double chargeCurrent,
			double chargeVoltage,
			double ratedImpedance)
		{
			RatedCapacity = ratedCapacity;
			MinimumVoltage = minimumVoltage;
			NominalVoltage = nominalVoltage;
			ChargeCurrent = chargeCurrent;
			ChargeVoltage = chargeVoltage;
			RatedImpedance = ratedImpedance;
		}

		public double RatedCapacity { get; private set; }
		public double MinimumVoltage { get; private set; }
		public double NominalVoltage { get; private set; }
		public double ChargeCurrent { get; private set; }
		public double ChargeVoltage { get; private set; }
		public double RatedImpedance { get; private set; }
	}
}
