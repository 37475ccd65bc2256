/*
 * Wraps a MeasurementModificationPanel behind a checkbox: the inner panel can be edited only while
 * the box is ticked. Every method and property here passes straight through to the inner panel,
 * with no state of its own. Defaults such as one cycle with pre-charge, discharge and re-charge on
 * come from the inner panel's designer settings.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    /**
     * SwitchableMeasurementModificationPanel
     * This usercontrol panel will show measurement process and allow to change the measurement process
     */
    public partial class SwitchableMeasurementModificationPanel : UserControl
    {
        public SwitchableMeasurementModificationPanel()
        {
            InitializeComponent();
        }

        internal void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            measurementModificationPanel.ChangeMeasurementParameters(parms);
        }

        /// <summary>
        /// Returns whatever the inner panel reports for the given slot, battery and measurement
        /// parameters.
        /// </summary>
        internal bool UpdateParameters(IBatterySlot bSlot, BatteryParameters battery,
            MeasurementParameters measurement)
        {
            return measurementModificationPanel.UpdateParameters(bSlot, battery, measurement);
        }

        #region Properties
        /// <summary>
        /// Reads and writes go to the inner panel, so these properties always reflect its current
        /// state, including edits the user makes there.
        /// </summary>
        public bool HideBMSTracking
        {
            get => measurementModificationPanel.HideBMSTracking;
            set => measurementModificationPanel.HideBMSTracking = value;
        }

        public bool DoPreCharge
        {
            get => measurementModificationPanel.DoPreCharge;
            set => measurementModificationPanel.DoPreCharge = value;
        }

        public bool DoDischarge
        {
            get => measurementModificationPanel.DoDischarge;
            set => measurementModificationPanel.DoDischarge = value;
        }

        public bool DoReCharge
        {
            get => measurementModificationPanel.DoReCharge;
            set => measurementModificationPanel.DoReCharge = value;
        }

        public bool MeasureChargeCurrent
        {
            get => measurementModificationPanel.MeasureChargeCurrent;
            set => measurementModificationPanel.MeasureChargeCurrent = value;
        }

        public bool DoBMSTracking
        {
            get => measurementModificationPanel.DoBMSTracking;
            set => measurementModificationPanel.DoBMSTracking = value;
        }

        public int CycleCount
        {
            get => measurementModificationPanel.CycleCount;
            set => measurementModificationPanel.CycleCount = value;
        }
        #endregion
        /// <summary>
        /// This runs only when the tick changes, not at construction.
        /// </summary>
        private void cbChangeMeasurementProcess_CheckedChanged(object sender, EventArgs e)
        {
            //Enable when button is check, and disable if still unchecked.
            measurementModificationPanel.Enabled = cbChangeMeasurementProcess.Checked;
        }
    }
}
