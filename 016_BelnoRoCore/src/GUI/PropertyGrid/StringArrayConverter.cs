using System;
using System.ComponentModel;
using System.Globalization;

namespace BelnoRo.Core.GUI.PropertyGrid
{
    /// <summary>
    /// Shows a string array as one line with the items separated by ';' and splits edited text
    /// at ';' again.
    /// </summary>
    public class StringArrayConverter : TypeConverter
    {
        private const char Separator = ';';

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string text
                ? (text.Length == 0 ? new string[0] : text.Split(Separator))
                : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is string[] items
                ? string.Join(Separator.ToString(), items)
                : base.ConvertTo(context, culture, value, destinationType);
    }
}
