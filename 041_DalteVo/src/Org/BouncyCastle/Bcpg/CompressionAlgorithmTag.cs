namespace Org.BouncyCastle.Bcpg
{
	/**
	 * basic tags for compression algorithms
	 */
	public enum CompressionAlgorithmTag : int
	{
		Uncompressed	= 0,	// faked, internal only
		/// <summary>
		/// The numeric values are OpenPGP compression identifiers and must not change.
		/// </summary>
		Zip				= 1,
		ZLib			= 2,
		BZip2			= 3
	}
}
