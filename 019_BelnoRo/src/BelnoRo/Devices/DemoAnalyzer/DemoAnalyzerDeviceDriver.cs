/*
 * Plugin entry that registers the demo device: one DriverInfo ties DemoAnalyzer's IDs, type name,
 * the DemoDevice connection type and its rating set to the DemoAnalyzer class. DebugLogging fans
 * out to each registered DriverInfo. The driver keeps no settings, so settings XML is neither
 * produced nor checked.
 */
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Devices.DemoAnalyzer
{
    public class DemoAnalyzerDeviceDriver : IDeviceDriver
    {
        private bool _debugLogging;

        public string Name
        {
            get { return "DemoAnalyzer Device Driver"; }
        }

        public string Description
        {
            get { return "DemoAnalyzer Device Drivers (Firmware)"; }
        }

        public string Author
        {
            get { return "Northwind Instruments"; }
        }

        public string SettingsGUID
        {
            get { return Core.Utils.GetAssemblyGuid(); }
        }

        public string Version
        {
            get { return Core.Utils.GetAssemblyVersion(); }
        }

        private readonly System.Collections.Generic.List<DriverInfo> _drivers = new System.Collections.Generic.List<DriverInfo>();

        public DemoAnalyzerDeviceDriver()
        {
            // Version is read here from the assembly, so the registration carries the driver's own
            // assembly version.
            _drivers.Add(new DriverInfo(DemoAnalyzer.ProductID, DemoAnalyzer.VendorID, null, DemoAnalyzer.DeviceTypeString, ConnectionType.DemoDevice, typeof(DemoAnalyzer), System.Guid.Empty, Version, DemoAnalyzer.HighestDeviceRatings));
        }

        public DriverInfo[] SupportedDevices
        {
            get
            {
                // A copy on each read, so callers cannot change the registered list.
                return _drivers.ToArray();
            }
        }

        public bool DebugLogging
        {
            get
            {
                return _debugLogging;
            }
            set
            {
                _debugLogging = value;
                foreach (DriverInfo driver in _drivers)
                {
                    driver.DebugTracing = value;
                }
            }
        }

        public string GetSettingsXML()
        {
            // null means there are no settings to save.
            return null;
        }

        public bool ParseSettingsXML(string settings)
        {
            // Any settings text is accepted and ignored.
            return true;
        }
    }
}
