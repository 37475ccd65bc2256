/*
 * Fills a four-row result grid for re-charging. Its row keys and labels come from the static table
 * passed to the ResultDataTable base. SetPoint takes one charger sample and the running results,
 * and writes the sample's time, the post-charge energy and the post-charge capacity. Once
 * re-charging has finished, it also writes the charger's current.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using BelnoRo.Text;
using System;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    internal class ReChargeResultTable : ResultDataTable<ReChargeTableRows>
    {
        public ReChargeResultTable(DataGridView dataGridView)
            : base("Results Battery Re-Charging", ReChargeTable, dataGridView)
        { }

        public void SetPoint(IChargerData data, IResultData results)
        {
            const int column = 0; // Const Column '' /Time
            var utcMs = data.TimeMS;
            var offsetZero = new DateTime(0L);
            // Adding TimeMS to tick zero turns the millisecond count into a clock reading. For
            // example, 3,725,000 ms formats as 01:02:05, and whole days are dropped by HH:mm:ss.
            DateTime actualTimeStamp = offsetZero.AddMilliseconds(utcMs);
            SetValue((ReChargeTableRows)column, Core.Utils.Format(actualTimeStamp.ToString("HH:mm:ss")));
            SetValue(ReChargeTableRows.MeasuredEnergy, results.MeasuredPostChargeEnergy.ToString("0.00"));
            SetValue(ReChargeTableRows.MeasuredCapacity, results.MeasuredPostChargeCapacity.ToString("0.00"));
            // Until this flag is set, the end-current row keeps whatever it held before.
            if (results.FinishedReCharge)
            {
                SetValue(ReChargeTableRows.EndCurrent, Core.Utils.Format("{0:0.00}", data.ChargeCurrent));
            }
        }

        private static readonly ResultRow<ReChargeTableRows>[] ReChargeTable = new ResultRow<ReChargeTableRows>[]
        {
            new ResultRow<ReChargeTableRows>(ReChargeTableRows.Duration, Strings.ResultsPostChargingDuration),
            new ResultRow<ReChargeTableRows>(ReChargeTableRows.MeasuredEnergy, Strings.PostChargeEnergy),
            new ResultRow<ReChargeTableRows>(ReChargeTableRows.MeasuredCapacity, Strings.PostChargeCapacity),
            new ResultRow<ReChargeTableRows>(ReChargeTableRows.EndCurrent, Strings.ResultsPostChargingEndCurrent),
        };
    }
}
