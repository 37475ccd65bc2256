/*
 * Carries one measured impedance with its allowed maximum and adds it to a result dictionary as a
 * checked resistance value.
 */
using System;
using System.Collections.Generic;

using BelnoRo.Core;
using BelnoRo.Core.Data.Dynamics;

using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.SingleDynamicLoad
{
    [Serializable]
    public class ImpedanceData
    {
        public double MaximumImpedance { get; set; }
        public double Impedance { get; set; }

        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> results)
        {
            // The key contains the formatted maximum, so entries with the same limit overwrite
            // each other; the value passes only when Impedance is at most MaximumImpedance.
            results[Utils.Format(Resource.Impedance, MaximumImpedance)] = new ValidatableValue(
                DynamicDataTypes.Resistance,
                Impedance.ToString("0.000"),
                Impedance <= MaximumImpedance,
                Impedance, 0.0, MaximumImpedance);
        }
    }
}
