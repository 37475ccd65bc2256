using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A signed SBS word, low byte first.
	/// </summary>
	[Serializable]
	public class Int16Register : BmsRegister<short>
	{
		public Int16Register(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override short _TryParse(byte[] data) => data.ToShort();

		public override string ToString() => Value.ToString("0");
	}
}
