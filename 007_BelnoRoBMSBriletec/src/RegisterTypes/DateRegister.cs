using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// An SBS date word: bits 0-4 the day, 5-8 the month, 9-15 the years since 1980.
  /// </summary>
  [Serializable]
  public class DateRegister : BmsRegister<DateTime>
  {
    public DateRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    public override byte Length { get { return 2; } }

    protected override DateTime _TryParse(byte[] data)
    {
      var date = data.ToUshort();
      return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F);
    }

    protected override byte[] Compose(DateTime value)
    {
      return ((ushort)(((value.Year - 1980) << 9) | (value.Month << 5) | value.Day)).ToBytes();
    }

    public override string ToString()
    {
      return Value.ToString("yyyy-MM-dd");
    }
  }
}
