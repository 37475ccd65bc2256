using System;
using System.Linq;
using System.Text;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    class TeabV2
    {

        const UInt32 Delta = 0x9E3779B9;
        /// <summary>
        /// Words are read in the platform byte order BitConverter uses.
        /// </summary>
        static UInt32[] ByteToUintArray(byte[] data)
        {
            if(data == null) { throw new ArgumentNullException("data"); }
            if(data.Length % 4 != 0) { throw new ArgumentException("The given byte array must contain a multiple of 4 bytes", "data"); }

            var output = new UInt32[data.Length / 4];
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = BitConverter.ToUInt32(data, i * 4);
            }

            return output;
        }

        internal static byte[] Encode(byte[] data, byte[] key)
        {
            if (data == null) { throw new ArgumentNullException("data"); }
            if(key == null) { throw new ArgumentNullException("key"); }
            // Integer division, so a 12-byte key with 8 bytes of data gives 1 and is rejected.
            if(key.Length / data.Length < 2) { throw new ArgumentException("The key must have double the size of the data"); }

            var dataDoubleWords = ByteToUintArray(data);
            var keyDoubleWords = ByteToUintArray(key);
            // The data words are transformed in place, then flattened back to bytes.
            return TeabEncode(dataDoubleWords, dataDoubleWords.Length, keyDoubleWords).SelectMany(BitConverter.GetBytes).ToArray();
        }

        internal static byte[] Decode(byte[] data, byte[] key)
        {
            if (data == null) { throw new ArgumentNullException("data"); }
            if (key == null) { throw new ArgumentNullException("key"); }
            if (key.Length / data.Length < 2) { throw new ArgumentException("The key must have double the size of the data"); }

            var dataDoubleWords = ByteToUintArray(data);
            var keyDoubleWords = ByteToUintArray(key);
            // A negative length selects the decoding branch of TeabEncode.
            return TeabEncode(dataDoubleWords, -dataDoubleWords.Length, keyDoubleWords).SelectMany(BitConverter.GetBytes).ToArray();
        }

        internal static UInt32[] TeabEncode(UInt32[] msg, int len, UInt32[] key)
        {
            UInt32 z;
            UInt32 sum = 0;
            UInt32 y;
            if(len > 1)
            {
                UInt32 q;
                UInt32 e;
                unchecked
                {
                    z = msg[len - 1];
                    // Round count shrinks as the block grows; for 2 words it is 6 + 52/2 = 32
                    // rounds, for 4 words 6 + 13 = 19.
                    q = (UInt32)6 + (52 / ((UInt32)len));
                }
                while(q-- > 0)
                {
                    unchecked
                    {
                        sum += Delta;
                        // Selects two bits of sum to vary which of the first four key words each
                        // position uses.
                        e = ((sum >> 2) & 3);
                    }
                    for(y = 0; y < len; y++)
                    {
                        unchecked
                        {
                            // The ref alias writes the updated word back into msg, and z carries
                            // it forward as the previous word for the next step.
                            ref var currentMsg  = ref msg[y];
                            z = currentMsg += ((((z << 4) ^ (z >> 5)) + z) ^ (key[(y & 3) ^ e] + sum));
                        }
                    }
                }
                return msg;
            }
            else if (len < -1)
            {
                unchecked
                {
                    var n = (UInt32)(-len);
                    len = (int)n;
                    UInt32 q = (UInt32)6 + (52 / (n));
                    UInt32 e;
                    // Starts from the sum the encoding side reaches after q rounds, wrapping
                    // modulo 2^32, and counts down by Delta until it hits zero.
                    sum = q * Delta;
                    while (sum != 0)
                    {
                        e = (sum >> 2) & 3;
                        for (y = (UInt32)len - 1; y > 0; y--)
                        {
                            z = msg[y - 1];
                            msg[y] -= ((((z << 4) ^ (z >> 5)) + z) ^ (key[(y & 3) ^ e] + sum));
                        }
                        z = msg[len - 1];
                        msg[0] -= (((z << 4) ^ (z >> 5)) + z) ^ (key[(y & 3) ^ e] + sum);
                        sum -= Delta;
                    }
                }
                return msg;
            }
            // Lengths of -1, 0 and 1 fall through to null.
            return null;
        }

    }
}
