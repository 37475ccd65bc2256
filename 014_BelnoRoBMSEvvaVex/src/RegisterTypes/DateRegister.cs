using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// An SBS date word: bits 0-4 the day, 5-8 the month, 9-15 the years since 1980.
	/// </summary>
	[Serializable]
	public class DateRegister : BmsRegister<DateTime>
	{
		public DateRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

		public override byte Length => 2;

		protected override DateTime _TryParse(byte[] data)
		{
			var date = data.ToUshort();
			return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F);
		}

		public override string ToString() => Value.ToString("yyyy-MM-dd");
	}
}
