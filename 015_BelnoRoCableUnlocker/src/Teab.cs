using System;
using System.Linq;
using System.Text;

namespace BelnoRo.CableUnlocker
{
    internal class Teab
    {
        private const UInt32 Delta = 0x9e3779b9;
        private const UInt32 Mask = 0xF;
        private const UInt32 Rotation = 33;

        private static UInt32[] ByteToUintArray(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if ((data.Length % 4) != 0)
            {
                throw new ArgumentException("The given byte array must contain a multiple of 4 bytes", nameof(data));
            }
            UInt32[] retVal = new UInt32[data.Length / 4];

            for (int index = 0; index < retVal.Length; ++index)
            {
                retVal[index] = BitConverter.ToUInt32(data, index * 4);
            }
            return retVal;
        }

        internal static byte[] Encode(byte[] data, byte[] key)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if ((key.Length / data.Length) < 2)
            {
                throw new ArgumentException("The key must have double the size of the data");
            }
            return TeabEncode(ByteToUintArray(data), data.Length / 4, ByteToUintArray(key)).SelectMany(BitConverter.GetBytes).ToArray();
        }

        internal static byte[] Decode(byte[] data, byte[] key)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if ((key.Length / data.Length) < 2)
            {
                throw new ArgumentException("The key must have double the size of the data");
            }
            return TeabEncode(ByteToUintArray(data), -data.Length / 4, ByteToUintArray(key)).SelectMany(BitConverter.GetBytes).ToArray();
        }

        private static UInt32[] TeabEncode(UInt32[] msg, int length, UInt32[] key)
        {
            UInt32 y;
            UInt32 z;
            UInt32 rounds;

            if (length > 0)
            {
                /* Coding Part */

                z = msg[length - 1];
                UInt64 sum = 0;
                rounds = Rotation;
                while (rounds-- > 0)
                {
                    UInt64 keyIndex;
                    UInt32 index;

                    sum = sum + Delta;
                    keyIndex = (sum >> 2) & 0x0000000F;
                    for (index = 0; index < length; index++)
                    {
                        z = msg[index] += ((((z << 4) ^ (z >> 5)) + z) ^ key[(index & Mask) ^ keyIndex] + (UInt32)(sum & 0xFFFFFFFF));
                    }
                }
                return msg;
            }

            /* Decoding Part */
            else if (length < 0)
            {
                length = -length;
                rounds = Rotation;
                UInt32 sum = (UInt32)(rounds * Delta);

                while (rounds-- > 0)
                {
                    UInt64 keyIndex = ((sum >> 2) & 0x0000000F);
                    UInt32 index;

                    for (index = (UInt32)(length - 1); index > 0; index--)
                    {
                        y = msg[index - 1];
                        msg[index] -= ((((y << 4) ^ (y >> 5)) + y) ^ key[(index & Mask) ^ keyIndex] + (UInt32)(sum & 0xFFFFFFFF));
                    }
                    y = msg[length - 1];
                    msg[0] -= ((((y << 4) ^ (y >> 5)) + y) ^ key[(index & Mask) ^ keyIndex] + (UInt32)(sum & 0xFFFFFFFF));
                    sum -= Delta;

                }
                return msg;
            }

            return null;
        }
    }
}
