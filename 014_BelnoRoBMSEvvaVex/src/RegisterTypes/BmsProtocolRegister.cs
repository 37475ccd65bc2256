using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// The BMS version word: the high byte the major, the low byte the minor version, shown as
	/// "4.9" (the form EvvaVex.ScaleVoltage parses).
	/// </summary>
	[Serializable]
	public class BmsProtocolRegister : UInt16Register
	{
		public BmsProtocolRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.BmsVersion, mode, name) { }

		public override string ToString() => string.Format("{0}.{1}", Value >> 8, Value & 0xFF);
	}
}
