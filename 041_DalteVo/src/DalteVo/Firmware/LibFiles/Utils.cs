using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// Byte, key and serialisation helpers of the firmware files. Words are little endian.
	/// </summary>
	public static class Utils
	{
		private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

		public static byte[] GenerateRandomDataBlock(int length)
		{
			byte[] data = new byte[length];
			lock (Random)
				Random.GetBytes(data);
			return data;
		}

		public static byte[] ToArray(byte value, int count)
		{
			return Enumerable.Repeat(value, count).ToArray();
		}

		/// <summary>
		/// Exactly length bytes: longer data is cut, shorter data is padded with zeros.
		/// </summary>
		public static byte[] ToArray(this IEnumerable<byte> data, int length)
		{
			return data.Concat(Enumerable.Repeat((byte)0, length)).Take(length).ToArray();
		}

		/// <summary>
		/// Cuts data into blocks of blockSize bytes; the last block holds the rest.
		/// </summary>
		public static IEnumerable<byte[]> SplitBlocks(this byte[] data, int blockSize)
		{
			for (int i = 0; i < data.Length; i += blockSize)
				yield return data.Skip(i).Take(blockSize).ToArray();
		}

		/// <summary>
		/// The bytes as hex pairs joined by separator, e.g. "01:AB"; nullText for null.
		/// </summary>
		public static string ToAsciiString(this byte[] data, string separator, string nullText)
		{
			return data == null ? nullText : string.Join(separator, data.Select(b => b.ToString("X2")));
		}

		/// <summary>
		/// Empty or null marks a key that is not set yet.
		/// </summary>
		public static bool IsSet(this byte[] data)
		{
			return data != null && data.Length > 0;
		}

		public static bool IsSet(this string text)
		{
			return !string.IsNullOrWhiteSpace(text);
		}

		public static byte[] ToByteArray(this uint[] words)
		{
			return words.SelectMany(BitConverter.GetBytes).ToArray();
		}

		public static uint[] ToUIntArray(byte[] data)
		{
			return Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToUInt32(data, i * 4)).ToArray();
		}

		/// <summary>
		/// Derives a key of length bytes from the master key: the HMAC-SHA1 of key[dataOffset..]
		/// (20 bytes) under key[keyOffset..dataOffset].
		/// </summary>
		public static byte[] KDF(byte[] key, int keyOffset, int dataOffset, int length)
		{
			using (HMACSHA1 hmac = new HMACSHA1(key.Skip(keyOffset).Take(dataOffset - keyOffset).ToArray()))
				return hmac.ComputeHash(key.Skip(dataOffset).Take(20).ToArray()).ToArray(length);
		}

		public static string SerializeUtf8<T>(this T value)
		{
			using (MemoryStream stream = new MemoryStream())
			using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
			{
				new XmlSerializer(typeof(T)).Serialize(writer, value);
				writer.Flush();
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T Deserialize<T>(this string xml)
		{
			using (StringReader reader = new StringReader(xml))
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}
}
