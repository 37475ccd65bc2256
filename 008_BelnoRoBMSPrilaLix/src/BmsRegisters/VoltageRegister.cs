/*
 * Converts a two-byte millivolt reading into volts. Any reading outside 18 to 120 V is rejected
 * with a BMSValueException, and a volt value is turned back into millivolt bytes.
 */
using BelnoRo.BMS.PrilaLix.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using System;

namespace BelnoRo.BMS.PrilaLix.BmsRegisters {
    [Serializable]
    public class VoltageRegister : BmsRegister<double> {
        private const int MinVoltage = 18;
        private const int MaximumVoltage = 120;

        public VoltageRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        public override byte Length => 2;

        protected override double _TryParse(byte[] data) {
            // Raw millivolts are divided by 1000, so a raw 48000 gives 48.0 V.
            double result = data.ToUshort() / 1000.0;
            if(double.IsInfinity(result)) {
                throw new BMSValueException("The calculated voltage is infinite, this is not possible");
            }
            if(double.IsNaN(result)) {
                throw new BMSValueException("The calculated voltage is NaN, this is not possible");
            }
            if(result > MaximumVoltage) {
                throw new BMSValueException("The calculated voltage is to high");
            }
            // A raw value of 12000 gives 12.0 V, which is below the minimum, so the reading is
            // refused instead of returned.
            if(result < MinVoltage) {
                throw new BMSValueException("The calculated voltage is to low");
            }
            return result;
        }

        protected override byte[] Compose(double value) {
            // The cast truncates fractional millivolts, so 48.0009 V is written as 48000.
            return ((ushort)(value * 1000)).ToBytes();
        }

        public override string ToString() {
            // Shown with two decimals, so 48.0 V prints as "48.00".
            return Value.ToString("0.00");
        }
    }
}
