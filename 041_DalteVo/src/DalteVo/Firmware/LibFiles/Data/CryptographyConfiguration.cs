using System;
using System.Runtime.InteropServices;

namespace DalteVo.Firmware.LibFiles.Data
{
	/// <summary>
	/// Reads the packed AuthenticationCryptoConfig of a bootloader, from its CryptoConfiguration
	/// section or from the device.
	/// </summary>
	public class CryptographyConfiguration
	{
		private readonly AuthenticationCryptoConfig _config;

		public CryptographyConfiguration(AuthenticationCryptoConfig config)
		{
			_config = config;
		}

		public static CryptographyConfiguration Parse(byte[] data)
		{
			if (data == null || data.Length < Marshal.SizeOf(typeof(AuthenticationCryptoConfig)))
				throw new ArgumentException("Crypto configuration data too short", nameof(data));
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				return new CryptographyConfiguration((AuthenticationCryptoConfig)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(AuthenticationCryptoConfig)));
			}
			finally
			{
				handle.Free();
			}
		}

		public ChecksumRoutine ChecksumRoutine => _config.ChecksumRoutine;

		public BlockCipherMode FirmwareUpdateMethod => _config.FirmwareUpdateMethod;

		public SecurityMethod SecretExchangeMethod => _config.SecretExchangeMethod;

		public AuthMethod InternAuthMethod => _config.InternAuthMethod;

		public AuthMethod ExternAuthMethod => _config.ExternAuthMethod;

		public byte HmacKeySize => _config.HmacKeySize;

		/// <summary>
		/// The curve name of the ECDSA signature as the signers know it, e.g. "brainpoolP224r1":
		/// the curve size is kept in bytes (28 for 224 bits). "None" without a curve.
		/// </summary>
		public string DsaCurveName
		{
			get
			{
				int bits = _config.EcDsaCurveSize * 8;
				switch (_config.EcDsaCurveFamily)
				{
					case EcCurveFamily.SectK1: return $"sect{bits}k1";
					case EcCurveFamily.SectR1: return $"sect{bits}r1";
					case EcCurveFamily.SectR2: return $"sect{bits}r2";
					case EcCurveFamily.SecpK1: return $"secp{bits}k1";
					case EcCurveFamily.SecpR1: return $"secp{bits}r1";
					case EcCurveFamily.SecpR2: return $"secp{bits}r2";
					case EcCurveFamily.BrainpoolPR1: return $"brainpoolP{bits}r1";
					case EcCurveFamily.X25519: return "Curve25519";
					case EcCurveFamily.X448: return "Curve448";
					default: return AuthMethod.None.ToString();
				}
			}
		}

		public string ToStringUserFriendly()
		{
			return $"Implementation:  v{_config.ImplementationVersion}\r\n" +
				   $"Secret exchange: {SecretExchangeMethod}\r\n" +
				   $"Internal auth:   {InternAuthMethod}\r\n" +
				   $"External auth:   {ExternAuthMethod} ({DsaCurveName})\r\n" +
				   $"Unlock:          {_config.UnlockMethod}\r\n" +
				   $"Firmware update: {FirmwareUpdateMethod}\r\n" +
				   $"Checksum:        {ChecksumRoutine}\r\n" +
				   $"HMAC key size:   {HmacKeySize}\r\n" +
				   $"Digest size:     {_config.AuthDigestSize}\r\n" +
				   $"Random size:     {_config.RandomDataSize}";
		}
	}
}
