/*
 * A 16-bit unsigned register that adds nothing beyond its own type.
 */
using System;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  [Serializable]
  public class OhmRegister : UInt16Register
  {
    public OhmRegister(RegisterSets.Registers reg, ReadMode readMode, string name) : base(reg, readMode, name) { }
  }
}
