/*
 * Serializable per-device extras: a production date, a serial number, and internal and external
 * signing bytes.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data.Devices
{
	[Serializable]
	public class ExtendedDeviceInfo
	{
		public DateTime ProductionDate { get; set; }

		public ushort DeviceSNR { get; set; }

		public byte[] InternalSigning { get; set; }

		public byte[] ExternalSigning { get; set; }
	}
}
