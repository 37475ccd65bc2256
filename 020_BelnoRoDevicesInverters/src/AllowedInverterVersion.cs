using System;

namespace BelnoRo.Devices.Inverters
{
	/// <summary>
	/// Represents the HW/FW/DBG FW information of an inverter.
	/// </summary>
	public class AllowedInverterVersion
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AllowedInverterVersion"/> class.
		/// </summary>
		/// <param name="hwVersion">The hw version.</param>
		/// <param name="fwVersion">The fw version.</param>
		/// <param name="debugFwVersion">The debug fw version.</param>
		public AllowedInverterVersion(Version hwVersion, Version fwVersion, Version debugFwVersion) : this(new[] { hwVersion }, fwVersion, debugFwVersion) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="AllowedInverterVersion" /> class.
		/// </summary>
		/// <param name="hwVersion">The hw version.</param>
		/// <param name="fwVersion">The fw version.</param>
		/// <param name="debugFwVersion">The debug fw version.</param>
		public AllowedInverterVersion(Version[] hwVersion, Version fwVersion, Version debugFwVersion)
		{
			// The hardware array is kept as passed, not copied, so the caller must not change it
			// afterwards.
			HardwareVersion = hwVersion;
			// One firmware and one debug firmware version apply to every hardware version in the
			// array.
			FirmwareVersion = fwVersion;
			DebugFirmwareVersion = debugFwVersion;
		}

		/// <summary>
		/// Gets the hardware version.
		/// </summary>
		/// <value>The hardware version.</value>
		public Version[] HardwareVersion { get; }
		/// <summary>
		/// Gets the firmware version.
		/// </summary>
		/// <value>The firmware version.</value>
		public Version FirmwareVersion { get; }
		/// <summary>
		/// Gets the debug firmware version.
		/// </summary>
		/// <value>The debug firmware version.</value>
		public Version DebugFirmwareVersion { get; }

		/// <summary>
		/// Converts this object to a string.
		/// </summary>
		/// <returns>A <see cref="string"/> representation of this object.</returns>
		public override string ToString()
		{
			return $"Allowed Inverter: hw ({HardwareVersion}) - fw({FirmwareVersion} - dbg({DebugFirmwareVersion}))";
		}
	}
}
