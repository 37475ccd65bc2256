/*
 * Case-insensitive two-way substring test: true when either string contains the other, false for a
 * null or blank value.
 */
namespace BelnoRo.UI.Measurements
{
    internal static class FilterExtensions
    {
        public static bool SafeContains(this string value, string needle)
        {
            value = value?.ToLowerInvariant();
            needle = needle.ToLowerInvariant();

            return !string.IsNullOrWhiteSpace(value) && (value.Contains(needle) || needle.Contains(value));
        }
    }
}
