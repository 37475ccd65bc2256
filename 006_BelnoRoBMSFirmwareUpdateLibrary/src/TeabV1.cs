using System;
using System.Linq;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    /// <summary>
    /// Tiny encryption algorithm block cypher version 1.
    /// </summary>
    /// <remarks>
    /// TEAB simplified block implementation for byte arrays.
    /// </remarks>
    class TeabV1
    {
        #region Constants
        /// <summary>
        /// Delta-constant.
        /// </summary>
        const uint Delta = 0x9E3779B9;
        /// <summary>
        /// Key words are indexed by (q &amp; Mask) ^ e with e also masked, giving indexes 0 to 15,
        /// so the key needs at least 16 words (64 bytes).
        /// </summary>
        const uint Mask  = 0x0F;
        /// <summary>
        /// Both directions must use the same round count, since decoding starts its sum at Rotation
        /// times Delta.
        /// </summary>
        const uint Rotation = 33;
        #endregion

        /// <summary>
        /// Converts a given byte array into a uint array.
        /// </summary>
        /// <param name="data">The data to convert.</param>
        /// <returns>The data as uint array.</returns>
        /// <exception cref="ArgumentNullException">data</exception>
        /// <exception cref="ArgumentException">The given byte array must contain a multiple of 4 bytes; data</exception>
        static uint[] ByteToUintArray(byte[] data)
        {
            if (data == null)  throw new ArgumentNullException("data");
            // BitConverter uses machine byte order, little-endian on Windows, so the same order
            // must hold on the device side.
            if (data.Length % 4 != 0)  throw new ArgumentException("The given byte array must contain a multiple of 4 bytes", "data");

            var ret = new uint[data.Length / 4];
            for (var i = 0; i < ret.Length; i++)
                ret[i] = BitConverter.ToUInt32(data, i * 4);

            return ret;
        }

        /// <summary>
        /// Encodes a given byte array with the given
        /// key byte array.
        /// </summary>
        /// <param name="data">The message to encode.</param>
        /// <param name="key">The key to encode with.</param>
        /// <returns>The encoded message.</returns>
        /// <exception cref="ArgumentNullException">
        /// data
        /// or
        /// key
        /// </exception>
        /// <exception cref="ArgumentException">This key must be double the size of the data</exception>
        internal static byte[] Encode(byte[] data, byte[] key)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (key == null)  throw new ArgumentNullException("key");
            // Integer division means a 32-byte block with a 64-byte key passes (64/32 = 2). An
            // empty data array throws DivideByZeroException here.
            if (key.Length / data.Length < 2) throw new ArgumentException("The key must have double the size of the data");

            var intData = ByteToUintArray(data);
            var intKey  = ByteToUintArray(key);

            // The input array's words are converted into a new array, so the caller's bytes are
            // not changed.
            return TeabEncode(intData, intData.Length, intKey)
                .SelectMany(BitConverter.GetBytes).ToArray();
        }

        /// <summary>
        /// Decodes a given byte array with the given
        /// key byte array.
        /// </summary>
        /// <param name="data">The message to decode.</param>
        /// <param name="key">The key to decode with.</param>
        /// <returns>The decoded message.</returns>
        /// <exception cref="ArgumentNullException">
        /// data
        /// or
        /// key
        /// </exception>
        /// <exception cref="ArgumentException">This key must be double the size of the data</exception>
        internal static byte[] Decode(byte[] data, byte[] key)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (key == null) throw new ArgumentNullException("key");
            if (key.Length / data.Length < 2) throw new ArgumentException("The key must have double the size of the data");

            var intData = ByteToUintArray(data);
            var intKey  = ByteToUintArray(key);

            // The sign of the length selects the direction: negative decodes.
            return TeabEncode(intData, -intData.Length, intKey)
                .SelectMany(BitConverter.GetBytes).ToArray();
        }

        #region Algorithm
        static uint[] TeabEncode(uint[] msg, int length, uint[] key)
        {
            uint y;
            // sum grows past 32 bits over 33 rounds but only its low 32 bits enter the key term,
            // so the result matches 32-bit arithmetic.
            ulong sum = 0;
            ulong e;
            uint q, k;

            if (length > 0)
            { /* Encode algorithm */
                y = msg[length-1];

                k = Rotation;   /* round counter */
                while (k-- > 0)
                { /* main cycle, 33 rounds */
                    sum += Delta;
                    e    = (sum >> 2) & Mask;
                    q    = 0;

                    /* encode cycle: */
                    for ( ; q < length; q++)
                        y = (msg[q] += ((y << 4 ^ y >> 5) + y) ^ (key[q & Mask ^ e] + (uint)(sum & 0xFFFFFFFF)));
                }
                return msg;
            }

            if (length < 0) /* Decode algorithm */
            {
                length = -length;

                k      = Rotation;
                // The starting sum equals the encoder's final sum, 33 * Delta, so the rounds run
                // in reverse.
                sum    = k * Delta;
                while ( k-- > 0 )
                { /* main Cycle, k is 33 */
                    e = (sum >> 2) & Mask;
                    q = (uint)length-1;

                    /* decode cycle: */
                    for ( ; q > 0; q-- )
                    {
                        y       = msg[q-1];
                        msg[q] -= ((y << 4 ^ y >> 5) + y) ^ (key[q & Mask ^ e] + (uint)(sum & 0xFFFFFFFF));
                    }

                    y         = msg[length-1];
                    // The loop exits with q at 0, so word 0 uses key index e and the last word as
                    // its neighbour, mirroring its first step in encoding.
                    msg[0] -= ((y << 4 ^ y >> 5) + y) ^ (key[q & Mask ^ e] + (uint)(sum & 0xFFFFFFFF));
                    sum    -= Delta;
                }
                return msg;
            }

            // A length of zero returns null instead of the array.
            return null;
        }
        #endregion
    }
}
