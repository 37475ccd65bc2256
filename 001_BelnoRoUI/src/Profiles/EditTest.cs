/*
 * Lets the user edit a MeasurementParameters object for one battery and an optional slot, and
 * writes the changes straight into that object. The constructor copies the stored mode flags and
 * repeat count into unbound controls, applies the repeat rules, then binds the BindingSource to
 * the measurement. It then builds the discharge-step grid over DischargePluginProfile and sets the
 * BMS boxes from the battery. The add, remove and move buttons change that list directly, and the
 * grid follows through its binding. OK writes the mode flags back, validates, and closes with
 * DialogResult.OK.
 */
#region Using

using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

#endregion Using

namespace BelnoRo.UI.Profiles
{
    /// <summary>
    /// Dialog to change all the settings concerning the test/measurement.
    /// </summary>
    internal partial class EditTest : Form
    {
        #region Globals

        /// <summary>
        /// All settings related to the measurement.
        /// </summary>
        private readonly MeasurementParameters _measurement;

        /// <summary>
        /// Battery whose HasBMS and ForceBMSTracking drive the BMS boxes; it is also passed to
        /// Validate and to every plugin settings form.
        /// </summary>
        private readonly BatteryParameters _battery;

        /// <summary>
        /// May be null. When set, its DeviceRatings go to plugin forms, and OK is enabled only if
        /// the battery's MayUpdate() allows it.
        /// </summary>
        private readonly IBatterySlot _batterySlot;

        #endregion Globals

        /// <summary>
        /// Initializes a new instance of the <see cref="EditTest"/> class.
        /// </summary>
        public EditTest(MeasurementParameters measurement, BatteryParameters battery, IBatterySlot bSlot)
        {
            _battery = battery;
            _measurement = measurement;
            _batterySlot = bSlot;

            this.BeginIgnoreDPI();
            InitializeComponent();
            // Runs before UpdateMeasurementPosibilities so the repeat rules see the stored repeat
            // state. Checking cbAnalysisRepeats here also raises CheckedChanged, which runs those
            // rules once more.
            ApplyStoredMeasurementProfile();
            UpdateMeasurementPosibilities();
            // The designer only set the item type; from here the bound controls show this
            // instance's values.
            dataSourceApplication.DataSource = measurement;

            InitializeDischargeModules();

            cbTrackBMSData.Enabled = cbReadBMSEventLog.Enabled = battery.HasBMS;
            if (battery.HasBMS && battery.ForceBMSTracking)
            {
                //...ensure the setting that enables tracking BMS data is set
                measurement.TrackBatteryBMS = true;
            }

            //ensure the GUI is updated to the expected setting
            if (!cbTrackBMSData.Checked && battery.ForceBMSTracking)
            {
                // This check does not test HasBMS, so a battery with ForceBMSTracking but no BMS
                // still ends up with a checked, disabled box.
                cbTrackBMSData.CheckState = CheckState.Checked;
            }

            cbReadBMSEventLog.Enabled = battery.HasBMS;
            // With tracking forced, the box is locked so the user cannot turn it off.
            cbTrackBMSData.Enabled = (battery.HasBMS) && (!battery.ForceBMSTracking);

            // Example: HasBMS false, ForceBMSTracking false and a stored TrackBatteryBMS of true
            // leaves the box disabled, so it is unchecked here.
            if (cbTrackBMSData.Checked && !cbTrackBMSData.Enabled && !battery.ForceBMSTracking)
            {
                //"disable" checkbox without actually loosing the previous "state"
                cbTrackBMSData.Checked = false;
            }
            if (cbReadBMSEventLog.Checked && !cbReadBMSEventLog.Enabled)
            {
                //"disable" checkbox without actually loosing the previous "state" 
                cbReadBMSEventLog.Checked = false;
            }

            // With no slot, OK stays enabled whatever the battery reports.
            if (_batterySlot != null)
            {
                //disable buttons if any battery is connected
                btOk.Enabled = battery.MayUpdate();
            }
        }

