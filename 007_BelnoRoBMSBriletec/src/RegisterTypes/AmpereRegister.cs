using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A signed word in mA, negative while discharging; shown in A.
  /// </summary>
  [Serializable]
  public class AmpereRegister : BmsRegister<double>
  {
    public AmpereRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    protected override double _TryParse(byte[] data)
    {
      return data.ToShort();
    }

    protected override byte[] Compose(double value)
    {
      return ((short)value).ToBytes();
    }

    public override string ToString()
    {
      return (Value / 1000).ToString("0.000");
    }
  }
}
