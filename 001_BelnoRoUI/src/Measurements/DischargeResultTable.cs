using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using BelnoRo.Text;
using System;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    internal class DischargeResultTable : ResultDataTable<DischargeTableRows>
    {
        public DischargeResultTable(DataGridView dataGridView)
            : base("Results Battery Discharging", DischargeTable, dataGridView)
        { }

        public void SetPoint(IDischargerData data, IResultData results)
        {
            SetValue(DischargeTableRows.VoltageOpen, data.VBatUnLoad.ToString("0.00"));
            SetValue(DischargeTableRows.VoltageLoaded, data.VBatLoad.ToString("0.00"));
            SetValue(DischargeTableRows.AverageVoltage, results.GetAverageDischargeVoltage().ToString("0.00"));
            SetValue(DischargeTableRows.AverageCurrent, results.GetAverageDischargeCurrent().ToString("0.00"));
            SetValue(DischargeTableRows.Capacity, results.MeasuredDischargeCapacity.ToString("0.00"));
            SetValue(DischargeTableRows.Energy, results.MeasuredDischargeEnergy.ToString("0.00"));
            // The point's own time, as in the charge tables: DischargeDuration holds the last
            // kept point only once the discharge has finished.
            SetValue(DischargeTableRows.Duration, Core.Utils.GetDurationString(TimeSpan.FromMilliseconds(data.TimeMS)));
        }

        /// <summary>
        /// The turn-off voltage and the results against the battery's ratings are known only when
        /// the discharge has finished.
        /// </summary>
        public void DischargeFinished(IResultData results, IAnalysisParameters parameters)
        {
            SetValue(DischargeTableRows.TurnOffVoltage, results.MinDischargeVoltage.ToString("0.00"));
            var battery = parameters?.BatteryParams;
            if (battery == null)
                return;
            if (battery.NominalVoltage > 0)
                SetValue(DischargeTableRows.VoltageExpectedPersentage, Core.Utils.Format("{0:0} %", results.GetAverageDischargeVoltage() / battery.NominalVoltage * 100));
            if (battery.RatedCapicity > 0)
                SetValue(DischargeTableRows.ChargeExpectedPersentage, Core.Utils.Format("{0:0} %", results.MeasuredDischargeCapacity / battery.RatedCapicity * 100));
        }

        private static readonly ResultRow<DischargeTableRows>[] DischargeTable =
        {
            new ResultRow<DischargeTableRows>(DischargeTableRows.VoltageOpen, Strings.GeneralOpenVoltageWithUnit),
            new ResultRow<DischargeTableRows>(DischargeTableRows.VoltageLoaded, Strings.GeneralLoadVoltageWithUnit),
            new ResultRow<DischargeTableRows>(DischargeTableRows.AverageVoltage, "Average voltage (V)"),
            new ResultRow<DischargeTableRows>(DischargeTableRows.AverageCurrent, "Average current (A)"),
            new ResultRow<DischargeTableRows>(DischargeTableRows.Capacity, Strings.GeneralCapacityWithUnit),
            new ResultRow<DischargeTableRows>(DischargeTableRows.Energy, Strings.GeneralEnergyWithUnit),
            new ResultRow<DischargeTableRows>(DischargeTableRows.TurnOffVoltage, "Turn-off voltage (V)"),
            new ResultRow<DischargeTableRows>(DischargeTableRows.Duration, "Discharge duration"),
            new ResultRow<DischargeTableRows>(DischargeTableRows.VoltageExpectedPersentage, "Voltage of expected"),
            new ResultRow<DischargeTableRows>(DischargeTableRows.ChargeExpectedPersentage, "Capacity of expected"),
        };
    }
}
