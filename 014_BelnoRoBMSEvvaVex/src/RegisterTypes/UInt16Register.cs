using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// An SBS word, low byte first.
	/// </summary>
	[Serializable]
	public class UInt16Register : BmsRegister<ushort>
	{
		public UInt16Register(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override ushort _TryParse(byte[] data) => data.ToUshort();

		public override string ToString() => Value.ToString("0");
	}
}
