/*
 * Digest contract: MAC, keyed HMAC, HMAC check against a signature, and digest size.
 */
namespace DalteVo.Firmware.LibFiles.Crypto
{
	public interface IDigestAlgorithm
	{
		byte[] CalcMac(byte[] data);

		byte[] CalcHmac(byte[] data, byte[] key);

		bool ValidateHmac(byte[] data, byte[] key, byte[] signature);

		int DigestSize { get; }
	}
}
