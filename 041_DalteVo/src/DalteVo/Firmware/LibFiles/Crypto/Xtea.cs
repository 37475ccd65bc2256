using System.Linq;

namespace DalteVo.Firmware.LibFiles.Crypto
{
	/// <summary>
	/// XTEA in CBC mode over 32-byte blocks: each block, padded with 0xFF to 32 bytes, is XORed
	/// with the previous encoded block (the IV first) and its four 8-byte halves are enciphered
	/// with the first 16 bytes of the key. One instance chains over all blocks it encodes.
	/// </summary>
	public class Xtea
	{
		public const int BlockSize = 32;

		private const uint Delta = 0x9E3779B9;

		private const uint ProductionRounds = 32;

		private readonly uint[] _key;

		private readonly uint _rounds;

		private byte[] _chain;

		public Xtea(byte[] key, byte[] iv, uint rounds)
		{
			_key = Utils.ToUIntArray(key.ToArray(16));
			_chain = iv.ToArray(BlockSize);
			_rounds = rounds;
		}

		public byte[] Encode(byte[] block)
		{
			byte[] data = block.Concat(Enumerable.Repeat((byte)0xFF, BlockSize)).Take(BlockSize)
				.Select((b, i) => (byte)(b ^ _chain[i])).ToArray();
			uint[] words = Utils.ToUIntArray(data);
			for (int i = 0; i < words.Length; i += 2)
				Encipher(ref words[i], ref words[i + 1]);
			return _chain = words.ToByteArray();
		}

		/// <summary>
		/// Encrypts a production IV under the master key, with a zero IV and 32 rounds.
		/// </summary>
		public static byte[] EncryptProductionIV(byte[] key, byte[] iv)
		{
			Xtea xtea = new Xtea(key, new byte[BlockSize], ProductionRounds);
			return iv.SplitBlocks(BlockSize).SelectMany(xtea.Encode).ToArray();
		}

		private void Encipher(ref uint v0, ref uint v1)
		{
			uint sum = 0;
			for (uint i = 0; i < _rounds; i++)
			{
				v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + _key[sum & 3]);
				sum += Delta;
				v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + _key[(sum >> 11) & 3]);
			}
		}
	}
}
