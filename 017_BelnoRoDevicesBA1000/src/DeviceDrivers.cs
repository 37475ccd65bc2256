using BelnoRo.Core;
using BelnoRo.Core.Devices.Drivers;
using DalteVo.Firmware.LibUSB;

namespace BelnoRo.Devices.BA1000
{
	/// <summary>
	/// Registers the BA1000 by its USB IDs on the WinUSB interface that its firmware shares with
	/// the bootloader (the interface GUID of <see cref="ZalbenoBootloader"/>).
	/// </summary>
	public class DeviceDrivers : IDeviceDriver
	{
		private readonly DriverInfo[] _drivers =
		{
			new DriverInfo(Device.VendorID, Device.ProductID, null, "BA-1000", ConnectionType.USB, typeof(Device), ZalbenoBootloader.Guid, Utils.GetAssemblyVersion(), Device.HighestDeviceRatings)
		};
		private bool _debugLogging;

		public string Name => "BA-1000 Device Driver";

		public string Description => "BA-1000 Device Driver (Firmware)";

		public string Author => "Northwind Labs";

		public string SettingsGUID => Utils.GetAssemblyGuid();

		public string Version => Utils.GetAssemblyVersion();

		public DriverInfo[] SupportedDevices => _drivers;

		public bool DebugLogging
		{
			get => _debugLogging;
			set
			{
				foreach (var driverInfo in _drivers)
				{
					driverInfo.DebugTracing = value;
				}
				_debugLogging = value;
			}
		}

		/// <summary>
		/// The driver has no settings.
		/// </summary>
		public string GetSettingsXML()
		{
			return null;
		}

		public bool ParseSettingsXML(string settings)
		{
			return true;
		}
	}
}
