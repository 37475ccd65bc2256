/*
 * Encrypts firmware output with Xtea keyed by the master key, and manages the secure-bootloader
 * key set. Open writes a random 32-byte IV to the stream and creates the cipher. Write then
 * encrypts data in 32-byte blocks and appends it, and Close drops both the stream and the cipher.
 * Production files use a separate cipher built from an install IV and ProductionCryptoRounds.
 * LoadKeys fills in a missing split mask and derived keys from the master key, GenerateKey
 * replaces the master key before calling it, and SplitSecret XORs the master key with a mask.
 */
using System;
using System.IO;
using System.Linq;
using DalteVo.Firmware.LibFiles.Crypto;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.Writers
{
	public class XteaWriter : BaseWriter, IOutputWriter
	{
		private const int ProductionCryptoRounds = 32;

		private byte[] _masterKey;

		private byte[] _internalAuthKey;

		private byte[] _externalAuthKey;

		private byte[] _unlockKey;

		private Stream _fs;

		private Xtea _encrypt;

		public void Open(Stream fs, IProgrammingParameters keys)
		{
			_fs = fs;
			byte[] masterKey = keys.MasterKey;
			// The IV is written unencrypted ahead of the ciphertext, and its length matches
			// CryptoHeaderLength.
			byte[] iv = Utils.GenerateRandomDataBlock(32);
			_fs.Write(iv, 0, iv.Length);
			_encrypt = new Xtea(masterKey, iv, 79u);
		}

		public void Write(byte[] data, uint startAddress)
		{
			// Calling Write before Open, or after Close, throws here.
			if (_encrypt == null)
			{
				throw new IOException("Xtea writer not opened");
			}
			// The data is split into 32-byte chunks, each chunk is encoded, and the results are
			// joined in order.
			byte[] encrypted = (from x in Utils.SplitBlocks(data, 32).SelectMany((byte[] x) => _encrypt.Encode(x))
				select x).ToArray();
			_fs.Write(encrypted, 0, encrypted.Length);
		}

		/// <summary>
		/// Returns the plain random IV, and outputs through encryptedIv a mixed copy encrypted with
		/// the master key. Every key and cpuId must be non-empty, or the modulo below throws.
		/// </summary>
		public byte[] CreateProductionIV(uint[] cpuId, out byte[] encryptedIv, IProgrammingParameters keys)
		{
			byte[] masterKey = keys.MasterKey;
			byte[] iv = Utils.GenerateRandomDataBlock(32);
			uint[] ivWords = Utils.ToUIntArray(iv);
			uint[] bootloaderKeyWords = Utils.ToUIntArray(keys.BootloaderChecksumKey);
			uint[] applicationKeyWords = Utils.ToUIntArray(keys.ApplicationChecksumKey);
			// Each IV word is XORed with the application key, bootloader key and cpuId words, each
			// cycled by index. For example, with a 4-word cpuId, IV word 5 uses cpuId[1].
			for (int i = 0; i < ivWords.Length; i++)
			{
				ivWords[i] ^= applicationKeyWords[i % applicationKeyWords.Length];
				ivWords[i] ^= bootloaderKeyWords[i % bootloaderKeyWords.Length];
				ivWords[i] ^= cpuId[i % cpuId.Length];
			}
			byte[] mixedIv = Utils.ToByteArray(ivWords);
			mixedIv = Xtea.EncryptProductionIV(masterKey, mixedIv);
			encryptedIv = mixedIv;
			return iv;
		}

		public void WriteProductionFile(byte[] data, byte[] installIv, IProgrammingParameters keys, Stream fileStream = null)
		{
			byte[] keyData = keys.MasterKey;
			// Uses ProductionCryptoRounds (32) as the cipher's rounds, where Open uses 79.
			Xtea xtea = new Xtea(keyData, installIv, ProductionCryptoRounds);
			byte[] encrypted = (from x in Utils.SplitBlocks(data, 32).SelectMany((byte[] x) => xtea.Encode(x))
				select x).ToArray();
			// Writes to fileStream, or without one to the stream set by Open.
			(fileStream ?? _fs).Write(encrypted, 0, encrypted.Length);
		}

		public override void GenerateKey(SecureBootloaderParameters keys)
		{
			// The new 64-byte master key is stored on the parameters, and the keys derived from the
			// old one are cleared, before LoadKeys, so the derived keys come from it.
			byte[] masterKey = (_masterKey = Utils.GenerateRandomDataBlock(64));
			keys.MasterKey = masterKey;
			keys.InternalAuthKey = keys.ExternalAuthKey = keys.UnlockKey = new byte[0];
			LoadKeys(keys);
		}

		public override bool LoadKeys(SecureBootloaderParameters keys)
		{
			bool result = false;
			_masterKey = keys.MasterKey;
			_internalAuthKey = keys.InternalAuthKey;
			_externalAuthKey = keys.ExternalAuthKey;
			_unlockKey = keys.UnlockKey;
			// The result is true whenever any value is generated into keys; it is false only when
			// all four values were already set.
			if (!keys.KeySplitMask.IsSet())
			{
				result = true;
				keys.KeySplitMask = Utils.GenerateRandomDataBlock(32);
			}
			if (!keys.InternalAuthKey.IsSet())
			{
				result = true;
				// Each missing key is derived from _masterKey with its own KDF arguments. An
				// existing key is kept as is.
				keys.InternalAuthKey = (_internalAuthKey = Utils.KDF(_masterKey, 0, 0 + 20, 20));
			}
			else
			{
				_internalAuthKey = keys.InternalAuthKey;
			}
			if (!keys.ExternalAuthKey.IsSet())
			{
				result = true;
				keys.ExternalAuthKey = (_externalAuthKey = Utils.KDF(_masterKey, 0, 0 + 40, 20));
			}
			else
			{
				_externalAuthKey = keys.ExternalAuthKey;
			}
			if (!keys.UnlockKey.IsSet())
			{
				result = true;
				keys.UnlockKey = (_unlockKey = Utils.KDF(_masterKey, 12, 44, 20));
			}
			else
			{
				_unlockKey = keys.UnlockKey;
			}
			return result;
		}

		public byte[] SplitSecret(IProgrammingParameters keys, out byte[] xorKey, out byte[] secondPassKey, byte[] customKey = null)
		{
			byte[] masterKey = keys.MasterKey;
			secondPassKey = new byte[masterKey.Length];
			Array.Copy(masterKey, 0, secondPassKey, 0, masterKey.Length);
			xorKey = customKey ?? keys.KeySplitMask;
			// Masking the index wraps around the mask only when its length is a power of two. For
			// example, a 32-byte mask gives 31, and byte 40 uses xorKey[8].
			int indexMask = xorKey.Length - 1;
			for (int i = 0; i < secondPassKey.Length; i++)
			{
				secondPassKey[i] = (byte)(secondPassKey[i] ^ xorKey[i & indexMask]);
			}
			// Returns the master key array itself; secondPassKey holds its XORed copy. XORing
			// secondPassKey with xorKey again gives back the master key.
			return masterKey;
		}

		public void Close()
		{
			// The stream is only dropped, not disposed; whoever passed it to Open still owns it.
			_fs = null;
			_encrypt = null;
		}

		public override string ToString()
		{
			return "Xtea";
		}

		public override string Name => "xtea";

		/// <summary>
		/// Matches the 32-byte IV that Open writes ahead of the ciphertext.
		/// </summary>
		public uint CryptoHeaderLength => 32u;

		/// <summary>
		/// This is null until LoadKeys or GenerateKey sets it.
		/// </summary>
		public override byte[] MasterKey => _masterKey;

		public override byte[] InternalSignatureKey => _internalAuthKey;

		public override byte[] ExternalSignatureKey => _externalAuthKey;

		public override byte[] UnlockKey => _unlockKey;
	}
}
