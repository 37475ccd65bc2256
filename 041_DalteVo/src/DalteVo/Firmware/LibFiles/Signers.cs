using System;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.SignerEngines;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// The signer of an authentication method, or of an ECDSA curve name.
	/// </summary>
	public static class Signers
	{
		public static ISigner GetSigner(AuthMethod method)
		{
			switch (method)
			{
				case AuthMethod.None:
					return new NullSigner();
				case AuthMethod.Sha1Hmac:
					return new Sha1HmacSigner();
				case AuthMethod.EcDsa:
					return new EcDsaBrainpoolP224R1Signer();
				default:
					throw new NotSupportedException("No signer for " + method);
			}
		}

		/// <summary>
		/// Takes an AuthMethod name ("Sha1Hmac") or a curve name ("brainpoolP224r1").
		/// </summary>
		public static ISigner GetSigner(string name)
		{
			if (Enum.TryParse(name, out AuthMethod method))
				return GetSigner(method);
			EcDsaSigner ecDsa = new EcDsaBrainpoolP224R1Signer();
			if (string.Equals(name, ecDsa.CurveName, StringComparison.OrdinalIgnoreCase))
				return ecDsa;
			throw new NotSupportedException("No signer for " + name);
		}
	}
}
