using System.Linq;
using System.Security.Cryptography;

namespace DalteVo.Firmware.LibFiles.Crypto
{
	/// <summary>
	/// SHA-1 digest and HMAC-SHA1 over the framework's implementation.
	/// </summary>
	public class SHA1 : IDigestAlgorithm
	{
		public int DigestSize => 20;

		public static byte[] CalculateMac(byte[] data)
		{
			using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
				return sha.ComputeHash(data);
		}

		public byte[] CalcMac(byte[] data)
		{
			return CalculateMac(data);
		}

		public byte[] CalcHmac(byte[] data, byte[] key)
		{
			using (HMACSHA1 hmac = new HMACSHA1(key))
				return hmac.ComputeHash(data);
		}

		public bool ValidateHmac(byte[] data, byte[] key, byte[] signature)
		{
			return signature != null && CalcHmac(data, key).SequenceEqual(signature);
		}
	}
}
