using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using BelnoRo.Text;
using System;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    internal class PreChargeResultTable : ResultDataTable<PreChargeTableRows>
    {
        public PreChargeResultTable(DataGridView dataGridView)
            : base("Results Battery Pre-Charging", PreChargeTable, dataGridView)
        { }

        public void SetPoint(IChargerData data, IResultData results)
        {
            // The time of the point is shown as a time of day since tick 0, like the re-charge
            // table.
            var actualTimeStamp = new DateTime(0L).AddMilliseconds(data.TimeMS);
            SetValue(PreChargeTableRows.Duration, actualTimeStamp.ToString("HH:mm:ss"));
            SetValue(PreChargeTableRows.MeasuredEnergy, results.MeasuredPreChargeEnergy.ToString("0.00"));
            SetValue(PreChargeTableRows.MeasuredCapacity, results.MeasuredPreChargeCapacity.ToString("0.00"));
            // The end current is known only once the pre-charge has finished.
            if (results.FinishedPreCharge)
            {
                SetValue(PreChargeTableRows.EndCurrent, Core.Utils.Format("{0:0.00}", data.ChargeCurrent));
            }
        }

        private static readonly ResultRow<PreChargeTableRows>[] PreChargeTable =
        {
            new ResultRow<PreChargeTableRows>(PreChargeTableRows.Duration, "Pre-charging duration"),
            new ResultRow<PreChargeTableRows>(PreChargeTableRows.MeasuredEnergy, Strings.GeneralEnergyWithUnit),
            new ResultRow<PreChargeTableRows>(PreChargeTableRows.MeasuredCapacity, Strings.GeneralCapacityWithUnit),
            new ResultRow<PreChargeTableRows>(PreChargeTableRows.EndCurrent, "Pre-charging end current (A)"),
        };
    }
}
