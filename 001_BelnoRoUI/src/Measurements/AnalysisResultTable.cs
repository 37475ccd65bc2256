/*
 * Fills a fixed six-row results table, shown through a DataGridView, with the start time, total
 * duration, configuration name, analysis count and software and firmware versions of an analysis
 * run. The rows and their captions are set once in a static array handed to the base class.
 * SetAnalysis writes every row, and SetDuration rewrites only the duration row.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Logic;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements {
    internal class AnalysisResultTable : ResultDataTable<AnalysisTableRows> {
        /// <summary>
        /// Fixed row order: each enum key is paired with its caption text from Strings, and
        /// SetValue later addresses rows by these keys.
        /// </summary>
        private static readonly ResultRow<AnalysisTableRows>[] AnalysisTable = {
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.StartDate, Strings.ResultsStartDate),
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.TotalDuration, Strings.ResultsTotalDuration),
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.UsedConfiguration, Strings.ResultsConfigUsed),
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.AnalysisCount, Strings.ResultsAnalysisCount),
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.SoftwareVersion, Strings.SoftwareVersion),
            new ResultRow<AnalysisTableRows>(AnalysisTableRows.TesterFirmwareVersion, Strings.TesterFirmwareVersion)
        };

        public AnalysisResultTable(DataGridView dataGridView)
            : base("Results Analysis", AnalysisTable, dataGridView) { }

        public void SetDuration(TimeSpan duration) {
            SetValue(AnalysisTableRows.TotalDuration, Core.Utils.GetDurationString(duration));
        }

        public void SetAnalysis(IAnalysisParameters parameters, IResultData results) {
            // A StartTime equal to DateTime.MinValue is treated as unset and shown as "-". Any
            // other time is formatted with the invariant culture, so the text does not depend on
            // the machine's regional settings.
            SetValue(AnalysisTableRows.StartDate, !results.StartTime.Equals(DateTime.MinValue)
                ? results.StartTime.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-");

            TimeSpan totalDuration = results.TotalDuration;

            SetValue(AnalysisTableRows.TotalDuration, Core.Utils.GetDurationString(totalDuration));
            if (parameters != null) {
                SetValue(AnalysisTableRows.UsedConfiguration, parameters.MeasurementParams.Name);
                // Shows completed analyses against the configured repeat count; for example, 2
                // analyses with TimesRepeatAnalysis 5 gives "2 / 5".
                SetValue(AnalysisTableRows.AnalysisCount, Core.Utils.Format("{0} / {1}",
                    results.AnalysisCount, parameters.MeasurementParams.TimesRepeatAnalysis));
                SetValue(AnalysisTableRows.SoftwareVersion, parameters.SoftwareVersion);
                SetValue(AnalysisTableRows.TesterFirmwareVersion, parameters.TesterFirmwareVersion);
            } else {
                SetValue(AnalysisTableRows.UsedConfiguration, "-");
                SetValue(AnalysisTableRows.AnalysisCount, Core.Utils.Format("{0} / 1", results.AnalysisCount));
                SetValue(AnalysisTableRows.SoftwareVersion, "-");
                SetValue(AnalysisTableRows.TesterFirmwareVersion, "-");
            }
        }
    }
}
