/*
 * Holds one internal resistance result together with the limit it is judged against. The plugin
 * serializes one after each test and later turns it back into a single report entry.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.SingleStaticLoad
{
    [Serializable()]
    public class ImpedanceData
    {
        public double MaximumImpedance { get; set; }
        public double Impedance { get; set; }

        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> results)
        {
            // The entry's key is built from the limit, so an existing entry with the same key is
            // replaced. The value shows three decimals and counts as valid when Impedance is at
            // most MaximumImpedance; for example, 0.0106 against 0.4 shows 0.011 and passes.
            results[Utils.Format(Resource.Impedance, MaximumImpedance)] = new ValidatableValue(DynamicDataTypes.Resistance, Impedance.ToString("0.000"),
                                                                                               Impedance <= MaximumImpedance,
                                                                                               Impedance,
                                                                                               0, MaximumImpedance);
        }
    }
}
