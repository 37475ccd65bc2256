using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	[Serializable]
	public class PercentageRegister : UInt16Register
	{
		public PercentageRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override string ToString() => string.Format("{0} %", Value);
	}
}
