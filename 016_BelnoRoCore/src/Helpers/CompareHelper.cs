/*
 * Compares two boxed T values through IComparable; invert false compares b with a for descending
 * order, while true gives ascending.
 */
using System;
using System.Linq.Expressions;

namespace BelnoRo.Core.Helpers
{
    public static class CompareHelper<T>
    {
    public static int Compare(object obja, object objb, bool invert)
        {
            T a = (T)obja;
            T b = (T)objb;

            if (!invert)
                return ((IComparable)b).CompareTo(a);
            return ((IComparable)a).CompareTo(b);
        }
    }
}
