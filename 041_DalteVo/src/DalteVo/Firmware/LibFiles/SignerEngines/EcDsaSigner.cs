/*
 * Provides ECDSA signing over a named curve with BouncyCastle, and subclasses choose the signature
 * algorithm and the curve. The constructor resolves the curve's domain parameters once.
 * GenerateKey creates a key pair and stores both halves as PEM text in the bootloader parameters,
 * and LoadKeys generates keys only when either PEM string is missing. Signing and verifying parse
 * the stored PEM key, or a caller-supplied ASCII PEM override, on every call before running the
 * algorithm over the data.
 */
using System;
using System.IO;
using System.Text;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.EC;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace DalteVo.Firmware.LibFiles.SignerEngines
{
    public abstract class EcDsaSigner : ISigner
    {
        public string Name => $"ECDSA({CurveName} : {SignAlgorithm})";

        public string CurveName { get; }

        public string SignAlgorithm { get; }

        /// <summary>
        /// BouncyCastle reports the field size in bits, so brainpoolP224r1 gives 224.
        /// </summary>
        public int MaximumSignatureLength => _ecParam.Curve.FieldSize;


        private readonly ECDomainParameters _ecParam;

        protected EcDsaSigner(string algorithm, string curveName)
        {
            SignAlgorithm = algorithm;
            CurveName = curveName;
            // The standard X9 named-curve table is tried first, then BouncyCastle's custom curves.
            // A name found in neither leaves ecP null, and the next line throws.
            var ecP = ECNamedCurveTable.GetByName(curveName) ?? CustomNamedCurves.GetByName(curveName);
            _ecParam = new ECDomainParameters(ecP.Curve, ecP.G, ecP.N, ecP.H, ecP.GetSeed());

        }

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            ECKeyPairGenerator kpg = new ECKeyPairGenerator("ECDSA");
            // SecureRandom supplies the randomness for the private scalar.
            SecureRandom rnd = new SecureRandom();

            kpg.Init(new ECKeyGenerationParameters(_ecParam, rnd));
            AsymmetricCipherKeyPair ackp = kpg.GenerateKeyPair();

            using (StringWriter tw = new StringWriter())
            {
                PemWriter pw = new PemWriter(tw);
                // Only the private key object is written here; GetPrivateKey reads this text back
                // and accepts it only when the PEM reader returns a key pair.
                pw.WriteObject(ackp.Private);
                keys.PrivateKey = tw.ToString();
            }
            using (StringWriter tw = new StringWriter())
            {
                PemWriter pw = new PemWriter(tw);
                pw.WriteObject(ackp.Public);
                keys.PublicKey = tw.ToString();
            }
        }

        public bool LoadKeys(SecureBootloaderParameters keys)
        {
            // Both strings are checked, so a half-filled set is replaced by a fresh pair. The
            // return value tells the caller whether new keys were generated.
            if (!keys.PrivateKey.IsSet() || !keys.PublicKey.IsSet())
            {
                GenerateKey(keys);
                return true;
            }

            return false;
        }

        public byte[] SignDeviceSignature(byte[] data, IProgrammingParameters keys, byte[] customKey = null)
        {
            // When customKey is given, it replaces the stored PEM and is decoded as ASCII text.
            ECPrivateKeyParameters k = GetPrivateKey(keys, customKey);

            var sig = SignerUtilities.GetSigner(SignAlgorithm);
            sig.Init(true, k);
            sig.BlockUpdate(data, 0, data.Length);
            // For SHA1withECDSA, BouncyCastle returns the DER-encoded (r, s) pair, so the length
            // can differ slightly between signatures.
            return sig.GenerateSignature();
        }

        public bool VerifyDeviceSignature(byte[] data, byte[] signature, IProgrammingParameters keys, byte[] customKey = null)
        {
            ECPublicKeyParameters pbk = GetPublicKey(keys, customKey);

            var sig = SignerUtilities.GetSigner(SignAlgorithm);
            sig.Init(false, pbk);
            sig.BlockUpdate(data, 0, data.Length);
            return sig.VerifySignature(signature);
        }

        #region Load Keys

        public ECPublicKeyParameters GetPublicKey(IProgrammingParameters keys, byte[] customKey)
        {
            string pbk = keys.PublicKey;
            if (customKey != null)
            {
                pbk = Encoding.ASCII.GetString(customKey);
            }

            using (var tr = new StringReader(pbk))
            {
                PemReader pr = new PemReader(tr);
                // Any other PEM object, or none at all, falls through to the ArgumentException
                // below.
                if (pr.ReadObject() is ECPublicKeyParameters publicKey)
                {
                    return publicKey;
                }
            }

            throw  new ArgumentException("Can't parse the public key file", nameof(keys));
        }

        public ECPrivateKeyParameters GetPrivateKey(IProgrammingParameters keys, byte[] customKey)
        {
            string privateKey = keys.PrivateKey;
            if (customKey != null)
            {
                privateKey = Encoding.ASCII.GetString(customKey);
            }
            using (var tr = new StringReader(privateKey))
            {
                PemReader pr = new PemReader(tr);
                if (pr.ReadObject() is AsymmetricCipherKeyPair keyPair)
                {
                    // Only the private half of the pair is returned; the as-cast yields null if
                    // that half is not an EC key.
                    return keyPair.Private as ECPrivateKeyParameters;
                }
            }

            throw new ArgumentException("Can't parse the private key file", nameof(keys));
        }

        #endregion
    }
}
