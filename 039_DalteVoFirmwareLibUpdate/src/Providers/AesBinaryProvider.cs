using System.IO;
using System.Security.Cryptography;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate.Providers
{
    class AesBinaryProvider : BaseProvider
    {
        const int Iterations = 0x830;

        readonly byte[] _salt = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        public AesBinaryProvider(FileInformation fileInfo)
            : base(fileInfo)
        {

        }

        protected override Stream OnOpened(Stream stream, object[] args)
        {
            var rijndaelCipher = new AesManaged();
            rijndaelCipher.BlockSize = rijndaelCipher.LegalBlockSizes[0].MaxSize;
            rijndaelCipher.KeySize = rijndaelCipher.LegalKeySizes[0].MaxSize;
            var password = new Rfc2898DeriveBytes(args[0].ToString(), _salt, Iterations);


            rijndaelCipher.Key = password.GetBytes(rijndaelCipher.KeySize / 8);
            rijndaelCipher.IV = password.GetBytes(rijndaelCipher.BlockSize / 8);


            rijndaelCipher.Mode = CipherMode.CBC;
            var decryptor = rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV);
            return new CryptoStream(stream, decryptor, CryptoStreamMode.Read);
        }

        public override byte[] Read(int length)
        {
            try
            {
                return base.Read(length);
            }
            catch (CryptographicException)
            {
                return new byte[0];
            }
        }
    }
}
