/*
 * Contracts for the checksum and crypto plug-ins that the converters choose from configuration.
 * IHash computes checksums over image data. IOutputWriter turns image data into update or
 * production output and supplies secrets and IVs. ISigner signs and verifies device signatures.
 * HashRegion names the image parts that carry their own checksum.
 */
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles
{
	public enum HashRegion
	{
		Bootloader = 0,
		Application = 1,
		PatchConfig = 2,
		Eeprom = 3,
		FixedConfig = 4
	}

	/// <summary>
	/// The converters read CheckSum right after each region's checksum update and rely on it
	/// holding that latest result.
	/// </summary>
	public interface IHash
	{
		string Name { get; }

		void GenerateKey(SecureBootloaderParameters key);

		void Init();

		byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key = null);

		byte[] CalculateHash(byte[] dataBuffer, uint patchAddress, byte[] key, uint length);

		uint Length { get; }
		
		uint CheckSum { get; }
	}

	/// <summary>
	/// The update path calls Open, then Write with the region data and start address, then Close on
	/// one stream. The production path calls SplitSecret and CreateProductionIV before the
	/// bootloader is written, then WriteProductionFile and Close.
	/// </summary>
	public interface IOutputWriter
	{
		void Open(System.IO.Stream stream, DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys);
		void Write(byte[] data, uint startAddress);
		byte[] CreateProductionIV(uint[] cpuId, out byte[] encryptedIv, DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys);
		void WriteProductionFile(byte[] data, byte[] installIv, DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys, System.IO.Stream fileStream = null);
		void GenerateKey(DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys);
		bool LoadKeys(DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys);
		byte[] SplitSecret(DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys, out byte[] xorKey, out byte[] masterKey, byte[] customKey = null);
		void Close();

		string Name { get; }

		uint CryptoHeaderLength { get; }

		byte[] MasterKey { get; }

		byte[] InternalSignatureKey { get; }

		byte[] ExternalSignatureKey { get; }

		byte[] UnlockKey { get; }
	}

	public interface ISigner
	{
		void GenerateKey(DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys);
		bool LoadKeys(DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.SecureBootloaderParameters keys);
		byte[] SignDeviceSignature(byte[] data, DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys, byte[] customKey = null);
		bool VerifyDeviceSignature(byte[] data, byte[] signature, DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters.IProgrammingParameters keys, byte[] customKey = null);

		string Name { get; }

		int MaximumSignatureLength { get; }
	}
}
