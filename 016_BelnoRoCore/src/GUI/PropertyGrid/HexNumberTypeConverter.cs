using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BelnoRo.Core.GUI.PropertyGrid
{
    /// <summary>
    /// Shows an integer as hex with all its digits, e.g. a ushort 0x1A2B as "0x1A2B", and reads it
    /// back with or without the "0x".
    /// </summary>
    public class HexNumberTypeConverter<T> : TypeConverter where T : struct, IConvertible
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text)) return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) text = text.Substring(2);
            return Convert.ChangeType(ulong.Parse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture), typeof(T), CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || !(value is T number)) return base.ConvertTo(context, culture, value, destinationType);
            return "0x" + number.ToUInt64(CultureInfo.InvariantCulture).ToString("X" + Marshal.SizeOf(typeof(T)) * 2, CultureInfo.InvariantCulture);
        }
    }
}
