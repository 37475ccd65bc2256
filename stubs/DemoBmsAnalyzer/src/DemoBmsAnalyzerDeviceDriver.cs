// Stand-in for an analyzer with BMS access: the driver entry of a demo device, like 019's
// DemoAnalyzerDeviceDriver, so that /DEMO connects it beside DemoAnalyzer A. No hardware is rebuilt.
using System.Collections.Generic;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Devices.DemoAnalyzer;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// Registers the demo analyzer whose channel reaches a battery BMS; it has the demo analyzer's
    /// ratings.
    /// </summary>
    public class DemoBmsAnalyzerDeviceDriver : IDeviceDriver
    {
        private readonly List<DriverInfo> _drivers = new List<DriverInfo>();
        private bool _debugLogging;

        public DemoBmsAnalyzerDeviceDriver()
        {
            var ratings = new DemoAnalyzerDeviceDriver().SupportedDevices[0].MaximumDeviceRatings;
            _drivers.Add(new DriverInfo(0, 0, null, DemoBmsAnalyzer.TypeName, ConnectionType.DemoDevice, typeof(DemoBmsAnalyzer), System.Guid.Empty, Version, ratings));
        }

        public string Name => "DemoBmsAnalyzer Device Driver";

        public string Description => "Demo analyzer with a battery BMS (FENRETO) on its BMS bus";

        public string Author => "Northwind Instruments";

        public string SettingsGUID => Core.Utils.GetAssemblyGuid();

        public string Version => Core.Utils.GetAssemblyVersion();

        public DriverInfo[] SupportedDevices => _drivers.ToArray();

        public bool DebugLogging
        {
            get => _debugLogging;
            set
            {
                _debugLogging = value;
                foreach (DriverInfo driver in _drivers)
                {
                    driver.DebugTracing = value;
                }
            }
        }

        public string GetSettingsXML() => null;

        public bool ParseSettingsXML(string settings) => true;
    }
}
