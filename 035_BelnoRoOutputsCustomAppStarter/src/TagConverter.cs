/*
 * Holds the ordered placeholder replacements that turn configured argument strings into concrete
 * values. Each entry replaces one tag using the starter's PathInfo, Parameters, Results or
 * OverallResults, so those must be set first. A replacement value is computed even when its tag is
 * absent, so a null member throws for every argument. Numbers use the invariant culture, so the
 * decimal separator is always a dot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelnoRo.Outputs.CustomAppStarter
{
    /// <summary>
    /// Converts Tags like {report_pdf} into the actual output. They evaluate in order given by the List
    /// </summary>
    internal class TagConverter
    {
        // {report_csv}

        internal static readonly List<Func<CustomAppStarter, string, string>> Converters = new List<Func<CustomAppStarter, string, string>>()
        {
            // Report
            (starter, arg) => arg.Replace("{report_pdf}", starter.PathInfo.CreateFilePath("pdf")),
            (starter, arg) => arg.Replace("{report_bctdat}", starter.PathInfo.CreateFilePath("bctdata")),
            (starter, arg) => arg.Replace("{report_csv}", starter.PathInfo.CreateFilePath("csv")),
            (starter, arg) => arg.Replace("{device_id}", starter.Parameters.TesterIdentification),
            (starter, arg) => arg.Replace("{channel_id}", starter.Parameters.TesterChannel),
            (starter, arg) =>
            {
                // {success} is 0 when results are marked invalid, otherwise 1 for an overall pass
                // and -1 for a fail.
                var value = starter.Results.MarkInvalid ? "0" : (starter.OverallResults.PassedOverall ? "1" : "-1");
                return arg.Replace("{success}", value);
            },
            // Measurment
            (starter, arg) =>
            {
                // One decimal place, e.g. 9.87 becomes "9.9".
                return arg.Replace("{capacityAh}", starter.Results.MeasuredDischargeCapacity.ToString("0.0", CultureInfo.InvariantCulture));
            },
            (starter, arg) =>
            {
                return arg.Replace("{capacityWh}", starter.Results.MeasuredDischargeEnergy.ToString("0", CultureInfo.InvariantCulture));
            },
            (starter, arg) =>
            {
                // Two decimal places, e.g. 32.4 becomes "32.40".
                return arg.Replace("{cutOffVoltage}", starter.Results.MinDischargeVoltage.ToString("0.00", CultureInfo.InvariantCulture));
            }
        };
    }
}
