/*
 * Lets a property grid show and accept ProfileSelectionType values as localized display texts
 * instead of member names. Conversion works only between the enum and strings. ConvertTo maps a
 * member to its resource text, ConvertFrom maps the text back by exact match, and an unmatched
 * case throws InvalidInternalValue.
 */
using BelnoRo.Core;
using System;
using System.ComponentModel;
using System.Globalization;

namespace BelnoRo.Logic.Preferences.UI
{
    public class ProfileSelectionTypeConverter : EnumConverter
    {
        public ProfileSelectionTypeConverter() : base(typeof(ProfileSelectionType)) { }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value becomes null through the as-cast, so FromString fails on it.
            return FromString(value as string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // destinationType is not checked; value must be a ProfileSelectionType, or the cast
            // throws.
            return FromEnum((ProfileSelectionType)value);
        }

        private ProfileSelectionType FromString(string text)
        {
            // Exact, case-sensitive match against the current culture's texts, so text made under
            // one UI culture converts back only while that culture is active. Example:
            // StandardTest goes out as Strings.StandardMeasurement, and that text comes back as
            // StandardTest.
            if (text.Equals(Text.Strings.StandardMeasurement)) return ProfileSelectionType.StandardTest;
            if (text.Equals(Text.Strings.BySerialOrBarcode)) return ProfileSelectionType.BySerialOrBarcode;
            if (text.Equals(Text.Strings.ByVoltageAndCapacity)) return ProfileSelectionType.ByVoltageAndCapacity;

            throw new InvalidInternalValue(Utils.Format("The string {0} cannot be translated into an ProfileSelectionType.", text));
        }

        private string FromEnum(ProfileSelectionType type)
        {
            // An integer cast to the enum that matches no case here throws instead of showing a
            // blank.
            switch (type)
            {
                case ProfileSelectionType.StandardTest: return Text.Strings.StandardMeasurement;
                case ProfileSelectionType.BySerialOrBarcode: return Text.Strings.BySerialOrBarcode;
                case ProfileSelectionType.ByVoltageAndCapacity: return Text.Strings.ByVoltageAndCapacity;
                default:
                    throw new InvalidInternalValue(Utils.Format("The profile selection translation for {0} is not included in the ProfileSelectionTypeConverter.", type));
            }
        }
    }
}
