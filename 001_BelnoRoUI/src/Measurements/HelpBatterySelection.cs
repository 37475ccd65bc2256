/*
 * Runs a two-step dialog with a voltage page and a capacity and energy page, where Next and Back
 * only move the tab index. Next on the last page closes the form with DialogResult.OK. The second
 * constructor only stores the caller's combo box and numeric controls in properties.
 */
using System;
using BelnoRo.Core.GUI;
using BelnoRo.Logic.Preferences;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    public partial class HelpBatterySelection : Form
    {
        #region constructor and destructor

        public HelpBatterySelection()
        {
            // The DPI call comes before InitializeComponent, so it runs before any designer
            // control exists.
            BelnoRo.Core.GUI.Extensions.FormExtensions.BeginIgnoreDPI(this);
            this.InitializeComponent();
        }
        /// <summary>
        /// Chains to this() so the controls are built first, then keeps references to the caller's
        /// controls, not copies.
        /// </summary>
        public HelpBatterySelection(ComboBox voltageRanges, NumericUpDown capacity, NumericUpDown energy)
            : this()
        {
            this.VoltageSelectionControl = voltageRanges;
            this.CapacityControl = capacity;
            this.EnergyControl = energy;
        }

        #endregion

        #region control events

        private void btNext_Click(object sender, EventArgs e)
        {
            // With two tabs, Next on index 0 moves to 1, and on index 1 (TabCount - 1) it ends the
            // dialog instead.
            if (selectionSteps.SelectedIndex < selectionSteps.TabCount - 1)
            {
                selectionSteps.SelectedIndex++;
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }
        private void btBack_Click(object sender, EventArgs e)
        {
            // Back stops at the first page and does nothing there.
            if (selectionSteps.SelectedIndex > 0)
            {
                --selectionSteps.SelectedIndex;
            }
        }

        #endregion

        #region properties

        public NumericUpDown CapacityControl { get; set; }
        public NumericUpDown EnergyControl { get; set; }
        public ComboBox VoltageSelectionControl { get; set; }

        #endregion
    }
}
