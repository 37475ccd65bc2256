using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A word in 0.1 K, held in °C: 2982 gives 25.05 °C.
	/// </summary>
	[Serializable]
	public class TemperatureRegister : BmsRegister<double>
	{
		public TemperatureRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override double _TryParse(byte[] data) => data.ToUshort() * 0.1 - 273.15;

		public override string ToString() => Value.ToString("0.0");
	}
}
