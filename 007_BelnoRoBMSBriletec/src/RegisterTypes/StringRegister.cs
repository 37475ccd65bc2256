using System;
using System.Linq;
using System.Text;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  [Serializable]
  public class StringRegister : BmsRegister<string>
  {
    public StringRegister(RegisterSets.Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    /// <summary>
    /// One length byte plus up to 32 bytes of text.
    /// </summary>
    public override byte Length { get { return 33; } }

    // ReSharper disable once PossibleNullReferenceException
    // ReSharper disable once AssignNullToNotNullAttribute
    protected override string _TryParse(byte[] data)
    {
      // first byte always hold the length and is always included in the response, 
      // this means that if the longest string possible is 32 the length byte will be off by 1
      // (if the string is full 32 byte the length is 31 since we count from 0).

      int length = data[0];
      // A length byte above 31 is treated as invalid and shown as "---" rather than parsed.
      if (length > 31) return "---";

      // strings can be 0 length
      length = length > data.Length ? data.Length - 1 : length;

      // null-terminated strings may have a length equal to their actual size
      // clean up after this byte
      foreach (var sd in data.Take(length + 1).Reverse())
      {
        // Trailing zero bytes are dropped from the end, but the length never goes below zero.
        if (sd != 0x00 || length <= 0) break;
        length--;
      }

      // Text starts at offset 1 because the first byte is the length.
      return Encoding.ASCII.GetString(data, 1, length);
    }

    protected override byte[] Compose(string value)
    {
      // Prefixes the length byte so that the layout matches what _TryParse reads.
      return new[] { (byte)value.Length }.Concat(Encoding.ASCII.GetBytes(value)).ToArray();
    }

    public override void Deserialize(string value)
    {
      // The stored text is used as-is, with no parsing.
      Value = value;
    }

    public override string ToString()
    {
      return Value;
    }
  }
}
