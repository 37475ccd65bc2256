using System;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibFiles.WebData
{
	/// <summary>
	/// What a production image is stamped with: the device type known to the signing service, its
	/// hardware revision, the production date and the number of devices made so far, which becomes
	/// the serial number of the next one.
	/// </summary>
	[Serializable]
	public class ProductionInfo
	{
		public string DeviceType { get; set; } = "";

		public HardwareRevision HardwareRevision { get; set; } = new HardwareRevision();

		public DateTime ProdDate { get; set; } = DateTime.Today;

		public int DevicesCreated { get; set; }
	}
}
