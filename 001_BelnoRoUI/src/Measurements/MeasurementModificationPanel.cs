/*
 * Edits how a measurement runs: the number of cycles, the pre-charge, discharge and recharge
 * phases, BMS tracking and charge-current measurement. UpdateParameters stores the slot, battery
 * and measurement, and ApplyMeasurement copies them into the controls, combined with the global
 * Settings defaults. ChangeMeasurementParameters later writes the control state back into a
 * MeasurementParameters. Whether a profile license is enabled decides the highest cycle count the
 * user can pick.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.UI.Measurements
{
    public partial class MeasurementModificationPanel : UserControl
    {
        private const int MaximumAllowedCyclesWithLicense = 999;
        private const int MaximumAllowedCyclesNoLicense = 5;
        private IBatterySlot _slot;
        private BatteryParameters _battery;
        private MeasurementParameters _measurement;
        /// <summary>
        /// Stays -1 until InitializeCustom runs in the constructor.
        /// </summary>
        private int _maximumCycleCount = -1;

        public MeasurementModificationPanel()
        {
            InitializeComponent();
            InitializeCustom();
        }

        private void InitializeCustom()
        {
            // The license is read once, at construction, so a later license change does not alter
            // the limit of an existing panel.
            _maximumCycleCount = ProfileLicense.HasEnabledLicense ? MaximumAllowedCyclesWithLicense : MaximumAllowedCyclesNoLicense;
        }

        internal void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            // These three lines run even when the panel is disabled. Pre-charge and recharge
            // survive only if the global default allows them, and charge-current measurement is
            // switched on if either source asks for it. For example, MustReCharge true with
            // DefaultDoReCharge false gives false.
            parms.MustReCharge = parms.MustReCharge && Settings.Current.DefaultDoReCharge;
            parms.MustPreCharge = parms.MustPreCharge && Settings.Current.DefaultDoPreCharge;
            parms.MeasureChargeCurrent = parms.MeasureChargeCurrent || Settings.Current.EnableChargeCurrentMeasurement;
            if (!Enabled) return;

            // CycleCount turns the numeric decimal into an int.
            parms.TimesRepeatAnalysis = CycleCount;
            parms.MustPreCharge = DoPreCharge;
            parms.MustDischarge = DoDischarge;
            parms.MustReCharge = DoReCharge;
            parms.TrackBatteryBMS = DoBMSTracking;
            parms.MeasureChargeCurrent = MeasureChargeCurrent;
        }

        internal bool UpdateParameters(IBatterySlot bSlot, BatteryParameters battery, MeasurementParameters measurement)
        {
            _slot = bSlot;
            _battery = battery;
            _measurement = measurement;

            // Children are disabled before the null check, so a missing battery or measurement
            // leaves every control disabled.
            SetEnabled(_battery != null && _measurement != null);

            if (battery == null || measurement == null) return false;

            ApplyMeasurement();
            return true;
        }

        private void SetEnabled(bool enabled)
        {
            // Sets only the direct children of the panel. ApplyMeasurement then overrides some of
            // them one by one.
            Controls.Cast<Control>().ForEach(c => c.Enabled = enabled);
        }

        private void ApplyMeasurement()
        {
            SetEnabled(_battery != null && _measurement != null);

            cbDoPreCharge.Checked = _measurement.MustPreCharge && Settings.Current.DefaultDoPreCharge;
            cbDoDischarge.Checked = _measurement.MustDischarge;
            cbDoReCharge.Checked = _measurement.MustReCharge && Settings.Current.DefaultDoReCharge;
            // With no slot or device the null-conditional falls back to true, so the relay option
            // is offered.
            cbEnableChargeRelay.Checked = (_slot?.Device?.BaseDevice.CanMeasureChargeCurrent ?? true)  &&
                                          (_measurement.MeasureChargeCurrent || Settings.Current.EnableChargeCurrentMeasurement);
            cbEnableChargeRelay.Enabled = _slot?.Device?.BaseDevice.CanMeasureChargeCurrent ?? true;

            cbBMSTracking.Enabled = _battery.HasBMS && !_battery.ForceBMSTracking;
            // && binds tighter than ||, so ForceBMSTracking checks the box even when HasBMS is
            // false.
            cbBMSTracking.Checked = _battery.HasBMS && _measurement.TrackBatteryBMS || _battery.ForceBMSTracking;

            // Pre-charge and discharge can only be edited when the measurement runs one cycle.
            cbDoPreCharge.Enabled = cbDoDischarge.Enabled = _measurement.TimesRepeatAnalysis == 1;
            UpdateMaximumCycleCount();
        }

        private void UpdateMaximumCycleCount()
        {
            numCycleCount.Enabled = true;
            // The maximum is raised to a stored count above the limit, so setting Value below
            // cannot fall outside the range. Example: no license (limit 5) and a stored count of
            // 10 give Maximum 10.
            numCycleCount.Maximum = _measurement.TimesRepeatAnalysis > _maximumCycleCount ? _measurement.TimesRepeatAnalysis : _maximumCycleCount;
            // A changed Value raises ValueChanged, which sets the pre-charge and discharge boxes
            // again.
            numCycleCount.Value = _measurement.TimesRepeatAnalysis;
        }

        private void numCycleCount_ValueChanged(object sender, EventArgs e)
        {
            // More than one cycle forces pre-charge and discharge on and locks them. Going back to
            // 1 restores them from the measurement and settings.
            cbDoPreCharge.Enabled = cbDoDischarge.Enabled = numCycleCount.Value == 1;

            if (numCycleCount.Value == 1)
            {
                cbDoPreCharge.Checked = _measurement.MustPreCharge && Settings.Current.DefaultDoPreCharge;
                cbDoDischarge.Checked = _measurement.MustDischarge;
            }
            else
            {
                cbDoPreCharge.Checked = cbDoDischarge.Checked = true;
            }
        }


        #region Properties

        public bool HideBMSTracking { get { return !cbBMSTracking.Visible; } set { cbBMSTracking.Visible = !value; } }

        public bool DoPreCharge { get { return cbDoPreCharge.Checked; } set { cbDoPreCharge.Checked = value; } }

        public bool DoDischarge { get { return cbDoDischarge.Checked; } set { cbDoDischarge.Checked = value; } }

        public bool DoReCharge { get { return cbDoReCharge.Checked; } set { cbDoReCharge.Checked = value; } }

        public bool MeasureChargeCurrent { get { return cbEnableChargeRelay.Checked; } set { cbEnableChargeRelay.Checked = value; } }

        public bool DoBMSTracking { get { return cbBMSTracking.Checked; } set { cbBMSTracking.Checked = value; } }

        /// <summary>
        /// The setter must stay within the numeric's Minimum of 1 and its current Maximum.
        /// </summary>
        public int CycleCount { get { return (int)numCycleCount.Value; } set { numCycleCount.Value = value; } }

        #endregion
    }
}
