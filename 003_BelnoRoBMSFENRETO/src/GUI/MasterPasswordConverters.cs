using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using BelnoRo.BMS.FENRETO.Settings;

namespace BelnoRo.BMS.FENRETO.GUI
{
    /// <summary>
    /// Shows the list of master passwords as its number of vendors; the entries are edited in the
    /// collection editor.
    /// </summary>
    public class MasterPasswordTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            return value is List<MasterPasswordSettings> list ? $"Vendors (count: {list.Count})" : "-";
        }
    }

    /// <summary>
    /// Shows one entry by its vendor, never by its password, and expands to its properties.
    /// </summary>
    public class MasterPasswordSettingsObjectConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is MasterPasswordSettings settings)
                return $"{settings.Vendor} (0x{settings.VendorID:X4})";

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
