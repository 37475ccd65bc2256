/*
 * Signs with an HMAC whose digest and key length come from a subclass. Signing and verifying both
 * key the HMAC with customKey when it is given, and otherwise with the parameters'
 * InternalAuthKey, so a signature verifies only under the same choice of key.
 */
using DalteVo.Firmware.LibFiles.Crypto;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.SignerEngines
{
    public abstract class HmacSigner : ISigner
    {
        public string Name { get; }

        public int KeyLength { get; }
        /// <summary>
        /// The signature length equals the digest size, because an HMAC output is one digest.
        /// </summary>
        public int MaximumSignatureLength => _algorithm.DigestSize;

        private readonly IDigestAlgorithm _algorithm;
        protected HmacSigner(string name, IDigestAlgorithm alg, int keyLength)
        {
            Name = name;
            KeyLength = keyLength;
            _algorithm = alg;
        }

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            // No new key is generated here; HmacKey is set to the existing InternalAuthKey.
            keys.HmacKey = keys.InternalAuthKey;
        }

        public bool LoadKeys(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            // Always reports that no keys were generated.
            return false;
        }
        
        public byte[] SignDeviceSignature(byte[] data, IProgrammingParameters keys, byte[] customKey = null)
        {
            var k= customKey ?? keys.InternalAuthKey;
            return _algorithm.CalcHmac(data, k);
        }

        public bool VerifyDeviceSignature(byte[] data, byte[] signature, IProgrammingParameters keys, byte[] customKey = null)
        {
            var k = customKey ?? keys.InternalAuthKey;
            return _algorithm.ValidateHmac(data, k, signature);
        }
    }
}
