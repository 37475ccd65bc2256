using System;
using System.Linq;
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// The codes of the last ten cut-offs, read as a block: a length byte and one byte a code.
  /// </summary>
  [Serializable]
  public class Last10CutOffReasons : BmsRegister<byte[]>
  {
    public Last10CutOffReasons() : base(Registers.Last10CutOffReasons, ReadMode.BatteryIdentification, Resource.Last10CutOffReasons) { }

    public override byte Length { get { return 11; } }

    protected override byte[] _TryParse(byte[] data)
    {
      return data.Skip(1).Take(Math.Min((int)data[0], Length - 1)).ToArray();
    }

    protected override byte[] Compose(byte[] value)
    {
      return new[] { (byte)value.Length }.Concat(value).ToArray();
    }

    /// <summary>
    /// Stored as the codes in hex, e.g. "5AA5".
    /// </summary>
    public override string Serialize()
    {
      if (!Collected)
        throw new InvalidOperationException(Name + " was not collected");
      return string.Concat(Value.Select(code => code.ToString("X2")));
    }

    public override void Deserialize(string value)
    {
      Value = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
    }

    public override string ToString()
    {
      return string.Join(", ", Value.Select(LastCutOffReason.Describe));
    }
  }
}
