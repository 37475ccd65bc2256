/*
 * Turns the payload of an 'H' reply into a HardwareInformation structure through
 * ByteArrayToStructure and exposes its fields as hardware, bootloader and production details.
 * Results are always marked valid.
 */
using DalteVo.Firmware.LibFiles.Data;

using System;

using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters.Versions.V4.Responses.Native;
using BelnoRo.Core.Devices;
using static BelnoRo.Core.Utils;
    

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses
{
	public class DischargerHardwareInfo : InverterResponse, IDischargerHardwareInfo, ICloneable<IDischargerHardwareInfo>
	{
		private HardwareInformation _native;

		private DischargerHardwareInfo(bool valid)
		{
			Valid = true;
		}

		private DischargerHardwareInfo(byte[] data)
		{
			Valid = true;
			ByteArrayToStructure(data, out _native);
		}

		internal static DischargerHardwareInfo ParseInverterResponse(DischargerPacket dataPacket)
		{
			return new DischargerHardwareInfo(dataPacket.Data);
		}

		/// <summary>
		/// The three hardware bytes become major, minor and build, and the mechanical patch ID
		/// becomes the revision.
		/// </summary>
		public Version HardwareVersion => new Version(_native.Hardware[0],
											_native.Hardware[1],
											_native.Hardware[2],
											_native.MechanicalPatchID);
		
		public byte[] RawHardwareVersion => _native.Hardware;

		public Version BootloaderVersion => _native.BootloaderVersion;

		public ushort VendorID => _native.VendorID;

		public ushort ProductID => _native.ProductID;

		/// <summary>
		/// The stored year counts from 2000, so a stored 5 becomes 2005.
		/// </summary>
		public int ProductionYear => _native.ProductionYear + 2000;

		public int ProductionWeek => _native.ProductionWeek;

		public DateTime ProductionDate => _native.ProductionDate;

		public uint BootloaderChecksum => _native.Checksum;

		public override bool Valid { get; }

		/// <summary>
		/// A shallow copy: the struct is copied, but its Hardware array is shared with the
		/// original.
		/// </summary>
		public IDischargerHardwareInfo Clone()
		{
			return (IDischargerHardwareInfo)MemberwiseClone();
		}

		public override string ToString()
		{
			// Only the first three version parts are printed, and a week of 5 is padded to "05".
			return $"Hardware: v{HardwareVersion.ToString(3)} Firmware: v{BootloaderVersion,2} (checksum: {BootloaderChecksum:x8} - {ProductionYear:D2}{ProductionWeek:D2})";
		}
	}
}
