/*
 * Treats battery parameter sets as equal when their nominal voltages match; other fields are not
 * compared.
 */
using System.Collections.Generic;
using BelnoRo.Core.Logic;

namespace BelnoRo.Logic.Comparators
{
    class BatteryParameterVoltageEqualityComparer : IEqualityComparer<IBatteryParameters>
    {
        public bool Equals(IBatteryParameters x, IBatteryParameters y)
        {
            return x.NominalVoltage == y.NominalVoltage;
        }

        public int GetHashCode(IBatteryParameters obj)
        {
            // The hash uses only the compared field, consistent with Equals.
            return obj.NominalVoltage.GetHashCode();
        }
    }
}
