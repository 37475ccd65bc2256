using System;
using System.Linq;

namespace BelnoRo.Devices.Inverters
{
	/// <summary>
	/// Represents version of firmware and which checksums it is expected to have.
	/// </summary>
	public class AllowedFirmwareVersions
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AllowedFirmwareVersions"/> class.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="checksum">The checksum.</param>
		public AllowedFirmwareVersions(Version version, params uint[] checksum)
		{
			// The array is stored as passed, so later changes by the caller to it show up in
			// Checksums.
			Version = version;
			Checksums = checksum;
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <value>The version.</value>
		public Version Version { get; }
		/// <summary>
		/// Gets the checksums.
		/// </summary>
		/// <value>The checksums.</value>
		public uint[] Checksums { get; }

		/// <summary>
		/// Formats current object for output.
		/// </summary>
		/// <returns>A <see cref="string"/> representation of this instance.</returns>
		public override string ToString()
		{
			// Prints only major.minor and each checksum as eight upper-case hex digits, e.g.
			// version 2.7.1 with checksum 0x1A2B gives "Firmware Version: 2.7 (00001A2B)"; no
			// checksums gives "()".
			return "Firmware Version: " + Version.ToString(2) + " (" + string.Join(" - ", Checksums.Select(c => $"{c:X8}")) + ")";
		}
	}
}