        /// <summary>
        /// Maps AnalysisMode flags onto the two mode boxes. Example: a stored TimesRepeatAnalysis
        /// of 3 gives repeats checked and a count of 3. A stored count below 1 would fall outside
        /// the designer Minimum of 1.
        /// </summary>
        private void ApplyStoredMeasurementProfile()
        {
            if (_measurement == null)
            {
                return;
            }

            cbPreCharging.Checked = _measurement.AnalysisMode.HasFlag(AnalysisMode.DO_PRE_CHARGE);
            cbDischarge.Checked = _measurement.AnalysisMode.HasFlag(AnalysisMode.DO_DISCHARGE);
            cbAnalysisRepeats.Checked = _measurement.TimesRepeatAnalysis > 1;
            numAnalysisCount.Value = _measurement.TimesRepeatAnalysis;
        }

        private void ApplyChosenMeasurementProfile()
        {
            // Starts from NONE, so any stored flag not set below is dropped from AnalysisMode.
            var profile = AnalysisMode.NONE;
            // While repeats are on, the mode boxes are disabled but still counted, because
            // UpdateMeasurementPosibilities forces both checked. Example: both checked with
            // recharge 80 gives DO_PRE_CHARGE | DO_DISCHARGE | DO_POST_CHARGE.
            if ((cbAnalysisRepeats.Checked) || (cbPreCharging.Enabled))
            {
                if (cbPreCharging.Checked)
                {
                    profile |= AnalysisMode.DO_PRE_CHARGE;
                }
            }
            if ((cbAnalysisRepeats.Checked) || (cbDischarge.Enabled))
            {
                if (cbDischarge.Checked)
                {
                    profile |= AnalysisMode.DO_DISCHARGE;
                }
            }
            // DO_POST_CHARGE depends only on the recharge level, not on the boxes above. A level of 0
            // leaves it out.
            if (numChargePercentage.Value > 0)
            {
                profile |= AnalysisMode.DO_POST_CHARGE;
            }

            _measurement.AnalysisMode = profile;
            // When repeats are off, Maximum is 1, so this always writes 1.
            _measurement.TimesRepeatAnalysis = (int)numAnalysisCount.Value;
        }

        #region Events

        #region Buttons

        /// <summary>
        /// Any exception from applying or closing ends in an error box, and the dialog stays open.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes into the shared measurement before validation, so choosing No below
                // leaves these writes in place.
                ApplyChosenMeasurementProfile();

