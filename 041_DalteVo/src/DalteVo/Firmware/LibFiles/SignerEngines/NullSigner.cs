/*
 * Acts as a signer that does no cryptography: every signature is 20 zero bytes and every
 * verification succeeds, whatever the data, key or signature.
 */
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.SignerEngines
{
    public class NullSigner : ISigner
    {
        public string Name => "NULL-SIGNER";

        public int MaximumSignatureLength => 20;

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            // The key is 20 zero bytes, the same size as MaximumSignatureLength.
            keys.HmacKey = new byte[20];
        }

        public bool LoadKeys(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            return false;
        }

        public byte[] SignDeviceSignature(byte[] data, IProgrammingParameters keys, byte[] customKey = null)
        {
            return new byte[20];
        }

        public bool VerifyDeviceSignature(byte[] data, byte[] signature, IProgrammingParameters keys, byte[] customKey = null)
        {
            return true;
        }
    }
}
