/*
 * Two signing contracts: ISignInterface returns a SignResult for a CPU ID and signing request,
 * while IWebInterface signs from string data and can mark a device final.
 */
using DalteVo.Firmware.LibFiles.WebData;
using DalteVo.Firmware.LibFiles.WebData.Data;

namespace DalteVo.Firmware.LibFiles.DeviceSigners
{
	public interface ISignInterface
	{
		SignResult SignDevice(IWebDataCollection config, string cpuId, SigningRequest request, ProductionInfo prodInfo = null);
	}

	public interface IWebInterface
	{
		string SignDevice(string deviceName, string cpuId, string requestData);
		bool MakeDeviceFinal(string deviceName, string cpuId);
	}
}
