using System.Runtime.InteropServices;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The analog data register as the cable sends it: 12-bit ADC counts and the factory
    /// calibration values of its controller, each a little-endian word.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AnalogDataNative
    {
        public ushort ConnectorCounts;
        public ushort IntVrefCounts;
        public ushort IntTemperatureCounts;
        public ushort IntVbatCounts;
        public ushort VrefCallCounts;
        public ushort TempCal1Counts;
        public ushort TempCal2Counts;
    }
}
