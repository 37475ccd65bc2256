using System;

namespace BelnoRo.Devices.BA750.Communication
{
	/// <summary>
	/// IO bits of one channel as the channel report carries them.
	/// </summary>
	[Flags]
	internal enum ChannelBitmask
	{
		None                = 0x00,
		ButtonPressed       = 0x01,
		BoostConverterBusy  = 0x02,
		BoostConverterFault = 0x04,
	}
}
