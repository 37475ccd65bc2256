/*
 * Fixes the ECDSA signer to SHA-1 hashing on the brainpoolP224r1 curve.
 */
namespace DalteVo.Firmware.LibFiles.SignerEngines
{
    public class EcDsaBrainpoolP224R1Signer : EcDsaSigner
    {
        public EcDsaBrainpoolP224R1Signer()
            : base("SHA1withECDSA", "brainpoolP224r1")
        {
        }
    }
}
