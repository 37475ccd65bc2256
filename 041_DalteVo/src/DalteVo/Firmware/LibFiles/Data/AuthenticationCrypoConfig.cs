/*
 * Enumerations and a packed struct describe a bootloader's security setup: feature bits and status
 * flags, how secrets are exchanged, how the device authenticates, encrypts updates and checksums
 * its image, and which elliptic curves it uses.
 */
using System.Runtime.InteropServices;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.Data
{
	/// <summary>
	/// Feat values use the low byte and Flag values the high byte, one bit each, so they can be
	/// OR-ed into one 16-bit word.
	/// </summary>
	public enum FeatureCodes : ushort
	{
		FeatAuthentication = 0x0001,
		FeatChecksumValidation = 0x0002,
		FeatEncryption = 0x0004,
		FeatWriteEeprom = 0x0008,
		FeatTrueEeprom = 0x0010,
		FeatUnlocking = 0x0020,
		FeatTwoPassSecret = 0x0040,

		FlagAuthenticated = 0x0100,
		FlagValidApplicationCRC = 0x200,
		FlagValidBootloaderCRC = 0x0400,
		FlagValidDataCRCs = 0x0800,
		FlagSecretRequired = 0x1000,
		FlagLocked = 0x2000
	}

	public enum SecurityMethod : byte
	{
		SecretMethodUnsecured = 0,
		SecretMethodSharedSecret = 1,
		SecretMethodSessionOptional = 2,
		SecretMethodSessionRequired = 3
	}

	public enum SecurityConfigured : byte
	{
		SecretStateConfigured = 0,
		SecretStateRequired = 0xff,
	}

	public enum AuthMethod : byte
	{
		None = 0,
		TeabSecret = 1,
		Sha1Hmac = 2,
		EcDsa = 3
        
    }

	public enum BlockCipherMode : byte
	{
		None = 0,
		FenretoTeabV1 = 1,
		FenretoTeabV2 = 2,
		SecBlTeab = 3,
		Aes = 4,
	}

	public enum ChecksumRoutine : byte
	{
		None = 0,
		Checksum16 = 1,
		Fletcher = 2,
		StmCrc32 = 3
	}

	public enum EcCurveFamily : byte
	{
		None = 0,
		SectK1 = 1,
		SectR1 = 2,
		SectR2 = 3,
		SecpK1 = 4,
		SecpR1 = 5,
		SecpR2 = 6,
		BrainpoolPR1 = 7,
		X25519 = 8,
		X448 = 9
	}

	/// <summary>
	/// Pack = 1 lays the fields out in declaration order with no padding: a 4-byte uint, then
	/// fourteen 1-byte fields, 18 bytes in all, since every enum used here is byte-based.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AuthenticationCryptoConfig
	{
		public uint CryptoFunctionPointer;
		public byte ImplementationVersion;
		public SecurityMethod SecretExchangeMethod;
		public AuthMethod InternAuthMethod;
		public AuthMethod ExternAuthMethod;
		public AuthMethod UnlockMethod;
		public BlockCipherMode FirmwareUpdateMethod;
		public byte RandomDataSize;
		public byte HmacKeySize;
		public byte AuthDigestSize;
		public ChecksumRoutine ChecksumRoutine;
		public EcCurveFamily EcDhCurveFamily;
		public byte EcDhCurveSize;
		public EcCurveFamily EcDsaCurveFamily;
		public byte EcDsaCurveSize;
	}

}
