/*
 * Registers the BA-750's two USB identities with the plugin host: the normal HID device handled by
 * Device and the bootloader handled by BootLoader. SupportedDevices exposes both entries, and the
 * DebugLogging switch is copied to each. No settings are kept, and any settings text is accepted.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.USB;
using System.Collections.Generic;

namespace BelnoRo.Devices.BA750
{
	public class DeviceDrivers : IDeviceDriver
	{
		public string Name => "BA-750 Device Driver";

		public string Description => "BA-750 Device Drivers (Firmware and Bootloader)";

		public string Author => "Northwind Labs";

		public string SettingsGUID => BelnoRo.Core.Utils.GetAssemblyGuid();

		public string Version => Utils.GetAssemblyVersion();

		private readonly List<DriverInfo> _drivers = new List<DriverInfo>();
		private bool _debugLogging;

		public DeviceDrivers()
		{
			// Normal operating mode, matched with no product string and carrying the highest
			// ratings of Device.
			_drivers.Add(new DriverInfo(0x088D, 
										 0x0025, 
										 null, 
										 "BA-750", 
										 ConnectionType.USB, 
										 typeof(Device), 
										 UsbGuids.HIDGuid, 
										 Version, 
										 Device.HighestDeviceRatings));
			// Bootloader mode, matched with the IDs and product string kept on BootLoader, with
			// empty ratings.
			_drivers.Add(new DriverInfo(BootLoader.VendorID, 
										BootLoader.ProductID,
										BootLoader.ProductString,
										"BA-750",
										ConnectionType.USB,
										typeof(BootLoader),
										UsbGuids.STDFUGuid,
										Version,
										DeviceRatings.CreateEmptyDeviceRating()));
		}

		/// <summary>
		/// Returns a new array on each call, so callers cannot change the internal list.
		/// </summary>
		public DriverInfo[] SupportedDevices => _drivers.ToArray();

		public bool DebugLogging
		{
			get => _debugLogging;
			set
			{
				// Applied to every registered entry before the flag itself is stored.
				foreach (var driverInfo in _drivers)
				{
					driverInfo.DebugTracing = value;
				}
				_debugLogging = value;
			}
		}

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
