using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Checks that a module is strong-named with the key of the assembly that loads it: the module
    /// must carry a public key, that key must be the caller's, and the strong-name signature in the
    /// file must verify against it.
    /// </summary>
    public static class PluginValidator
    {
        public static IPluginValidation ValidPlugin(Assembly calling, Assembly checkedAssembly)
        {
            var key = checkedAssembly.GetName().GetPublicKey();
            var callingKey = calling.GetName().GetPublicKey();
            var signed = key != null && key.Length > 0;
            return new PluginValidation(
                signed,
                signed && SignatureVerifies(checkedAssembly.Location, key),
                signed && callingKey != null && key.SequenceEqual(callingKey));
        }

        private sealed class PluginValidation : IPluginValidation
        {
            public PluginValidation(bool isSigned, bool properlySigned, bool hasPublicKey)
            {
                IsSigned = isSigned;
                ProperlySigned = properlySigned;
                HasPublicKey = hasPublicKey;
            }

            public bool IsSigned { get; }
            public bool ProperlySigned { get; }
            public bool HasPublicKey { get; }
            public bool Valid => IsSigned && ProperlySigned && HasPublicKey;
        }

        /// <summary>
        /// Recomputes the strong-name hash of the file (headers up to the section table with the
        /// checksum and the certificate directory zeroed, then every section without the signature
        /// blob) and checks the RSA signature stored in the file with the public key.
        /// </summary>
        private static bool SignatureVerifies(string path, byte[] publicKey)
        {
            try
            {
                var file = File.ReadAllBytes(path);
                int pe = BitConverter.ToInt32(file, 0x3C);
                int sections = BitConverter.ToUInt16(file, pe + 6);
                int optional = pe + 24;
                int directories = optional + (BitConverter.ToUInt16(file, optional) == 0x20B ? 112 : 96);
                int sectionTable = optional + BitConverter.ToUInt16(file, pe + 20);

                int ToOffset(int rva)
                {
                    for (int s = sectionTable; s < sectionTable + sections * 40; s += 40)
                    {
                        int va = BitConverter.ToInt32(file, s + 12);
                        if (rva >= va && rva < va + BitConverter.ToInt32(file, s + 16))
                            return rva - va + BitConverter.ToInt32(file, s + 20);
                    }
                    throw new BadImageFormatException("RVA outside the sections", path);
                }

                int cli = ToOffset(BitConverter.ToInt32(file, directories + 14 * 8));
                int signature = ToOffset(BitConverter.ToInt32(file, cli + 32));
                int signatureSize = BitConverter.ToInt32(file, cli + 36);

                var headers = file.Take(sectionTable + sections * 40).ToArray();
                Array.Clear(headers, optional + 64, 4);
                Array.Clear(headers, directories + 4 * 8, 8);

                using (var hash = CreateHash(BitConverter.ToInt32(publicKey, 4)))
                {
                    hash.TransformBlock(headers, 0, headers.Length, null, 0);
                    for (int s = sectionTable; s < sectionTable + sections * 40; s += 40)
                    {
                        int start = BitConverter.ToInt32(file, s + 20);
                        int end = start + BitConverter.ToInt32(file, s + 16);
                        if (signature >= start && signature < end)
                        {
                            hash.TransformBlock(file, start, signature - start, null, 0);
                            start = signature + signatureSize;
                        }
                        hash.TransformBlock(file, start, end - start, null, 0);
                    }
                    hash.TransformFinalBlock(file, 0, 0);

                    // the key follows a 12-byte header as a CAPI PUBLICKEYBLOB: type 6, "RSA1", bit
                    // length, exponent, then the modulus in little-endian order
                    int bits = BitConverter.ToInt32(publicKey, 24);
                    if (publicKey[12] != 0x06 || BitConverter.ToInt32(publicKey, 20) != 0x31415352 || publicKey.Length < 32 + bits / 8)
                        return false;
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.ImportParameters(new RSAParameters
                        {
                            Exponent = Enumerable.Reverse(BitConverter.GetBytes(BitConverter.ToInt32(publicKey, 28))).SkipWhile(b => b == 0).ToArray(),
                            Modulus = publicKey.Skip(32).Take(bits / 8).Reverse().ToArray()
                        });
                        var signatureBytes = file.Skip(signature).Take(signatureSize).Reverse().ToArray();
                        return rsa.VerifyHash(hash.Hash, CryptoConfig.MapNameToOID(HashName(BitConverter.ToInt32(publicKey, 4))), signatureBytes);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is CryptographicException
                                      || e is BadImageFormatException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static string HashName(int algorithmId)
        {
            switch (algorithmId)
            {
                case 0x800C: return "SHA256";
                case 0x800D: return "SHA384";
                case 0x800E: return "SHA512";
                default: return "SHA1";
            }
        }

        private static HashAlgorithm CreateHash(int algorithmId) => HashAlgorithm.Create(HashName(algorithmId));
    }
}
