/*
 * Serializable device record: an ID, type, serial number, active flag, who added it, an IP, a
 * production ID and extended data as a string.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData
{
	[Serializable]
	public class DeviceInfo
	{
		public int ID { get; set; }

		public string DeviceType { get; set; }

		public string DeviceSerial { get; set; }

		public int Active { get; set; }

		public string AddedBy { get; set; }

		public string IP { get; set; }

		public long ProductionID { get; set; }

		public string ExtendedData { get; set; }
	}
}
