using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// How the discharger runs a discharge: current wave form and frequency, the voltage it stops
    /// at, and whether raw samples are dumped.
    /// </summary>
    public class DischargeOptions
    {
        public CurrentMode CurrentMode { get; set; }
        public double Frequency { get; set; }
        public double MinDischargeVoltage { get; set; }
        public bool SampleRawData { get; set; }
    }
}
