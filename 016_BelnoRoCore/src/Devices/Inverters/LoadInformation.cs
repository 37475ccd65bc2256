/*
 * Serializable snapshot of a load's fan frequency and NTC readings, printed as a status line or a
 * fixed marker when disconnected.
 */
using System.Linq;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Devices.Inverters
{
    [System.Serializable]
    public class LoadInformation : ICloneable<LoadInformation>
    {
        internal static readonly string NoLoadString = "<NO LOAD>";

        public LoadInformation()
        {

        }

        public bool Connected { get; set; }
        public double FanFrequency { get; set; }
        public double[] NtcTemperature { get; set; }
        public short[] NtcCounts { get; set; }

        public override string ToString()
        {
            if (!Connected) return NoLoadString;

            // Only indices 0 and 1 are read, so a connected load needs at least two temperatures;
            // {25.04, 30.0} gives "25.0 30.0".
            string str = string.Join(" ", Enumerable.Range(0, 2).Select(i => string.Format("{0:F1}", NtcTemperature[i])).ToArray());
            return string.Format("fan: (tacho: {0:F1} [Hz] ntc's: {1} [°C])", FanFrequency, str);
        }

        public LoadInformation Clone()
        {
            // Shallow copy: the clone shares both arrays with the original.
            return (LoadInformation)MemberwiseClone();
        }
    }
}
