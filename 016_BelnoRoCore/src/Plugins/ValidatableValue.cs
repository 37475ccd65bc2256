using BelnoRo.Core.Data.Dynamics;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// A result value as shown to the user, with whether it passed its check. A value given with a
    /// range is valid only when the caller accepts it and the raw value lies within the range.
    /// </summary>
    public class ValidatableValue
    {
        public ValidatableValue(string value) : this(DynamicDataTypes.String, value)
        {
        }

        public ValidatableValue(DynamicDataTypes type, string value) : this(type, value, true)
        {
        }

        public ValidatableValue(DynamicDataTypes type, string value, bool valid)
            : this(type, value, valid, double.NaN, double.NegativeInfinity, double.PositiveInfinity)
        {
        }

        public ValidatableValue(DynamicDataTypes type, string value, bool valid, double rawValue, double minValue, double maxValue)
        {
            Type = type;
            Value = value;
            RawValue = rawValue;
            MinValue = minValue;
            MaxValue = maxValue;
            // NaN compares false both ways, so a value without a raw number is checked only by the
            // caller's verdict.
            Valid = valid && !(rawValue < minValue || rawValue > maxValue);
        }

        public DynamicDataTypes Type { get; }

        public string Value { get; }

        public bool Valid { get; }

        public double RawValue { get; }

        public double MinValue { get; }

        public double MaxValue { get; }

        public override string ToString() => Value;
    }
}
