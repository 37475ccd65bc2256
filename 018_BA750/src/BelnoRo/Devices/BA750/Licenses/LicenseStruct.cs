/*
 * Holds the table of licence profiles a device can carry and works out which one a device has from
 * the challenge it reports. Each profile holds a feature mask, a 40-byte ASCII name, and current
 * and power limits. CalculateLicense hashes each profile's serialized bytes together with the
 * device serial and compares the result with the challenge text. When nothing matches, it falls
 * back to a fixed entry. The struct's sequential, 1-byte-packed layout defines those serialized
 * bytes, so changing field order or sizes changes every expected response.
 */
using System;
using BelnoRo.Core;
using System.Runtime.InteropServices;
using System.Text;
using BelnoRo.Core.Devices;
using System.Security.Cryptography;

namespace BelnoRo.Devices.BA750.Licenses
{
	/// <summary>
	/// Packed with no padding: 4 + 40 + 4 × 2 = 52 bytes per profile.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct LicenseStruct
	{
		internal   uint   _specialFeatures;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
		internal   byte[] _name;
		internal   ushort _continuesCurrent;
		internal   ushort _peakCurrent;
		internal   ushort _continuesPower;
		internal   ushort _peakPower;
		/// <summary>
		/// Static, so it is not part of the serialized bytes; it prefixes every computed response.
		/// </summary>
		internal static readonly string LicenseType = "01";

		internal LicenseStruct(string name, FeatureCodes features, ushort constCurrent, ushort peakCurrent, ushort constPower, ushort peakPower)
			: this(name, (uint)features, constCurrent, peakCurrent, constPower, peakPower)
		{
		}

		internal LicenseStruct(string name, uint features, ushort constCurrent, ushort peakCurrent, ushort constPower, ushort peakPower)
		{
			_specialFeatures  = features;
			_name = new byte[40];
			_continuesCurrent = constCurrent;
			_peakCurrent      = peakCurrent;
			_continuesPower   = constPower;
			_peakPower        = peakPower;
			// copy name, make sure the name will fit into byte buffer
			int length = name.Length > _name.Length ? _name.Length : name.Length;
			System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(name.ToCharArray()), 0, _name, 0, length);
		}

		internal FeatureCodes FeatureCodes
		{
			get
			{
				return (FeatureCodes)_specialFeatures;
			}
		}

		internal static bool CalculateLicense(byte[] chall, string serial, ref LicenseStruct license)
		{
			bool licenseFound = false;
			// Upper-case "X2" here and on the hash below matters, because the final comparison is
			// an exact, case-sensitive string match.
			string challenge = chall.ToAsciiArray("", "X2");
			foreach (var lic in Licenses)
			{
				var    licDate    = Utils.StructureToByteArray(lic);
				// The licence bytes use the lower-case "x2" format, and the serial is placed in
				// front before ASCII encoding and hashing.
				string licInfo    = licDate.ToAsciiArray("", "x2");
				string licInfoSN  = serial + licInfo;
				byte[] licInfoSNBytes = new byte[licInfoSN.Length];
				System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(licInfoSN.ToCharArray()), 0, licInfoSNBytes, 0, licInfoSNBytes.Length);
				var    provider   = SHA256.Create();
				byte[] hash       = provider.ComputeHash(licInfoSNBytes);
				// The expected response is "01" followed by the upper-case form of the 32-byte
				// SHA-256 digest.
				string response   = LicenseType + hash.ToAsciiArray("", "X2");

				// The loop does not stop at a match, so if several profiles matched, the last one
				// in the table would be kept.
				if (response == challenge)
				{
					license      = lic;
					licenseFound = true;
				}
			}

			if (!licenseFound)
			{
				// With no match the caller still receives a usable profile, the entry at
				// FallbackLicenseIndex, while the false return says none was matched.
				license = FallbackLicense;
			}

			return licenseFound;
		}


		/// <summary>
		/// Positions in Licenses, so reordering the table changes which profile these refer to.
		/// </summary>
		private static readonly int FallbackLicenseIndex = 7;
		private static readonly int HighestLicenseIndex = 5;
		internal static LicenseStruct FallbackLicense => Licenses[FallbackLicenseIndex];
		internal static LicenseStruct HighestLicense => Licenses[HighestLicenseIndex];

		/// <summary>
		/// Each entry's bytes feed the hash in CalculateLicense, so editing a name or limit changes
		/// the response that entry accepts.
		/// </summary>
		internal static LicenseStruct[] Licenses =
		{
			// name, features, MaxContinuesCurrent (A), MaxPeakCurrent (A), ContinuesPower (W), PeakPower (W)
			new LicenseStruct("Pedelec",       FeatureCodes.None,          16, 30, ( 1* 400),             600),
			new LicenseStruct("S-Pedelec",     FeatureCodes.None,          16, 30, ( 1* 500),             750),
			new LicenseStruct("S-Pedelec 900", FeatureCodes.None,          16, 30, ( 1* 600),             900),
			new LicenseStruct("BA600",         FeatureCodes.None,          16, 30, ( 1* 400),             600),
			new LicenseStruct("BA750",         FeatureCodes.None,          16, 30, ( 1* 500),             750),
			new LicenseStruct("BA900",         FeatureCodes.None,          16, 30, ( 1* 600),             900),
			new LicenseStruct("BA450/1",       FeatureCodes.SingleChannel, 7,  13, ( 1* 250),             450),
			new LicenseStruct("BA450/2",       FeatureCodes.None,          7,  13, ( 1* 250),             450),
			new LicenseStruct("BA650",         FeatureCodes.None,          16, 24, ( 1* 350),             650),
			new LicenseStruct("BA900",         FeatureCodes.None,          16, 24, ( 1* 600),             900),
		};
	}

	internal static class LicenseStructureExtensions
	{
		internal static double GetMultiplier(this LicenseStruct pthis)
		{
			// Only profiles with 250 W continuous power, the two BA450 entries in the table, get
			// the 1.3 factor; all others get 1.0.
			if (pthis._continuesPower != 250)
			{
				return 1.0;
			}
			return 1.3;
		}
	}
}
