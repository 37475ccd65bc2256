using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.Core.Helpers
{
    /// <summary>
    /// Helpers for working with general collections.
    /// </summary>
    public static class BaseExtensions
    {
        /// <summary>
        /// Boxes value types and copies them into a new array.
        /// </summary>
        public static object[] ToObjects<T>(this IEnumerable<T> objects) => objects.Cast<object>().ToArray();

        /// <summary>
        /// A native handle is valid when it is neither null nor INVALID_HANDLE_VALUE (-1).
        /// </summary>
        public static bool IsValid(this System.IntPtr handle) => handle != System.IntPtr.Zero && handle != new System.IntPtr(-1);
    }
}
