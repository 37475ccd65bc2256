namespace Org.BouncyCastle.Bcpg
{
	/// <remarks>Basic interface for a PGP primary key block.</remarks>
	public interface IBcpgKey
	{
		/// <summary>The OpenPGP encoding format for this key.</summary>
		string Format { get; }
	}
}
