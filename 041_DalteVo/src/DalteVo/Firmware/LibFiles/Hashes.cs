using System;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.HashEngines;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// The checksum engine of a bootloader's checksum routine.
	/// </summary>
	public static class Hashes
	{
		public static IHash GetEngine(ChecksumRoutine routine)
		{
			switch (routine)
			{
				case ChecksumRoutine.Checksum16:
					return new HashChecksum16();
				case ChecksumRoutine.Fletcher:
					return new HashFletcherCheckSum();
				case ChecksumRoutine.StmCrc32:
					return new HashStCRC32();
				default:
					throw new NotSupportedException("No checksum engine for " + routine);
			}
		}
	}
}
