/*
 * Binds HmacSigner to SHA-1 with a 20-byte key length.
 */
using DalteVo.Firmware.LibFiles.Crypto;

namespace DalteVo.Firmware.LibFiles.SignerEngines
{
    public class Sha1HmacSigner : HmacSigner
    {
        public Sha1HmacSigner() : base("SHA1-HMAC", new SHA1(), 20) { }
    }
}
