/*
 * Computes a 16-bit additive checksum over a firmware image, optionally seeded by summing a key
 * first, while skipping the checksum's own two bytes at the patch address.
 */
using System.Linq;

namespace DalteVo.Firmware.LibFiles.HashEngines
{
    /// <summary>
    /// The 16bit checksum hash engine
    /// </summary>
    public class HashChecksum16 : IHash
    {
        public uint CheckSum { get; private set; } = 0xFFFF;

        private const int ChecksumKeyLength = 4;

        public void Init()
        {
        }

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            keys.ApplicationChecksumKey = Utils.GenerateRandomDataBlock(ChecksumKeyLength);
            keys.BootloaderChecksumKey = Utils.GenerateRandomDataBlock(ChecksumKeyLength);
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key = null)
        {
            // With no length given, only the bytes before the patch address are hashed, because
            // patchAddress is used as the length.
            return CalculateHash(dataBuffer, patchAddress, key, patchAddress);
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key, uint length)
        {
            ushort chsum = 0;
            if (key != null)
                chsum = (ushort) key.Aggregate((ushort) 0, (current, t) => (ushort) (current + t));

            // Indexes patchAddress and patchAddress+1 are skipped (Length is 2), and the ushort
            // casts make each addition wrap modulo 65536. Example: key {1,2} and data
            // {0x10,0xFF,0xAA,0xBB} with patch 2 and length 4 give 3 + 0x10F = 0x112.
            chsum += (ushort) dataBuffer.Take((int) length).Where((t, idx) => idx < patchAddress || idx >= patchAddress + Length)
                .Aggregate((ushort) 0, (current, t) => (ushort) (current + t));

            CheckSum = chsum;
            // The result is returned low byte first, so 0x112 becomes {0x12, 0x01}.
            return new[] {(byte) (chsum%256), (byte) (chsum/256)};
        }

        public override string ToString()
        {
            return "16bit Sum";
        }

        public string Name => "sum16";
        public uint Length => 2;
    }
}
