using System;

namespace BelnoRo.Devices.BA1000.Controller
{
	/// <summary>
	/// The IO bits of a channel in each report (its ChannelBitmask word).
	/// </summary>
	[Flags]
	internal enum ChannelBitmask : ushort
	{
		None = 0x00,
		ButtonPressed = 0x01,
		BoostConverterBusy = 0x02
	}
}
