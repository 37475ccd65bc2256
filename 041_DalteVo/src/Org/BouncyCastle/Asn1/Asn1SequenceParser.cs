/*
 * ASN.1 SEQUENCE parser whose ReadObject reads the elements in turn.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SequenceParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
