using BelnoRo.Core.Logic;
using BelnoRo.Text;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Charger summary over the pre- and re-charge of the analysis.
    /// </summary>
    internal class ChargeResultTable : ResultDataTable<AnalysisChargerTableRows>
    {
        public ChargeResultTable(DataGridView dataGridView)
            : base("Results Charger", ChargeTable, dataGridView)
        { }

        public void SetPoint(IResultData results)
        {
            SetValue(AnalysisChargerTableRows.MaximumChargeCurrent, results.MaxChargeCurrent.ToString("0.00"));
            SetValue(AnalysisChargerTableRows.MaximumChargeVoltage, results.MaxChargeVoltage.ToString("0.00"));
            SetValue(AnalysisChargerTableRows.AverageCurrent, results.GetAverageChargeCurrent().ToString("0.00"));
            SetValue(AnalysisChargerTableRows.AverageVoltage, results.GetAverageChargeVoltage().ToString("0.00"));
        }

        private static readonly ResultRow<AnalysisChargerTableRows>[] ChargeTable =
        {
            new ResultRow<AnalysisChargerTableRows>(AnalysisChargerTableRows.MaximumChargeCurrent, "Maximum charge current (A)"),
            new ResultRow<AnalysisChargerTableRows>(AnalysisChargerTableRows.MaximumChargeVoltage, "Maximum charge voltage (V)"),
            new ResultRow<AnalysisChargerTableRows>(AnalysisChargerTableRows.AverageCurrent, "Average charge current (A)"),
            new ResultRow<AnalysisChargerTableRows>(AnalysisChargerTableRows.AverageVoltage, Strings.ChargerVoltage),
        };
    }
}
