using System;
using System.ComponentModel;
using System.Globalization;

namespace BelnoRo.Text.Localization
{
    /// <summary>
    /// Shows a bool setting as the localized "Yes" or "No" and reads those words back; any other
    /// text is left to <see cref="BooleanConverter"/> ("True"/"False").
    /// </summary>
    public class YesNoBooleanTypeConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is bool b && destinationType == typeof(string))
                return b ? Strings.Yes : Strings.No;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                if (string.Equals(text, Strings.Yes, StringComparison.CurrentCultureIgnoreCase))
                    return true;
                if (string.Equals(text, Strings.No, StringComparison.CurrentCultureIgnoreCase))
                    return false;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
