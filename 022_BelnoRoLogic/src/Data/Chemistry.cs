namespace BelnoRo.Logic.Data
{
	/// <summary>
	/// Cell chemistry with per-cell voltage limits, shown by Name.
	/// </summary>
	public abstract class Chemistry
	{
		#region Abstracts
		public abstract string Name { get; }
		public abstract double MinimumCellVoltage { get; }
		public abstract double MaximumCellVoltage { get; }
		#endregion

		/// <summary>
		/// List of implementations
		/// </summary>
		public static Chemistry[] List
		{
			get
			{
				// A new array of new instances on every read, so changes to it do not last.
				return new Chemistry[]
				{
					new LiIon(),
					new LiPo(),
					new LiFePO4(),
					new NiMh(),
					new NiCd(),
					new Pb()
				};
			}
		}

		/// <summary>
		/// Applies matching battery parameters to the given <see cref="BatteryParameters"/>
		/// </summary>
		/// <param name="bp"></param>
		public virtual void Process(BatteryParameters bp)
		{
		}

		public override string ToString()
		{
			return Name;
		}
	}


	/// <summary>
	/// Lithium Ion chemistry configuration
	/// </summary>
	public class LiIon : Chemistry
	{
		public override string Name => "LiIon";
		public override double MinimumCellVoltage => 3;
		public override double MaximumCellVoltage => 4.2;
	}

	/// <summary>
	/// Lithium Polymer chemistry configuration.
	/// Implemetation equal to <see cref="LiIon"/>.
	/// </summary>
	public class LiPo : Chemistry
	{
		public override string Name => "LiPo";
		public override double MinimumCellVoltage => 3;
		public override double MaximumCellVoltage => 4.2;
	}

	/// <summary>
	/// Lithium Iron Phospate chemistry configuration
	/// </summary>
	public class LiFePO4 : Chemistry
	{
		/// <summary>
		/// Per-cell limits are 3 V and 3.6 V.
		/// </summary>
		public override string Name => "LiFePO4";
		public override double MinimumCellVoltage => 3;
		public override double MaximumCellVoltage => 3.6;
	}

	/// <summary>
	/// Nickel Metal Hydride chemistry configuration
	/// </summary>
	public class NiMh : Chemistry
	{
		public override string Name => "NiMh";
		public override double MinimumCellVoltage => 1.0;
		public override double MaximumCellVoltage => 1.5;
	}

	/// <summary>
	/// Nickel Cadmium chemistry configuration
	/// </summary>
	public class NiCd : Chemistry
	{
		public override string Name => "NiCd";
		public override double MinimumCellVoltage => 1.0;
		public override double MaximumCellVoltage => 1.5;
	}

	/// <summary>
	/// Lead Acid chemistry configuration
	/// </summary>
	public class Pb : Chemistry
	{
		public override string Name => "Pb";
		public override double MinimumCellVoltage => 1.75;
		public override double MaximumCellVoltage => 2.4;
	}
}
