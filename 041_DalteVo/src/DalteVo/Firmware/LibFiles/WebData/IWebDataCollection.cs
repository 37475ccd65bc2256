/*
 * Gathers what the firmware converters use: source and destination paths, last checksums, padding
 * bytes and auto-close switches for bootloader and firmware, plus device, programming and
 * production settings and ways to save them. CreateUpdateFile writes the firmware destination and
 * checksum back into it, and CreateProductionFile writes both checksums.
 */
using System.IO;
using DalteVo.Firmware.LibFiles.Crypto;
using DalteVo.Firmware.LibFiles.Readers.IHex;
using DalteVo.Firmware.LibFiles.WebData.Data;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.Devices;

namespace DalteVo.Firmware.LibFiles.WebData
{
	public interface IWebDataCollection
	{
		#region Properties

		string BootloaderSourceFile { get; }

		string BootloaderDestinationFile { get; set; }

		uint BootloaderLastChecksum { get; set; }

		byte[] BlPaddingBytes { get; }

		bool BlPatcherAutoClose { get; }

		string FirmwareSourceFile { get; }

		string FirmwareDestinationFile { get; set; }

		uint FirmwareLastChecksum { get; set; }

		byte[] FwPaddingBytes { get; }

		bool FwPatcherAutoClose { get; }

		IDeviceParameters DeviceParam { get; }

		IProgrammingParameters ProgrammingParam { get; }

		ProductionInfo ProductionInfo { get; }

		ExtendedDeviceInfo DeviceInfo { get; }

		#endregion

		#region Public Methods
		void SaveFile();

		void SaveFile(string filePath);

		void Save(Stream stream);
		#endregion
	}
}