                try
                {
                    _measurement.Validate(null, _battery);
                }
                catch (Exception ex)
                {
                    // Yes accepts the parameters despite the validation error and closes with OK;
                    // No returns and keeps the dialog open.
                    if (MessageBox.Show(this, ex.Message, Strings.InvalidTestParameters,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                Close(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Strings.StateError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// btCancel is also the form's CancelButton, so Escape ends up here too.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            Close(false);
        }

        #endregion Buttons

        /// <summary>
        /// Close this dialog.
        /// </summary>
        private void Close(bool ok)
        {
            //just close the window and let WinForms do the rest
            DialogResult = (ok) ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Determines whether analysis can be repeated.
        /// </summary>
        private void UpdateMeasurementPosibilities()
        {
            // The mode boxes are locked while repeats are on, and they are forced checked below.
            numAnalysisCount.Enabled = cbAnalysisRepeats.Checked;
            cbPreCharging.Enabled = !cbAnalysisRepeats.Checked;
            cbDischarge.Enabled = !cbAnalysisRepeats.Checked;

            if (!cbPreCharging.Checked && cbAnalysisRepeats.Checked)
            {
                //charging is needed for analysis repeats
                cbPreCharging.Checked = true;
            }

            if (!cbDischarge.Checked && cbAnalysisRepeats.Checked)
            {
                //discharging is needed for analysis repeats
                cbDischarge.Checked = true;
            }

            // Setting Maximum to 1 also clamps the up-down's Value to 1, matching
            // TimesRepeatAnalysis.
            if (!cbAnalysisRepeats.Checked)
            {
                numAnalysisCount.Minimum = 1;
                numAnalysisCount.Maximum = 1;
                _measurement.TimesRepeatAnalysis = 1;
            }
            else
            {
                // Only a count of 1 moves to the 2..9999 range, and raising Minimum to 2 clamps
                // Value up to 2. A stored count that is already above 1 keeps its current bounds,
                // such as the designer's 1 minimum at startup.
                if (_measurement.TimesRepeatAnalysis == 1)
                {
                    numAnalysisCount.Minimum = 2;
                    numAnalysisCount.Maximum = 9999;
                    _measurement.TimesRepeatAnalysis = 2;
                }
            }
        }

        private void cbAnalysisRepeats_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMeasurementPosibilities();
        }

        /// <summary>
        /// Columns read the Duration and DisplayAction properties of each profile item. Turning off
        /// auto-generation keeps other properties out of the grid.
        /// </summary>
        private void InitializeDischargeModules()
        {
            dgvDischargeSteps.AutoGenerateColumns = false; //disable UI generation of columns

            //create and add columns manually
            var dataColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = Strings.GeneralEndCondition,
                DataPropertyName = "Duration",
                ValueType = typeof(string),
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            dgvDischargeSteps.Columns.Add(dataColumn);
            dataColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = Strings.GeneralValue,
                DataPropertyName = "DisplayAction",
                ValueType = typeof(string),
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            dgvDischargeSteps.Columns.Add(dataColumn);

            //set columns width
            dgvDischargeSteps.Columns[0].Width = 100;

            // A binding failure in the grid raises this event.
            dgvDischargeSteps.DataError += dgvDischargeSteps_DataError;

            lbMeasurementPlugins.DisplayMember = "Name"; //this is required to resolve the ToString() name bug

            // Fills the plugin list before rows exist, while the profile count still matches the
            // stored list.
            UpdateMeasurementPlugins();
            // Rows created by this binding raise RowsAdded, which sets whether the loop box is
            // available.
            dgvDischargeSteps.DataSource = _measurement.DischargePluginProfile;
        }

        /// <summary>
        /// Rebuilds the plugin list after every add or remove. Single-measurement plugins are
        /// offered only while the profile is empty, so they disappear once any step exists.
        /// </summary>
        private void UpdateMeasurementPlugins()
        {
            // BeginUpdate and EndUpdate hold repainting until the list is rebuilt.
            lbMeasurementPlugins.BeginUpdate();
            lbMeasurementPlugins.Items.Clear();
            if (!_measurement.UsesAdvancedPlugin)
            {
                lbMeasurementPlugins.Enabled = true;

                var whatToAdd = PluginManager.GetMeasurmentPlugins().Where(
                        plugin =>
                            // only add single shot plugins to the list, if
                            // there are no other plugins in the list
                            (_measurement.DischargePluginProfile.Count == 0) ||
                            !(plugin is ISingleMeasurementPlugin));

                foreach (var plugin in whatToAdd)
                {
                    lbMeasurementPlugins.Items.Add(plugin);
                }
            }
            else
            {
                lbMeasurementPlugins.Enabled = false;
                // The only item is then a string, which is not an IMeasurementPlugin, so Add does
                // nothing with it.
                lbMeasurementPlugins.Items.Add(Strings.OnlyOneSingleMeasurementAllowed);
            }
            lbMeasurementPlugins.EndUpdate();
        }

        private void dgvDischargeSteps_DataError(object sender, DataGridViewDataErrorEventArgs ea)
        {
            // warning when editing a BindingSource couldn't be perfomed
            Program.ShowMessageWindow(Strings.SettingsDialogRowAdd + ea.Exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning, null);
        }

        private void lbMeasurementPlugins_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click adds the selected plugin, the same as the Add button.
            btnAddMeasurement_Click(sender, e);
        }

        private void btnAddMeasurement_Click(object sender, EventArgs e)
        {
            var index = lbMeasurementPlugins.SelectedIndex;

            if (index < 0)
            {
                return;
            }

            var t = lbMeasurementPlugins.Items[index] as IMeasurementPlugin;
            if (t != null)
            {
                // Clears earlier settings so each new step starts from the plugin's defaults
                // before its form opens.
                t.ResetSettings();
                // If the user cancels the form, no step is added.
                if (t.ShowSettingsForm(this, ApplyDeviceRatings, _battery))
                {
                    _measurement.DischargePluginProfile.Add(new DischargePluginPoint(t));
                }
            }

            UpdateMeasurementPlugins();
        }

        #region DischargeStatesGroupBox

        private void btnRemoveMeasurement_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgvDischargeSteps.SelectedRows)
            {
                // MultiSelect is off, so at most one row is removed. The grid index equals the
                // list index because the grid is bound and its columns are not sortable.
                _measurement.DischargePluginProfile.RemoveAt(row.Index);
            }

            UpdateMeasurementPlugins();
        }

