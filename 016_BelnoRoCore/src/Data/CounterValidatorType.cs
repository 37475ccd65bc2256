namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Values are explicit because they may be stored or compared as int; do not renumber them.
    /// </summary>
    public enum CounterValidatorType: int
    {
        /// <summary>
        /// Always return true, regardless of values.
        /// </summary>
        TriggerAlways = 0,

        /// <summary>
        /// Returns true once, if the counter is equal or larger than the target.
        /// Automatically resets the counter when returning true.
        /// </summary>
        TriggerOnce = 1,

        /// <summary>
        /// Returns true if the value has changed.
        /// Always returns true for the first try.
        /// </summary>
        TriggerChanged = 2,

        /// <summary>
        /// Returns true once, if the last given value is equal to this one.
        /// </summary>
        TriggerSame = 3
    }
}
