/*
 * ASN.1 SET parser whose ReadObject reads the elements in turn.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SetParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
