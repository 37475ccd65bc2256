using System;

namespace DalteVo.Firmware.LibFiles.HashEngines
{
    /// <summary>
    /// Software model of the STM32 hardware CRC unit. It uses polynomial 0x04C11DB7 and initial
    /// value 0xFFFFFFFF, and feeds 32-bit words MSB-first with no reflection and no final XOR.
    /// </summary>
    public class HashStCRC32 : IHash
    {
        public uint CheckSum { get; private set; } = 0xFFFFFFFF;

        private const int ChecksumKeyLength = 2;

        private const uint InitialCrcValue = 0xFFFFFFFF;
        private const uint Polynome = 0x04C11DB7;
        
        /// <summary>
        /// Bit Mask that is used in the CrcSoftwareFunc for determind, if the
        /// calculated value should be added with the CRC polynome.
        /// </summary>
        private const uint MsbMask = 0x80000000;
        private const int CRCShift = 1;
        private const byte CRCUpper = 32;

        public void Init()
        {
        }

        public void GenerateKey(WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys)
        {
            // Eight bytes, because CalculateHash reads the key as two 32-bit words.
            keys.ApplicationChecksumKey = Utils.GenerateRandomDataBlock(8);
            keys.BootloaderChecksumKey = Utils.GenerateRandomDataBlock(8);
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key = null)
        {
            return CalculateHash(dataBuffer, patchAddress, key, patchAddress);
        }

        public byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key, uint length)
        {
            uint accumulator = InitialCrcValue;

            if (key != null)
            {
                // The key must hold at least 8 bytes, or BitConverter throws.
                accumulator = CrcSoftwareFunc(accumulator, BitConverter.ToUInt32(key, 0), Polynome);
                accumulator = CrcSoftwareFunc(accumulator, BitConverter.ToUInt32(key, 4), Polynome);
            }
            // Works on whole words, so dataBuffer needs i + 4 bytes for every i below length. A
            // word is skipped when its start offset falls between patchAddress and patchAddress +
            // 4.
            for (int i = 0; i < length; i += 4)
            {
                if (i < patchAddress || i >= (patchAddress + Length))
                {
                    // Word byte order follows BitConverter, which is little-endian on usual hosts.
                    UInt32 tmp = BitConverter.ToUInt32(dataBuffer, i);
                    accumulator = CrcSoftwareFunc(accumulator, tmp, Polynome);
                }
            }
            CheckSum = accumulator;
            return BitConverter.GetBytes(accumulator);
        }

        /// <summary>
        /// CRC32 Software implementation
        /// Use STM32 HW crc module as model
        /// </summary>
        /// <param name="initialCrc">initial value of the crc module (32bits)</param>
        /// <param name="inputData">data to be calculated (32bits)</param>
        /// <param name="polynome">polynom. Usually the standard CRC32
        /// polynom but can be changed.
        /// </param>
        /// <returns></returns>
        static private uint CrcSoftwareFunc(uint initialCrc, uint inputData, uint polynome)
        {
            // XORs the whole word in at once and then shifts 32 times, one step per bit.
            uint result = initialCrc ^ inputData;
            for (byte i = 0; i < CRCUpper; ++i)
            {
                if ((result & MsbMask) != 0)
                {
                    result = (result << CRCShift) ^ polynome;
                }
                else
                {
                    result = result << CRCShift;
                }
            }
            return result;
        }

        public override string ToString()
        {
            return "STM32 CRC32";
        }
        public string Name => "stcrc32";
        public uint Length => 4;
    }
}
