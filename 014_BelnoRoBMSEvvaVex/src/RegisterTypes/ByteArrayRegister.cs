using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// An SBS block kept as its bytes.
	/// </summary>
	[Serializable]
	public class ByteArrayRegister : BmsRegister<byte[]>
	{
		public ByteArrayRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 32;

		protected override byte[] _TryParse(byte[] data) => data;

		public override string ToString() => BitConverter.ToString(Value);
	}
}
