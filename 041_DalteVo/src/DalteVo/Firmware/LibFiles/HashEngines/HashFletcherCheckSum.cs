/*
 * Computes a two-byte Fletcher-style checksum modulo 255 over a firmware image, feeding an
 * optional key first and skipping the two checksum bytes at the patch address. Init clears the
 * running sums, HashFunc folds in one byte, and ChSumCheck1 and ChSumCheck2 turn the sums into
 * check bytes. CalculateHash calls Init itself, so each call starts fresh.
 */
namespace DalteVo.Firmware.LibFiles.HashEngines
{
    /// <summary>
    /// Fletcher Checksum Implementation
    /// </summary>
    public class HashFletcherCheckSum : IHash
    {
        public uint CheckSum { get; private set; } = 0xFFFF;
        
        private const int ChecksumKeyLength = 4;

        /// <summary>
        /// These running sums are kept in 0..254 by HashFunc and persist until Init is called.
        /// </summary>
        private int _sum1, _sum2;

        public void Init()
        {
            _sum1 = _sum2 = 0;
        }

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            keys.ApplicationChecksumKey = Utils.GenerateRandomDataBlock(ChecksumKeyLength);
            keys.BootloaderChecksumKey = Utils.GenerateRandomDataBlock(ChecksumKeyLength);
        }

        private byte ChSumCheck1()
        {
            // Example: with _sum1 = 1 and _sum2 = 1 this gives 255 - 2 = 253.
            return (byte)(0xff - (_sum1 + _sum2) % 0xff);
        }

        private byte ChSumCheck2()
        {
            // For the same sums (1, 1) this gives 255 - (1 + 255 - 2) % 255 = 255 - 254 = 1.
            return (byte)(0xff - (_sum1 + 0xff - (_sum1 + _sum2) % 0xff) % 0xff);
        }

        private void HashFunc(byte data)
        {
            _sum1 += data;
            // One subtraction is enough: _sum1 is at most 254 and a byte adds at most 255, so 509
            // drops to 254, below 255.
            if (_sum1 >= 0xFF)
            {
                _sum1 -= 0xff;
            }
            _sum2 += _sum1;
            // _sum2 is at most 254 plus _sum1 at most 254, so one subtraction again brings it
            // below 255.
            if (_sum2 >= 0xFF)
            {
                _sum2 -= 0xff;
            }
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key = null)
        {
            return CalculateHash(dataBuffer, patchAddress, key, patchAddress);
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key, uint length)
        {
            Init();
            if (key != null)
            {
                foreach (byte b in key)
                {
                    HashFunc(b);
                }
            }
            for (int i = 0; i < length; i++)
            {
                if (i < patchAddress || i >= (patchAddress + Length))
                {
                    HashFunc(dataBuffer[i]);
                }
            }
            // CheckSum holds check byte 1 in the high byte and check byte 2 in the low byte, while
            // the returned array lists check byte 1 first.
            CheckSum = (uint)(ChSumCheck1() << 8) | ChSumCheck2();
            return new byte[]{ChSumCheck1(), ChSumCheck2()};
        }

        public override string ToString()
        {
            return "Fletcher";
        }
        public string Name => "fletcher";
        public uint Length => 2;
    }
}
