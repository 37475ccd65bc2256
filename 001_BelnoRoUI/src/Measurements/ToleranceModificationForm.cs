/*
 * Dialog that collects four tolerance values in numeric fields and exposes them through
 * IToleranceModification. The copy constructor carries a previous dialog's values into a new one.
 */
using System;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic.Data;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    public partial class ToleranceModificationForm : Form, IToleranceModification
    {
        public ToleranceModificationForm()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
        }

        /// <summary>
        /// this() builds the controls first. A null prev keeps the designer defaults.
        /// </summary>
        public ToleranceModificationForm(ToleranceModificationForm prev) : this()
        {
            if (prev != null)
            {
                numBatteryImpedance.Value = prev.numBatteryImpedance.Value;
                numCapicityRemaining.Value = prev.numCapicityRemaining.Value;
                numOutputVoltageTolerance.Value = prev.numOutputVoltageTolerance.Value;
                numPauseBetweenDischargeAndCharge.Value = prev.numPauseBetweenDischargeAndCharge.Value;
            }
        }

        /// <summary>
        /// The designer gives btOk DialogResult Cancel, so this handler sets OK.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        public float ChargerVoltageTolerance => (float)numOutputVoltageTolerance.Value;
        /// <summary>
        /// The field holds remaining capacity. For example, the default 70 yields a tolerance of
        /// 30.
        /// </summary>
        public float CapacityTolerance => 100f - (float)numCapicityRemaining.Value;
        public float Impedance => (float)numBatteryImpedance.Value;
        /// <summary>
        /// The cast to int drops any fractional part.
        /// </summary>
        public int BatteryCooldownPeriod => (int)numPauseBetweenDischargeAndCharge.Value;
    }
}
