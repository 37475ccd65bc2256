using System;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    public class AnalogDataStatus
    {
        public AnalogDataStatus() : this(new AnalogDataNative())
        {
        }

        public AnalogDataStatus(AnalogDataNative native)
        {
            LastReceived = DateTime.Now;
            ConnectorCounts = native.ConnectorCounts;
            VrefInternalCounts = native.IntVrefCounts;
            TemperatureInternalCounts = native.IntTemperatureCounts;
            VbatInternalCounts = native.IntVbatCounts;

            CalVrefCounts3v3 = native.VrefCallCounts;
            CalTemp1Counts30Deg = native.TempCal1Counts;
            CalTemp2Counts110Deg = native.TempCal2Counts;

            // With no connector or reference counts, for example a default struct, every derived
            // value is left at zero.
            if (native.ConnectorCounts == 0 && native.VrefCallCounts == 0)
            {
                return;
            }
            // 12-bit ADC on 3.3 V: 2048 counts on the connector give 1.65 V.
            double twelveBitLSBsize = 3.3d / 4096d;

            ConverterDetectorVoltage = Math.Round(twelveBitLSBsize * (double)ConnectorCounts, 3);

            // Supply from the factory reference: cal 1500 against 1650 read gives 3.3 * 1500 /
            // 1650 = 3.0 V.
            PsuVoltage = Math.Round(3.3d * (double)CalVrefCounts3v3 / (double)VrefInternalCounts, 3);
            // Uses the supply, not 3.3 V, as full scale: 2048 counts at 3.0 V give 1.5 V.
            BatVoltage = Math.Round(PsuVoltage / 4096d * VbatInternalCounts, 3);
            // Linear between calibration points at 30 and 110 degrees; raw counts are first scaled
            // from the actual supply to 3.3 V. Equal calibration counts divide by zero.
            double temperature = 
                ((double)TemperatureInternalCounts * PsuVoltage / 3.3d - (double)CalTemp1Counts30Deg) * 80d / (double)(CalTemp2Counts110Deg - CalTemp1Counts30Deg) + 30d;
            Temperature = Math.Round(temperature, 2);
        }

        public DateTime LastReceived { get; set; }

        public int ConnectorCounts { get; }

        public int VrefInternalCounts { get; }

        public int TemperatureInternalCounts { get; }

        public int TemperatureInternal { get; }

        public int VbatInternalCounts { get; }

        public int CalVrefCounts3v3 { get; }

        public int CalTemp1Counts30Deg { get; }

        public int CalTemp2Counts110Deg { get; }


        public double ConverterDetectorVoltage { get; }

        public double PsuVoltage { get; }

        public double BatVoltage { get; }

        public double Temperature { get; }

        /// <summary>
        /// Compares raw counts only; derived values and LastReceived do not take part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(AnalogDataStatus))
            {
                return false;
            }
            AnalogDataStatus other = (AnalogDataStatus)obj;
            return other.ConnectorCounts == ConnectorCounts &&
                   other.VrefInternalCounts == VrefInternalCounts &&
                   other.TemperatureInternalCounts == TemperatureInternalCounts &&
                   other.VbatInternalCounts == VbatInternalCounts;
        }

        public override string ToString()
        {
            return $"Analog: connector: {ConverterDetectorVoltage}  - psu: {PsuVoltage} - temp: {Temperature} - Vbat: {BatVoltage}";
        }
    }
}
