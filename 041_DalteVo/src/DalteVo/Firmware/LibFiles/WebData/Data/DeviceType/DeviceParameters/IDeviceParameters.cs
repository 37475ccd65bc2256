/*
 * Device settings: MCU name plus CPU ID and flash start addresses.
 */
namespace DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters
{
	public interface IDeviceParameters
	{
		string McuName { get; set; }

		uint CpuIdAddress { get; set; }

		uint FlashStartAddress { get; set; }
	}
}
