/*
 * Serializable STM32 device settings: an MCU name that defaults to empty, a CPU ID address and a
 * flash start address.
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters
{
	[Serializable]
	public class Stm32Parameters : IDeviceParameters
	{
		public string McuName { get; set; } = "";

		public uint CpuIdAddress { get; set; }

		public uint FlashStartAddress { get; set; }
	}
}
