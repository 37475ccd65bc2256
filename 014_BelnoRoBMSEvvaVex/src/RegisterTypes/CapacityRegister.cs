using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A capacity word held in Ah as scaled for the chip in use; it is named in Wh when the
	/// battery mode reports capacities in energy.
	/// </summary>
	[Serializable]
	public class CapacityRegister : BmsRegister<double>
	{
		private readonly string _nameWh;

		public CapacityRegister(EvvaVex dev, Registers reg, ReadMode mode, string nameAh, string nameWh) : base(dev, reg, mode, nameAh)
		{
			_nameWh = nameWh;
		}

		public override byte Length => 2;

		protected override double _TryParse(byte[] data) => ((EvvaVex)Parent).ScaleCapacity(data.ToUshort() / 1000.0);

		public override void MakeReadable(out string name, out string value)
		{
			base.MakeReadable(out name, out value);
			if (!((EvvaVex)Parent).Mode.CapacityMode)
				name = _nameWh;
		}

		public override string ToString() => Value.ToString("0.000");
	}
}
