using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A word in mV, held in V as the pack voltage of the chip in use (EvvaVex.ScaleVoltage with
	/// the BMS version read at the start).
	/// </summary>
	[Serializable]
	public class VoltageRegister : BmsRegister<double>
	{
		public VoltageRegister(EvvaVex dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override double _TryParse(byte[] data)
		{
			var bms = (EvvaVex)Parent;
			return bms.ScaleVoltage(data.ToUshort() / 1000.0, bms.Protocol.ToString());
		}

		public override string ToString() => Value.ToString("0.000");
	}
}
