/*
 * Describes a firmware file by name, VID, PID, a hardware revision range and a version, and
 * compares such descriptions for equality.
 */
using System;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.Data
{
	public interface IFileInformation : IEquatable<IFileInformation>
	{
		#region Properties
		string FileName { get; }

		ushort VID { get; }

		ushort PID { get; }

		HardwareRevision FromHardware { get; }

		HardwareRevision ToHardware { get; }

		Version Version { get; }
		#endregion
	}
}
