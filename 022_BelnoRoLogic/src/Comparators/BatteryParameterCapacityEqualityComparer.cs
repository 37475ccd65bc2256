/*
 * Treats battery parameter sets as equal when their rated capacities match, ignoring every other
 * field.
 */
using System.Collections.Generic;
using BelnoRo.Core.Logic;

namespace BelnoRo.Logic.Comparators
{
    class BatteryParameterCapacityEqualityComparer : IEqualityComparer<IBatteryParameters>
    {
        public bool Equals(IBatteryParameters x, IBatteryParameters y)
        {
            // Both arguments must be non-null, since neither is checked before access.
            return x.RatedCapicity == y.RatedCapicity;
        }

        public int GetHashCode(IBatteryParameters obj)
        {
            return obj.RatedCapicity.GetHashCode();
        }
    }
}
