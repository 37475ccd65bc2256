using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// A word shown as four hex digits, so each bit stays readable.
	/// </summary>
	[Serializable]
	public class FlagRegister : UInt16Register
	{
		public FlagRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override string ToString() => string.Format("0x{0:X4}", Value);
	}
}
