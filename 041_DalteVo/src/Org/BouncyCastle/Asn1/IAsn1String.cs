namespace Org.BouncyCastle.Asn1
{
    /**
    * Asn1 string interface. All string objects implement this.
    */
    public interface IAsn1String
    {
        /**
        * return the string in the object.
        *
        * @return the string in the object.
        **/
        string GetString();
    }
}
