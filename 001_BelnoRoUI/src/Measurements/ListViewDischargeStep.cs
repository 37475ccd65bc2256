/*
 * Shows one measurement step as a two-column list row: what it measures and what ends it.
 */
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.UI.Measurements
{
    internal class ListViewDischargeStep : ListViewItem
    {
        public ListViewDischargeStep(IMeasurementPlugin step)
            : base(new string[2])
        {
            // Sub-item zero is the item's own text, so this fills the first column.
            SubItems[0].Text = step.GetMeasurementDescription();
            SubItems[1].Text = step.GetEndConditionDescription();
        }
    }
}
