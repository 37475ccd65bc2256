/*
 * Holds one internal-resistance reading and its allowed maximum, and turns it into a pass/fail
 * result entry in a results dictionary keyed by text formatted from the maximum.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Data.Dynamics;
using System.Collections.Generic;

namespace BelnoRo.Measurements.SingleUsabilityLoad
{
    [Serializable]
    public class ImpedanceData
    {
        public double MaximumImpedance { get; set; }

        public double Impedance { get; set; }

        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> results)
        {
            // The entry passes when Impedance is at or below MaximumImpedance, and its text has
            // three decimals, so 0.0242 shows as "0.024"; an existing entry with the same
            // formatted key is overwritten.
            results[Utils.Format(Resource.Impedance, MaximumImpedance)] = new ValidatableValue(DynamicDataTypes.Resistance, Impedance.ToString("0.000"), Impedance <= MaximumImpedance, Impedance, 0d, MaximumImpedance);
        }

    }
}
