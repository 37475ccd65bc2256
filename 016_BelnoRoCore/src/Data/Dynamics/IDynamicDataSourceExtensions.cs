/*
 * Picks the lowest and highest sources by DynamicDataValue, tags them with the given min and max
 * identifiers, and returns them as a two-element array.
 */
using System.Linq;

namespace BelnoRo.Core.Data.Dynamics
{
    public static class IDynamicDataSourceExtensions
    {
        public static IDynamicDataSource[] SelectMinMax<T>(this IDynamicDataSource<T>[] source, T minId, T maxId)
        {
            if (source == null || source.Length == 0)
            {
                return new IDynamicDataSource[0];
            }

            // Sorting makes a new array, but first and last are the same instances held in source,
            // so the identifiers change on the caller's items. A single source gets minId, then
            // maxId, and appears twice.
            var sources = source.OrderBy(ds => ds.DynamicDataValue).ToArray();
            var first = sources[0];
            first.Identifier = minId;
            var last = sources[sources.Length - 1];
            last.Identifier = maxId;

            return new IDynamicDataSource<T>[] {first, last};
        }
    }
}
