using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using BelnoRo.Outputs.CustomAppStarter.Settings;

namespace BelnoRo.Outputs.CustomAppStarter.GUI
{
    /// <summary>
    /// Converts a <see cref="List{AppSettings}">Applications</see> list into a string, or custom property descriptors
    /// </summary>
    /// <seealso cref="TypeConverter" />
    /// <seealso cref="CustomAppSettings" />
    /// <seealso cref="AppSettings" />
    public class AppSettingsTypeConverter : TypeConverter
    {
        /// <summary>
        /// Converts the given object to another type.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo" />. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
        /// <param name="destinationType">The <see cref="T:System.Type" /> to convert the <paramref name="value" /> parameter to.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the converted value.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string display is handled here; every other target type goes to the base
            // converter.
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            // A null or other value shows as "-" and is never passed on to the base class.
            if (!(value is List<AppSettings> list))
                return "-";

            return $"Custom Applications (count: {list.Count})";
        }

        /// <summary>
        /// Returns whether this object supports properties, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <returns>
        /// true if <see cref="M:System.ComponentModel.TypeConverter.GetProperties(System.ComponentModel.ITypeDescriptorContext,System.Object,System.Attribute[])" /> should be called to find the properties of this object; otherwise, false.
        /// </returns>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns a collection of property descriptors for the object represented by the value parameter, using the specified context and attributes.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="value">An <see cref="T:System.Object" /> that specifies the type of array for which to get properties.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> with the properties that are exposed for this data type, or null if there are no properties.
        /// </returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var props = new List<PropertyDescriptor>();
            // Gives an empty collection, never null, so the grid shows no child rows.
            if (!(value is List<AppSettings> list)) return new PropertyDescriptorCollection(props.ToArray());

            foreach (var app in list)
            {
                // Entries with no name are skipped and get no index, so indexes follow the visible
                // rows only, not positions in the list.
                if (app.Name == null) continue;
                // props.Count at the time of adding gives the rows the names "0", "1", "2" and so
                // on; because names must be unique, they cannot be taken from the app names.
                props.Add(new AppSettingsDescriptor(app, props.Count));
            }

            return new PropertyDescriptorCollection(props.ToArray());
        }

        /// <summary>
        /// Wraps an <see cref="AppSettings"/> as property descriptor.
        /// </summary>
        private class AppSettingsDescriptor : SimplePropertyDescriptor
        {
            /// <summary>
            /// The component type is AppSettings, taken from the instance, and the value type is
            /// string, since the row shows a summary text.
            /// </summary>
            public AppSettingsDescriptor(AppSettings app, int index)
                : base(app.GetType(), index.ToString(), typeof(string))
            {
                AppSetting = app;
            }

            private AppSettings AppSetting { get; }

            public override bool IsReadOnly => true;

            /// <summary>
            /// Shows only the file name of the path; a null path gives an empty name, because
            /// Path.GetFileName returns null for it.
            /// </summary>
            public override object GetValue(object component) => AppSetting.Name + " (file: " + Path.GetFileName(AppSetting.ApplicationPath) + ")";

            /// <summary>
            /// Writes are dropped on purpose; the row is read-only and the items are edited through
            /// the collection editor.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }
        }
    }
}
