using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A register that parses two bytes to an short
  /// </summary>
  [Serializable]
  // ReSharper disable once InconsistentNaming
  public class Int16Register : BmsRegister<short>
  {
    /// <summary>
    /// Two-byte signed value; negative readings keep their sign here, unlike UInt16Register.
    /// </summary>
    public Int16Register(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    /// <summary>
    /// Conversion goes through the Core ToShort extension, so byte order is whatever that helper
    /// uses.
    /// </summary>
    protected override short _TryParse(byte[] data)
    {
      return data.ToShort();
    }

    protected override byte[] Compose(short value)
    {
      // Must be the inverse of ToShort so that a written value reads back the same.
      return value.ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("0");
    }
  }
}
