namespace Org.BouncyCastle.Bcpg
{
	public enum RevocationReasonTag
		: byte
	{
		/// <summary>
		/// Fixed reason codes stored as a byte. UserNoLongerValid is 0x20, not the next in
		/// sequence.
		/// </summary>
		NoReason = 0,
		/// <summary>Key has been superseded</summary>
		KeySuperseded = 1,
		/// <summary>Key material has been compromised</summary>
		KeyCompromised = 2,
		/// <summary>Key is retired and no longer used</summary>
		KeyRetired = 3,
		UserNoLongerValid = 0x20
	}
}
