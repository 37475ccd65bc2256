/*
 * Converts a two-byte millivolt reading to volts and back. Readings above 52 V raise
 * BMSValueException.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A register that takes 2 bytes a converts it to a double for volt.
  /// </summary>
  [Serializable]
  // ReSharper disable once InconsistentNaming
  public class VoltageRegister : BmsRegister<double>
  {
    // maximum voltage supported by the hardware
    private const int MaximumVoltage = 52;
    private const int MinimumVoltage = 0;

    public VoltageRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    protected override double _TryParse(byte[] data)
    {
      var adc = data.ToUshort();

      // 0xFFFF is reported as 0 V, not 65.535 V.
      if (adc == 0xFFFF) adc = 0;

      // For example, raw 12600 gives 12.6 V.
      var volt = adc / 1000d;

      if (double.IsInfinity(volt)) throw new BMSValueException("The calculated voltage is infinite, this is not possible");
      if (double.IsNaN(volt)) throw new BMSValueException("The calculated voltage is NaN, this is not possible");
      // Raw values from 52001 to 65534 exceed 52 V and throw. The message shows the reading to
      // three decimals.
      if (volt > MaximumVoltage) throw new BMSValueException(string.Format("The calculated voltage is to high (read: {0:0.000} - max: {1:0.000})", volt, MaximumVoltage));
      if (volt < MinimumVoltage) throw new BMSValueException("The calculated voltage is to low");

      return volt;
    }

    protected override byte[] Compose(double value)
    {
      // Converts back to millivolts, and the cast drops any fraction, so 12.3456 V is written as
      // 12345.
      return ((ushort)(value * 1000d)).ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("0.00");
    }
  }
}
