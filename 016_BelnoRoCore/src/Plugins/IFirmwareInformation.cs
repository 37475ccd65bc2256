/*
 * Device firmware facts: vendor and product IDs, version, hardware revision, device ID and update
 * flags.
 */
namespace BelnoRo.Core.Plugins
{
	public interface IFirmwareInformation
	{
		ushort VendorID { get; }

		ushort ProductID { get; }

		int FirmwareVersion { get; }

		char HardwareRevision { get; }

		bool HasUpdate { get; }

		bool CanAutoUpdate { get; }

		byte[] DeviceID { get; }
	}
}
