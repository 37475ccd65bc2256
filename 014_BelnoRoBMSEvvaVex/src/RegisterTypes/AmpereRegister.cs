using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A signed word in mA, negative while discharging, held in A as scaled for the chip in use.
	/// </summary>
	[Serializable]
	public class AmpereRegister : BmsRegister<double>
	{
		public AmpereRegister(EvvaVex dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override double _TryParse(byte[] data) => ((EvvaVex)Parent).ScaleAmpere(data.ToShort() / 1000.0);

		public override string ToString() => Value.ToString("0.000");
	}
}
