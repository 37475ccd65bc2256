using System;
using System.ComponentModel;
using System.Globalization;
using BelnoRo.Outputs.CustomAppStarter.Settings;
using BelnoRo.Core;

namespace BelnoRo.Outputs.CustomAppStarter.GUI
{
    /// <seealso cref="ExpandableObjectConverter" />
    /// <seealso cref="AppSettings" />
    /// <seealso cref="CustomAppSettings" />
    public class AppSettingsObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="T:System.Type" /> that represents the type you want to convert to.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Claims conversion to AppSettings, but ConvertTo only handles strings and passes
            // everything else to the base class.
            if (destinationType == typeof(AppSettings)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type" /> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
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
            // This text is the format that ConvertFrom parses back, so the labels, the ", "
            // separators and ";" between arguments have to stay in step with it.
            if (destinationType == typeof(string) && value is AppSettings app)
            {
                // A null argument array is shown as an empty list instead of failing.
                return $"Name: {app.Name}, File: {app.ApplicationPath}" + $", Arguments: {string.Join(";", app.ApplicationArguments ?? new string[0])}";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the converted value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
            {
                try
                {
                    // Splitting on ',' means a name, path or argument that contains a comma moves
                    // the later fields into the wrong part.
                    var parts = str.Split(',');
                    // Each field falls back to a default when its part or its ':' is missing; "App
                    // Name" is used when no name is given.
                    string name = Utils.ExecuteOrDefault(() => parts[0].Split(':')[1].Trim(), "App Name");
                    // Splits only at the first ':', so a path with a drive letter such as
                    // "C:\x.exe" keeps its colon.
                    string path = Utils.ExecuteOrDefault(() => parts[1].Split(new[] { ':' }, 2)[1].Trim(), "");
                    // Splits only at the first ':', so an argument that contains ':' keeps its
                    // colon.
                    string arguments = Utils.ExecuteOrDefault(() => parts[2].Split(new[] { ':' }, 2)[1].Trim(), "");

                    // An empty argument text gives an array holding one empty string, not an empty
                    // array.
                    return new AppSettings { Name = name, ApplicationPath = path, ApplicationArguments = arguments.Split(';') };
                }
                catch
                {
                    // Any failure is reported as an ArgumentException that quotes the input, and
                    // the first exception is dropped.
                    throw new ArgumentException("Can not convert '" + str + "' to type Member");
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
