/*
 * A 16-bit register printed as four-digit uppercase hexadecimal, so 163 shows as 0x00A3.
 */
using System;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  [Serializable]
  public class FlagRegister : UInt16Register
  {
    public FlagRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name)
    {
    }

    public override string ToString()
    {
      return string.Format("0x{0:X4}", Value);
    }
  }
}
