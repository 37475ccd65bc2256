namespace Org.BouncyCastle.Bcpg
{
	/// <summary>Basic tags for revocation key classes.</summary>
	public enum RevocationKeyTag
		: byte
	{
		/// <summary>
		/// Single-bit class values in a byte, 0x80 and 0x40.
		/// </summary>
		ClassDefault = 0x80,
		ClassSensitive = 0x40
	}
}
