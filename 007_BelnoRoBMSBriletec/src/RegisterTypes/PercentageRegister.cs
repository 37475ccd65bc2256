/*
 * A 16-bit unsigned register whose text form appends a percent sign, so 87 prints as "87 %".
 */
using System;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  [Serializable]
  public class PercentageRegister : UInt16Register
  {
    public PercentageRegister(RegisterSets.Registers reg, ReadMode readMode, string name) : base(reg, readMode, name)
    {
    }

    public override string ToString()
    {
      return string.Format("{0} %", Value);
    }
  }
}
