using BelnoRo.Core.Devices.Drivers;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// What a driver knows of one attached device: its driver entry, serial and, once connected,
    /// its path. The key combines the product name and the serial.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo(DriverInfo driverInfo, string serialString, bool runningInProductionApplication)
        {
            DriverInfo = driverInfo;
            SerialString = serialString;
            RunningInProductionApplication = runningInProductionApplication;
        }

        /// <summary>
        /// Takes the path the device is connected at.
        /// </summary>
        public void Reset(string devicePath)
        {
            DevicePath = devicePath;
            IsConnected = true;
        }

        public DriverInfo DriverInfo { get; }
        public string DevicePath { get; private set; }
        public string SerialString { get; }
        public string UniqueKey => Utils.GetUniqueIdentifier(DriverInfo.ProductName, SerialString);
        public bool IsConnected { get; internal set; }
        public bool IsSimulating { get; internal set; }
        public bool DebugTracing { get; internal set; }
        public bool RunningInProductionApplication { get; }
    }
}
