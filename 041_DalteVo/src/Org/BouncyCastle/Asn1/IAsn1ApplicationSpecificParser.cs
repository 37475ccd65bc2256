/*
 * Parser for an ASN.1 application-specific object, read through ReadObject.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1ApplicationSpecificParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
