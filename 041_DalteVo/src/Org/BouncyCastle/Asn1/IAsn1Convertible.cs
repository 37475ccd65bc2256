namespace Org.BouncyCastle.Asn1
{
	/**
	 * Interface for Asn1 convertible objects.
	 */
	public interface IAsn1Convertible
	{
		/**
		* Return this object as an Asn1 encodable.
		*
		* @return an Asn1 encodable of this object's type.
		*/
		Asn1Object ToAsn1Object();
	}
}
