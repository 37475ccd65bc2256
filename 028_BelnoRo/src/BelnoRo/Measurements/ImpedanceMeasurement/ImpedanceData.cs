/*
 * Holds one finished impedance result with the settings it was measured under, and turns it into a
 * single pass/fail entry for a result dictionary.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
namespace BelnoRo.Measurements.ImpedanceMeasurement
{
    [Serializable]
    public class ImpedanceData
    {
        public ImpedanceSettings Settings { get; set; }
        public double Impedance { get; set; }

        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> results)
        {
            // Indexer assignment replaces any entry with the same key; the value passes when
            // Impedance is at most MaximumImpedance.
            results[Utils.Format(Resource.Impedance, Settings.MaximumImpedance)] =
                new ValidatableValue(BelnoRo.Core.Data.Dynamics.DynamicDataTypes.Resistance, Impedance.ToString("0.000"),
                                     Impedance <= Settings.MaximumImpedance, Impedance, 0, Settings.MaximumImpedance);
        }
    }
}
