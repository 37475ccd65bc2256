/*
 * Extension shortcuts between integer types and byte arrays, built on BitConverter, so multi-byte
 * values use the machine's byte order as reported by BitConverter.IsLittleEndian. Every reader
 * starts at index 0 and ignores extra bytes. It throws ArgumentException when the array is shorter
 * than the type.
 */
using System;
using System.Text;

namespace BelnoRo.Core
{
    public static class BitConverterExtensions
    {
        public static byte[] ToBytes(this byte data) => new[] { data };

        /// <summary>
        /// The cast keeps only the low 8 bits of the UTF-16 code unit, so U+0141 becomes 0x41.
        /// </summary>
        public static byte[] ToBytes(this char data) => new[] { (byte)data };

        public static byte[] ToBytes(this short data) => BitConverter.GetBytes(data);

        public static short ToShort(this byte[] data) => BitConverter.ToInt16(data, 0);

        public static byte[] ToBytes(this ushort data) => BitConverter.GetBytes(data);

        public static ushort ToUshort(this byte[] data) => BitConverter.ToUInt16(data, 0);

        public static byte[] ToBytes(this int data) => BitConverter.GetBytes(data);

        public static int ToInt(this byte[] data) => BitConverter.ToInt32(data, 0);

        public static byte[] ToBytes(this uint data) => BitConverter.GetBytes(data);

        public static uint ToUint(this byte[] data) => BitConverter.ToUInt32(data, 0);

        public static byte[] ToBytes(this long data) => BitConverter.GetBytes(data);

        public static long ToLong(this byte[] data) => BitConverter.ToInt64(data, 0);

        public static byte[] ToBytes(this ulong data) => BitConverter.GetBytes(data);

        public static ulong ToUlong(this byte[] data) => BitConverter.ToUInt64(data, 0);
    }
}
