using System;
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// The code of the last cut-off, in the low byte of the word at LastCutOffReason.
  /// </summary>
  [Serializable]
  public class LastCutOffReason : BmsRegister<byte>
  {
    public LastCutOffReason() : base(Registers.LastCutOffReason, ReadMode.BatteryIdentification, Resource.LastCutOffReason) { }

    public override byte Length { get { return 2; } }

    protected override byte _TryParse(byte[] data)
    {
      return data[0];
    }

    protected override byte[] Compose(byte value)
    {
      return new[] { value, (byte)0 };
    }

    /// <summary>
    /// The text of a cut-off code; codes without one show as two hex digits, e.g. "3C".
    /// </summary>
    internal static string Describe(byte code)
    {
      switch (code)
      {
        case 0x5A: return Resource.code5A;
        case 0xA5: return Resource.codeA5;
        case 0xA7: return Resource.codeA7;
        case 0xAA: return Resource.codeAA;
        case 0xB1: return Resource.codeB1;
        case 0xB2: return Resource.codeB2;
        case 0xB3: return Resource.codeB3;
        case 0xB4: return Resource.codeB4;
        case 0xFF: return Resource.codeFF;
        default: return code.ToString("X2");
      }
    }

    public override string ToString()
    {
      return Describe(Value);
    }
  }
}
