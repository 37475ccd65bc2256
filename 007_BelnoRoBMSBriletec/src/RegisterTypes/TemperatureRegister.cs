/*
 * Converts a two-byte reading in tenths of a kelvin to degrees Celsius and back. The value is NaN
 * until a read replaces it.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A register that takes 2 bytes a converts it to a double containing the degree Celsius.
  /// </summary>
  [Serializable]
  // ReSharper disable once InconsistentNaming
  public class TemperatureRegister : BmsRegister<double>
  {

    public TemperatureRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name)
    {
      Value = double.NaN;
    }

    public override byte Length { get { return 2; } }

    protected override double _TryParse(byte[] data)
    {
      var adc = data.ToUshort();

      // For example, raw 2981 gives 298.1 − 273.15 = 24.95 °C.
      var celsius = (adc * 0.1) - 273.15;

      // Without this check, 0xFFFF would yield 6280.35 °C; it is reported as 0 °C instead.
      if (adc == 0xFFFF)
      {
        celsius = 0;
      }

      if (double.IsInfinity(celsius)) throw new BMSValueException("The calculated temperature is infinite, this is not possible");
      if (double.IsNaN(celsius)) throw new BMSValueException("The calculated temperature is NaN, this is not possible");

      return celsius;
    }

    protected override byte[] Compose(double value)
    {
      // The ushort cast truncates the fraction instead of rounding it.
      return ((ushort)((value + 273.15) / 0.1)).ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("0.0");
    }
  }
}
