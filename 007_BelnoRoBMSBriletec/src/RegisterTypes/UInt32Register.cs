/*
 * Reads a value of up to four bytes that follow a length byte. It writes the value back as the
 * length 4 followed by BitConverter's four bytes.
 */
using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// A register that parses five bytes to an unsigned integer
  /// </summary>
  // ReSharper disable once InconsistentNaming
  public class UInt32Register : BmsRegister<uint>
  {
    public UInt32Register(RegisterSets.Registers reg, ReadMode readMode, string name) : base(reg, readMode, name)
    {
    }

    public override byte Length { get { return 5; } }

    protected override uint _TryParse(byte[] data)
    {
      if (data == null) return 0;

      var d = new byte[0];

      var b = data[0];
      // A length byte above 4 skips the copy and leaves d empty. A length of 2 copies data[1] and
      // data[2].
      if (b <= Length - 1)
      {
        b = b > data.Length ? (byte)(data.Length - 1) : b;
        d = new byte[b];
        Array.Copy(data, 1, d, 0, b);
      }

      return d.ToUint();
    }

    protected override byte[] Compose(uint value)
    {
      // BitConverter emits bytes in the running machine's byte order.
      return new[] { (byte)4 }.Concat(BitConverter.GetBytes(value)).ToArray();
    }

    public override string ToString()
    {
      return Value.ToString();
    }
  }
}
