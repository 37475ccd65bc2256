using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A register that parses two bytes to an unsigned integer
  /// </summary>
  [Serializable]
  // ReSharper disable once InconsistentNaming
  public class UInt16Register : BmsRegister<ushort>
  {
    public UInt16Register(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    protected override ushort _TryParse(byte[] data)
    {
      // A null buffer reads as 0 rather than throwing.
      if (data == null) return 0;
      return data.ToUshort();
    }

    protected override byte[] Compose(ushort value)
    {
      return value.ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("0");
    }
  }
}
