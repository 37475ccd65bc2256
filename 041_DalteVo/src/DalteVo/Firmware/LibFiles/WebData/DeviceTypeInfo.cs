/*
 * Serializable device type: an ID, a name, and its device and programming parameters held through
 * their interfaces.
 */
using System;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.WebData
{
	[Serializable]
	public class DeviceTypeInfo
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public IDeviceParameters DeviceParameters { get; set; }

		public IProgrammingParameters ProgrammingParameters { get; set; }
	}
}