        private void btnMoveMeasurePointUp_Click(object sender, EventArgs e)
        {
            // Leaves out row 0, which has nowhere to move up. Example: selected row 2 swaps with
            // row 1, and row 1 becomes selected.
            var MovementUp = dgvDischargeSteps.SelectedRows.Cast<DataGridViewRow>()
                                                           .Where(row => (row.Index - 1) >= 0);
            foreach (var row in MovementUp)
            {
                Swap(_measurement.DischargePluginProfile, row.Index, row.Index - 1);
                dgvDischargeSteps.Rows[row.Index - 1].Selected = true;
            }
        }

        private void btnMoveMeasurePointDown_Click(object sender, EventArgs e)
        {
            // Leaves out the last row, which has nowhere to move down.
            var MovementDown = dgvDischargeSteps.SelectedRows.Cast<DataGridViewRow>()
                                                             .Where(row => (row.Index + 1) < _measurement.DischargePluginProfile.Count);
            foreach (var row in MovementDown)
            {
                Swap(_measurement.DischargePluginProfile, row.Index, row.Index + 1);
                dgvDischargeSteps.Rows[row.Index + 1].Selected = true;
            }
        }

        private void dgvDischargeSteps_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header cell double-click has RowIndex -1.
            if (e.RowIndex < 0)
            {
                return;
            }

            var plugin = _measurement.DischargePluginProfile[e.RowIndex];
            IMeasurementPlugin measurementPlugin;
            // If the point cannot give back its plugin, or the user cancels the form, the step
            // stays unchanged.
            if (plugin.TryGetPlugin(out measurementPlugin) &&
                measurementPlugin.ShowSettingsForm(this, ApplyDeviceRatings, _battery))
            {
                plugin.Update(measurementPlugin);
            }
        }

        private void dgvDischargeSteps_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            UpdateLoopMeasurmentStepsAvailability();
        }

        private void dgvDischargeSteps_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            UpdateLoopMeasurmentStepsAvailability();
        }

        private void UpdateLoopMeasurmentStepsAvailability()
        {
            // Looping needs at least two steps; with 0 or 1 steps the box is disabled and, below,
            // unchecked.
            cbLoopMeasurementSteps.Enabled = _measurement.DischargePluginProfile.Count > 1;

            if (cbLoopMeasurementSteps.Checked && !cbLoopMeasurementSteps.Enabled)
            {
                cbLoopMeasurementSteps.Checked = false;
            }
        }

        /// <summary>
        /// Swaps values between indices.
        /// </summary>
        /// <typeparam name="T">DataType.</typeparam>
        private static void Swap<T>(BindingList<T> list, Int32 first, Int32 second)
        {
            // Assigning through the BindingList indexer raises ItemChanged for both positions. The
            // grid refreshes those rows without RowsAdded or RowsRemoved.
            T temp = list[first];
            list[first] = list[second];
            list[second] = temp;
        }

        #endregion DischargeStatesGroupBox

        #endregion Events

        private DeviceRatings ApplyDeviceRatings
        {
            // Uses the slot's ratings when a slot exists and its ratings are non-null; otherwise
            // it uses PluginManager.HighestDeviceRatings.
            get { return _batterySlot?.DeviceRatings ?? PluginManager.HighestDeviceRatings; }
        }
    }
}
