/*
 * Provides a fixed sample charger with 36 V nominal voltage, 42 V output and 2 A rated current,
 * plus a twelve-hour maximum charge duration. The limit getters return the output voltage or rated
 * current directly. The lower and upper charge-voltage limits are therefore both 42, and the
 * tolerances are not applied.
 */
using BelnoRo.Core.Logic;
using System;
using System.Drawing;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class ChargerParameters : IChargerParameters  // dummy class implementing IChargerParameters
    {
        public string ModelName { get; } = "Test Charger";
        public string BarCodeMatch { get; } = "";
        public float RatedCurrent { get; } = 2;
        public float NominalVoltage { get; } = 36;
        public float OutputVoltage { get; } = 42;
        public float ChargerOutputVoltageErrorTolerance { get; } = 5;
        public float NominalCurrentTolerance { get; } = 5;
        /// <summary>
        /// The same twelve hours as ticks of 100 ns: 43,200 s × 10,000,000 = 432,000,000,000.
        /// </summary>
        public long SaveMaxiumChargeDuration { get; } = TimeSpan.FromHours(12).Ticks;
        public TimeSpan MaxiumChargeDuration { get; } = TimeSpan.FromHours(12);
        public bool BatteryHasIntegratedCharger { get; }
        public bool ManualSetChargeDuration { get; }
        public byte[] ImageByteArray { get; } = new byte[0];
        public Image Picture { get; }
        public bool HasCustomImage { get; }
        public float GetLowerLimitChargeVoltage()
        {
            return OutputVoltage;
        }

        public float GetUpperLimitChargeVoltage()
        {
            return OutputVoltage;
        }

        public float GetUpperLimitChargeCurrent()
        {
            return RatedCurrent;
        }
    }
}
