/*
 * Treats battery parameter sets as equal when only their rated energies match.
 */
using System.Collections.Generic;
using BelnoRo.Core.Logic;

namespace BelnoRo.Logic.Comparators
{
    class BatteryParameterEnergyEqualityComparer : IEqualityComparer<IBatteryParameters>
    {
        public bool Equals(IBatteryParameters x, IBatteryParameters y)
        {
            return x.RatedEnergy == y.RatedEnergy;
        }

        public int GetHashCode(IBatteryParameters obj)
        {
            // Hashing the compared field keeps equal items' hashes equal.
            return obj.RatedEnergy.GetHashCode();
        }
    }
}
