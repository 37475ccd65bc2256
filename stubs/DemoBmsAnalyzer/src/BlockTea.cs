// Stand-in for the block-TEA codecs in the firmware of the devices on the BMS bus: the devices'
// side of the firmware update library's block encryption (006 TeabV2) and of the cable adapter's
// device ID (015 Teab). No device is rebuilt; both codecs are worked out from the project's own.
using System;
using System.Linq;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// Block TEA on little-endian words with a 64-byte key. The firmware update library runs
    /// 6 + 52 / words rounds over the first four key words, the cable adapter 33 rounds over all
    /// sixteen; a block holds at most half as many bytes as the key.
    /// </summary>
    internal static class BlockTea
    {
        private const uint Delta = 0x9E3779B9;

        /// <summary>
        /// The firmware update library's blocks (TeabV2).
        /// </summary>
        internal static byte[] DecodeFirmwareBlock(byte[] data, byte[] key) => Run(data, key, false, 6 + 52 / (uint)(data.Length / 4), 3);

        /// <summary>
        /// The cable adapter's device ID and unlock data.
        /// </summary>
        internal static byte[] EncodeCableBlock(byte[] data, byte[] key) => Run(data, key, true, 33, 15);

        internal static byte[] DecodeCableBlock(byte[] data, byte[] key) => Run(data, key, false, 33, 15);

        private static byte[] Run(byte[] data, byte[] key, bool encode, uint rounds, uint keyMask)
        {
            if (data.Length % 4 != 0 || data.Length < 8 || key.Length < 2 * data.Length)
                throw new ArgumentException("A block is two or more words and at most half the key");
            var v = Words(data);
            var k = Words(key);
            var n = (uint)v.Length;
            unchecked
            {
                uint Mix(uint z, uint p, uint sum) => (((z << 4) ^ (z >> 5)) + z) ^ (k[(p & keyMask) ^ ((sum >> 2) & keyMask)] + sum);
                if (encode)
                {
                    uint sum = 0, z = v[n - 1];
                    for (var round = 0; round < rounds; round++)
                    {
                        sum += Delta;
                        for (uint p = 0; p < n; p++)
                            z = v[p] += Mix(z, p, sum);
                    }
                }
                else
                {
                    for (uint sum = rounds * Delta, round = 0; round < rounds; round++, sum -= Delta)
                    {
                        for (var p = n - 1; p > 0; p--)
                            v[p] -= Mix(v[p - 1], p, sum);
                        v[0] -= Mix(v[n - 1], 0, sum);
                    }
                }
            }
            return v.SelectMany(BitConverter.GetBytes).ToArray();
        }

        private static uint[] Words(byte[] data) => Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToUInt32(data, i * 4)).ToArray();
    }
}
