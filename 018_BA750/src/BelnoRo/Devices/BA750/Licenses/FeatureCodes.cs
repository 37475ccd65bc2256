using System;

namespace BelnoRo.Devices.BA750.Licenses
{
	/// <summary>
	/// Features a licence entry grants; the value is packed into LicenseStruct and hashed with it,
	/// so the numbers must not change. SingleChannel leaves the device one channel.
	/// </summary>
	[Flags]
	internal enum FeatureCodes : uint
	{
		None          = 0x00,
		SingleChannel = 0x01,
	}
}
