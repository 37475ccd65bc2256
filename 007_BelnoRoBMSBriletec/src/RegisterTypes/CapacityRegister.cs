using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A capacity word in mAh, held in Ah: 2200 gives 2.2 Ah.
  /// </summary>
  [Serializable]
  public class CapacityRegister : BmsRegister<double>
  {
    public CapacityRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    protected override double _TryParse(byte[] data)
    {
      return data.ToUshort() / 1000d;
    }

    protected override byte[] Compose(double value)
    {
      return ((ushort)(value * 1000d)).ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("0.000");
    }
  }
}
