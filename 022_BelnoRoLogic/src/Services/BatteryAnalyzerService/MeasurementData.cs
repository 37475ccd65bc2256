// Stands in for the data contract of the generated proxy of the statistics web service
// (namespace BatteryAnalyzerService): the usage statistics of one analysis cycle.
using System;

namespace BelnoRo.Logic.BatteryAnalyzerService
{
    [Serializable]
    public class MeasurementData
    {
        public string SystemHash { get; set; }
        public string SoftwareVersion { get; set; }
        public string DeviceType { get; set; }
        public string DeviceLicense { get; set; }
        public bool BetaTesting { get; set; }
        public string ProfileName { get; set; }
        public double ProfileAh { get; set; }
        public double ProfileV { get; set; }
        public string LastErrorMessage { get; set; }
        public long AnalysisTimestamp { get; set; }
        public long CycleTimestamp { get; set; }
        public int LoopCount { get; set; }
        public double MeasuredCapacity { get; set; }
        public int ExitCode { get; set; }
        public string ExitCodeString { get; set; }
    }
}
