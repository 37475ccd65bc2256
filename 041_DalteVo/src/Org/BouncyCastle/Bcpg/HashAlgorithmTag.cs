namespace Org.BouncyCastle.Bcpg
{
	/// <remarks>Basic tags for hash algorithms.</remarks>
	public enum HashAlgorithmTag
	{
		/// <summary>MD5 - Deprecated.</summary>
		MD5 = 1,
        /// <summary>Sha1.</summary>
		Sha1 = 2,
        /// <summary>RipeMD160.</summary>
        RipeMD160 = 3,
		/// <summary>Reserved - for double-width Sha (experimental).</summary>
		DoubleSha = 4,
		/// <summary>MD2 - Deprecated.</summary>
		MD2 = 5,
		/// <summary>Tiger 192 - Probably Deprecated.</summary>
		Tiger192 = 6,
		/// <summary>Haval 5 pass 160 - Deprecated.</summary>
		Haval5pass160 = 7,
		/// <summary>Sha-256.</summary>
		Sha256 = 8,
		/// <summary>Sha-384.</summary>
		Sha384 = 9,
		/// <summary>Sha-512.</summary>
		Sha512 = 10,
		/// <summary>Sha-224.</summary>
		Sha224 = 11
    }
}
