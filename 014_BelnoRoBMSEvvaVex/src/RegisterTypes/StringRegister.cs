using System;
using System.Text;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// An SBS block of text; the SBS response already holds the bytes without their count byte.
	/// </summary>
	[Serializable]
	public class StringRegister : BmsRegister<string>
	{
		public StringRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 32;

		protected override string _TryParse(byte[] data) => Encoding.ASCII.GetString(data).TrimEnd('\0');

		public override string ToString() => Value;
	}
}
