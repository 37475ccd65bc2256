/*
 * Implements a dialog that either defines a new battery profile (parameterless constructor) or
 * sets up a test for one battery slot (slot constructor), based on the shared
 * `MeasurementStartForm` start-form behaviour. The user enters battery, charger, motor and current
 * values. `AutoUpdateForm` derives dependent fields and soft limits from these whenever an edited
 * numeric box loses focus after a change. On start, `GenerateBatteryProfile` or
 * `GenerateAnalysisParameters` turns the inputs into battery, charger and measurement parameters
 * and stores them in the inherited `AnalysisParameters`. `ValidParameters` then checks them,
 * asking the user to override some checks, before the form closes with a start action. The
 * `_createProfile` flag picks the constructor path, how test-type plugins are shown, and which
 * warning texts and limits apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements
{
    internal class GenerateMeasurementProfile : MeasurementStartForm, IMeasurementStartForm
    {
        /// <summary>
        /// Horizontal offset of each plugin panel inside the test-type group box.
        /// </summary>
        private const int SpacingVertical = 5;
        private const int MaxDescriptionWidth = 200;

        /// <summary>
        /// Holds the last tolerance form the user accepted; it is passed into every Generate call,
        /// and null there means no custom tolerances.
        /// </summary>
        private ToleranceModificationForm _toleranceForm;
        private BelnoRo.Core.GUI.Extensions.ToolTipWrapper _tooltip;
        /// <summary>
        /// Set only by the parameterless constructor, before `Initialize` runs, so that every
        /// `_createProfile` check in `Initialize` and the layout helpers already sees profile mode.
        /// </summary>
        private readonly bool _createProfile;

        /// <summary>
        /// Each flag below is set by its box's ValueChanged and cleared by its Validated handler,
        /// so the form is recalculated once per edit, when focus leaves the box, not on every
        /// keystroke.
        /// </summary>
        private bool numMotorPowerChanged;
        private bool numConstantCurrentChanged;
        private bool numMaximumPeakCurrentChanged;
        private bool numRatedCapacityChanged;
        private bool numRatedEnergyChanged;
        private bool numVoltageChanged;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbBatteryParameters;
        private System.Windows.Forms.GroupBox gbTestType;
        private System.Windows.Forms.RadioButton rbRatedEnergy;
        private System.Windows.Forms.RadioButton rbRatedCapacity;
        private System.Windows.Forms.Label lbChargeCurrent;
        private System.Windows.Forms.Label lbChemestry;
        private System.Windows.Forms.Label lbRated;
        private System.Windows.Forms.Label lbNominalVoltage;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.Label lbChargerOutputVoltage;
        private System.Windows.Forms.Label lbReChargePercentage;
        private System.Windows.Forms.Label lbMotorPower;
        private System.Windows.Forms.ComboBox cboxReChargePercentage;
        private BelnoRo.Core.GUI.NumericUpDownEx numRatedChargeVoltage;
        private BelnoRo.Core.GUI.NumericUpDownEx numRatedChargeCurrent;
        private System.Windows.Forms.ComboBox cboxChemistry;
        private BelnoRo.Core.GUI.NumericUpDownEx numRatedEnergy;
        private BelnoRo.Core.GUI.NumericUpDownEx numRatedCapacity;
        private BelnoRo.Core.GUI.NumericUpDownEx numMotorPower;
        private BelnoRo.Core.GUI.NumericUpDownEx numNominalVoltage;
        private System.Windows.Forms.GroupBox gbMeasurementIdentification;
        private BelnoRo.Core.GUI.AsciiOnlyTextBox txtBatteryIdentification;
        private System.Windows.Forms.Label lbChargerOutputVoltageUnit;
        private System.Windows.Forms.Label lbRatedChargeCurrentUnit;
        private System.Windows.Forms.Label lbRatedEnergyUnit;
        private System.Windows.Forms.Label lbRatedCapacityUnit;
        private System.Windows.Forms.Label lbMotorPowerUnit;
        private System.Windows.Forms.Label lbNominalVoltageUnit;
        private SwitchableMeasurementModificationPanel measurementModificationPanel;
        private System.Windows.Forms.Button btAddAdditionalMessage;
        private System.Windows.Forms.GroupBox gbChargeParameters;
        private System.Windows.Forms.GroupBox gbMotorParameters;
        private BelnoRo.Core.GUI.NumericUpDownEx numMotorPeakPower;
        private System.Windows.Forms.Label lbMotorPeakPower;
        private System.Windows.Forms.Label lbMotorPeakPowerUnit;
        private System.Windows.Forms.Button btCustomtest;
        private System.Windows.Forms.Label lbCustomBMSExplenation;
        private System.Windows.Forms.GroupBox gbCurrentParameters;
        private BelnoRo.Core.GUI.NumericUpDownEx numPeakCurrent;
        private System.Windows.Forms.Label lbPeakCurrent;
        private System.Windows.Forms.Label lbPeakCurrentUnit;
        private BelnoRo.Core.GUI.NumericUpDownEx numConstantCurrent;
        private System.Windows.Forms.Label lbConstantCurrent;
        private System.Windows.Forms.Label lbConstantCurrentUnit;
        private System.Windows.Forms.Button btChangeTolerances;
        private BelnoRo.Core.GUI.NumericUpDownEx numMaximumPeakCurrent;
        private System.Windows.Forms.Label lbMaximumPeakCurrent;
        private System.Windows.Forms.Label lbMaximumPeakCurrentUnit;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label tbError;
        /// <summary>
        /// Working parameter set filled by `GenerateAnalysisParameters`, which also assigns it to
        /// the inherited `AnalysisParameters`. The additional message and image from
        /// `btAddAdditionalMessage_Click` are kept here.
        /// </summary>
        private readonly AnalysisParameters _applicationParameters = new AnalysisParameters();
        /// <summary>
        /// Only started in profile mode; each tick re-runs the duplicate-name check on the
        /// identification box.
        /// </summary>
        private readonly Timer _textChangedTimeout = new Timer();
        /// <summary>
        /// Next free Y position for a plugin panel in the test-type group. Each added panel moves
        /// it down by the panel's height.
        /// </summary>
        private int _pluginYStart = 15;

        public GenerateMeasurementProfile()
        {
            // Must precede `Initialize`, which reads this flag to choose warning texts and how
            // plugin panels are laid out.
            _createProfile = true;
            Initialize();
            gbMeasurementIdentification.Text = Strings.BatteryIdentification;
            // Places the current group directly below the motor group and grows the form by that
            // group's height plus the 6-pixel gap.
            gbCurrentParameters.Top = gbMotorParameters.Bottom + 6;
            Height += gbCurrentParameters.Height + 6;
            gbCurrentParameters.Visible = true;
            Text = Strings.GenerateProfile;
            btStart.Text = Strings.Save;
            btCustomtest.Visible = false;
            lbCustomBMSExplenation.Visible = false;
            // With the custom-test button and its explanation hidden, the test-type group moves up
            // into their place. The error label then sits 4 pixels below that group.
            gbTestType.Top = lbCustomBMSExplenation.Top;
            // No slot exists in profile mode, so limits come from the highest ratings across all
            // devices.
            ApplyHardwareLimits(PluginManager.HighestDeviceRatings);
            tbError.Text = "";
            tbError.Top = gbTestType.Bottom + 4;
            txtBatteryIdentification.ErrorDisplay = tbError;
            // Returns an error message when any stored battery already has this model name
            // (compared after trimming), otherwise null. The text box shows the message in
            // `tbError`, which in turn gates the Save button in `TextBox_Validated`.
            txtBatteryIdentification.LogicValidator = name => BatteryDB.GetAll().Any(b => b.ModelName == name.Trim()) ? Core.Utils.Format(Strings.ProfileAlreadyExists, name) : null;
        }

        /// <summary>
        /// Sealed override that only forwards to the base property, so assigning Text in the
        /// constructors cannot dispatch to a further override.
        /// </summary>
        public sealed override string Text { get => base.Text; set => base.Text = value; }

        /// <summary>
        /// Test mode: `_createProfile` stays false and `BatterySlot` is supplied by the base
        /// constructor. Limits come from this slot's own device ratings.
        /// </summary>
        public GenerateMeasurementProfile(IBatterySlot batSlot) : base(batSlot)
        {
            Initialize();
            ApplyHardwareLimits(BatterySlot.DeviceRatings);
            tbError.Visible = false;
        }

        /// <summary>
        /// Sets hard and soft maxima of the numeric boxes from device ratings, then recalculates
        /// dependent fields. It runs after `Initialize`, so its final `AutoUpdateForm` call
        /// overrides values derived under the designer's limits.
        /// </summary>
        private void ApplyHardwareLimits(DeviceRatings ratings)
        {
            numConstantCurrent.SoftMaximum = numConstantCurrent.Maximum = (decimal)ratings.ContinuesDischargeCurrent;
            numMaximumPeakCurrent.SoftMaximum = numMaximumPeakCurrent.Maximum = (decimal)ratings.DischargeCurrentPeak;
            numMotorPower.SoftMaximum = numMotorPower.Maximum = (decimal)ratings.MaximumPower;
            numMotorPeakPower.SoftMaximum = numMotorPeakPower.Maximum = (decimal)ratings.MaximumPowerPeak;
            // Nominal voltage is capped at the average of the widest voltage range the maximum
            // voltage allows. It falls back to the raw maximum voltage when no range is returned.
            var nominalVolt = ratings.MaximumVoltage;
            var voltageRange = BatteryParameters.CalculateMaximumNominalVoltage(ratings.MaximumVoltage);
            if (voltageRange != null)
                nominalVolt = voltageRange.AverageVoltage;
            numNominalVoltage.Minimum = (decimal)ratings.MinimumVoltage;
            numNominalVoltage.SoftMaximum = numNominalVoltage.Maximum = (decimal)nominalVolt;
            numRatedChargeVoltage.SoftMaximum = numRatedChargeVoltage.Maximum = (decimal)ratings.MaximumVoltage;
            // The hard maximum stays at 20 whatever the rating. A rating of zero or less means
            // unknown, so the soft maximum also falls back to 20.
            numRatedChargeCurrent.Maximum = 20;
            var current = ratings.MaximumChargeCurrent;
            if (current <= 0)
                current = 20;
            numRatedChargeCurrent.SoftMaximum = (decimal)current;
            AutoUpdateForm();
        }

        /// <summary>
        /// Shared setup for both constructors. The order matters: controls must exist before
        /// chemistries and plugin panels are added, and before the soft-limit warnings are attached
        /// and the slot voltage is preselected.
        /// </summary>
        private void Initialize()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            AddBatteryChemistries();
            AddMeasurementPlugins();
            _tooltip = new BelnoRo.Core.GUI.Extensions.ToolTipWrapper(toolTip);

            numRatedChargeVoltage.SetSoftLimitFormats(_tooltip, Strings.ChargeVoltageOutOfRange, Strings.ChargeVoltageOutOfRange);
            // The second argument is null, so only the upper soft limit gets a warning text.
            // Profile mode uses the advisory variants of these messages.
            numConstantCurrent.SetSoftLimitFormats(_tooltip, null, _createProfile ? Strings.AdvicedContinuousCurrentToHighForBattery : Strings.ContinuousCurrentToHighForBattery);
            numPeakCurrent.SetSoftLimitFormats(_tooltip, null, _createProfile ? Strings.AdvicedPeakCurrentToHighForBattery : Strings.PeakCurrentToHighForBattery);
            numMaximumPeakCurrent.SetSoftLimitFormats(_tooltip, null, Strings.AdvicedPeakCurrentToHighForBattery);
            numMotorPower.SetSoftLimitFormats(_tooltip, null, _createProfile ? Strings.AdvicedContinuousMotorPowerToHighForBattery : Strings.ContinuousMotorPowerToHighForBattery);
            numMotorPeakPower.SetSoftLimitFormats(_tooltip, null, _createProfile ? Strings.AdvicedPeakMotorPowerToHighForBattery : Strings.PeakMotorPowerToHighForBattery);
            numRatedChargeCurrent.SetSoftLimitFormats(_tooltip, null, Strings.ChargeCurrentToHigh);

            cboxReChargePercentage.SelectedIndex = 0;
            DialogResult = DialogResult.None;

            SelectVoltageOfBatterySlot();

            // Raises the changed flags so the first Validated event on these boxes recalculates
            // even if the user never edits them.
            numMotorPower_ValueChanged(null, EventArgs.Empty);
            numConstantCurrent_ValueChanged(null, EventArgs.Empty);
            if (BatterySlot != null)
                Text = Core.Utils.Format("{0} - ({1})", Text, BatterySlot.Name);
            AutoUpdateForm();
        }

        /// <summary>
        /// Builds parameters from the final control values once the form is visible, so the
        /// measurement modification panel starts from them.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            GenerateAnalysisParameters();
            measurementModificationPanel.UpdateParameters(BatterySlot, _applicationParameters.Battery, _applicationParameters.Measurement);
            if (_createProfile)
            {
                _textChangedTimeout.Enabled = true;
                _textChangedTimeout.Interval = 250;
                _textChangedTimeout.Tick += (sender, args) => TextBox_Validated(txtBatteryIdentification, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Test mode only. Preselects the standard nominal voltage closest to the slot's measured
        /// voltage and sets the charge-voltage soft bounds from that measured voltage.
        /// </summary>
        private void SelectVoltageOfBatterySlot()
        {
            if (BatterySlot == null) return;
            var voltageRange = SelectVoltageRange(BatterySlot.GetCurrentVoltage());
            if (voltageRange != null)
                numNominalVoltage.Value = (decimal)voltageRange.AverageVoltage;

            UpdateChargerMinMax(BatterySlot.GetCurrentVoltage());
        }

        /// <summary>
        /// Returns the voltage range whose average is nearest to the given voltage. With a slot,
        /// only ranges whose minimum is at least the slot's minimum voltage count. Ties keep the
        /// earlier range because of the strict comparison. It returns null when no range qualifies.
        /// Example: averages 36 and 48 with input 44 give margins 8 and 4, so 48 is chosen.
        /// </summary>
        private VoltageRange SelectVoltageRange(double nominalVoltage)
        {
            VoltageRange selected = null;
            var selectedMargin = double.MaxValue;
            foreach (var voltageRange in BatteryParameters.VoltageRanges)
            {
                var margin = voltageRange.AverageVoltage - nominalVoltage;
                if (Math.Abs(margin) < selectedMargin && (BatterySlot == null || BatterySlot.DeviceRatings.MinimumVoltage <= voltageRange.MinMax.Min))
                {
                    selected = voltageRange;
                    selectedMargin = Math.Abs(margin);
                }
            }
            return selected;
        }

        /// <summary>
        /// Test-mode builder. It derives battery, charger, plugin settings and measurement from the
        /// current controls and publishes the result through `AnalysisParameters`.
        /// </summary>
        private void GenerateAnalysisParameters()
        {
            _applicationParameters.Battery = BatteryParameters.Generate((float)numNominalVoltage.Value,
                (float)numRatedCapacity.Value,
                (float)numMaximumPeakCurrent.Value,
                rbRatedEnergy.Checked ? (float)numRatedEnergy.Value : 0,
                (float)numRatedChargeVoltage.Value,
                cboxChemistry.SelectedItem as Chemistry,
                _toleranceForm);
            // The charger is built from the battery values just generated, not from the raw boxes,
            // so any adjustment made in `BatteryParameters.Generate` carries over.
            _applicationParameters.Charger = ChargerParameters.Generate(_applicationParameters.Battery.NominalVoltage,
                _applicationParameters.Battery.RatedCapicity,
                (float)numRatedChargeCurrent.Value,
                (float)numRatedChargeVoltage.Value,
                _toleranceForm);
            var plugin = GetSelectedMeasurement();

            // Must run before `MeasurementParameters.Generate`, which receives the same plugin
            // after its settings were written.
            GeneratePluginSettings(plugin);

            var recharge = cboxReChargePercentage.SelectedItem as string;
            // When no recharge entry is selected, `Measurement` keeps its previous value. An entry
            // such as "80%" is parsed as 80 after trimming the percent sign.
            if (recharge != null)
            {
                _applicationParameters.Measurement = MeasurementParameters.Generate(
                    plugin,
                    int.Parse(recharge.Trim('%')),
                    _toleranceForm,
                    false);
            }
            _applicationParameters.BatterySerial = txtBatteryIdentification.Text;

            _applicationParameters.BasicMeasurment = true;
            AnalysisParameters = _applicationParameters;
        }

        /// <summary>
        /// Writes the selected base value and a peak factor into the plugin. The factor is peak
        /// divided by base, e.g. 12.6 A peak over 7 A constant gives 1.8. Both divisors have
        /// designer minimums above zero.
        /// </summary>
        private void GeneratePluginSettings(ISingleMeasurementPlugin plugin)
        {
            switch (plugin.ConfigurationUnitType)
            {
                case DynamicDataTypes.Current:
                    plugin.GenerateSettings(
                        _applicationParameters.Battery,
                        (float)numConstantCurrent.Value,
                        (float)(numPeakCurrent.Value / numConstantCurrent.Value)
                        );
                    break;
                case DynamicDataTypes.Power:
                    plugin.GenerateSettings(
                        _applicationParameters.Battery,
                        (float)numMotorPower.Value,
                        (float)(numMotorPeakPower.Value / numMotorPower.Value)
                        );
                    break;
                default:
                    // Only current-based and power-based plugins are supported; any other unit
                    // type throws.
                    throw new NotSupportedException("This configuration type cannot be handled yet.");
            }
        }

        /// <summary>
        /// Profile-mode builder. It creates a battery with one charger and one measurement per
        /// default-visible plugin, pushing each into the modification panel, then stores battery,
        /// charger and first measurement in `AnalysisParameters`.
        /// </summary>
        private void GenerateBatteryProfile()
        {
            var battery = BatteryParameters.Generate((float)numNominalVoltage.Value,
                (float)numRatedCapacity.Value,
                (float)numMaximumPeakCurrent.Value,
                rbRatedEnergy.Checked ? (float)numRatedEnergy.Value : 0,
                (float)numRatedChargeVoltage.Value,
                cboxChemistry.SelectedItem as Chemistry,
                _toleranceForm);
            battery.ModelName = txtBatteryIdentification.Text;

            var charger = ChargerParameters.Generate(battery.NominalVoltage,
                battery.RatedCapicity,
                (float)numRatedChargeCurrent.Value,
                (float)numRatedChargeVoltage.Value,
                _toleranceForm);
            // The charger model name is its rated current with an "A" suffix, e.g. "2A".
            charger.ModelName = string.Format("{0}A", charger.RatedCurrent);
            battery.AvailableChargers.Add(charger);
            foreach (var plugin in PluginManager.GetAdvancedMeasurementPlugins().Where(p => p.DefaultVisible))
            {
                // The same form values are applied to every plugin; each plugin picks current or
                // power by its own unit type.
                GeneratePluginSettings(plugin);
                var recharge = cboxReChargePercentage.SelectedItem.ToString();

                if (!string.IsNullOrEmpty(recharge))
                {
                    var parameters = MeasurementParameters.Generate(plugin, int.Parse(recharge.Trim('%')), _toleranceForm, true);
                    // Each new measurement is first pushed into the modification panel before
                    // being stored on the battery.
                    measurementModificationPanel.ChangeMeasurementParameters(parameters);
                    battery.AvailableMeasurements.Add(parameters);
                }
            }

            // Second pass: every stored measurement is updated against the finished battery, which
            // by now holds the charger and all measurements.
            foreach (var parameters in battery.AvailableMeasurements)
            {
                measurementModificationPanel.UpdateParameters(BatterySlot, battery, parameters);
            }

            AnalysisParameters.Battery = battery;
            AnalysisParameters.Charger = charger;
            // `First()` throws when no default-visible plugin produced a measurement.
            AnalysisParameters.Measurement = battery.AvailableMeasurements.First();
        }

        /// <summary>
        /// In profile mode this takes the first advanced plugin. In test mode it takes the plugin
        /// stored in the Tag of the checked radio button in the test-type group, and `First` throws
        /// if none is checked.
        /// </summary>
        private ISingleMeasurementPlugin GetSelectedMeasurement()
        {
            return _createProfile ?
                PluginManager.GetAdvancedMeasurementPlugins().First() :
                gbTestType.Controls.Cast<object>()
                .Where(c => c is RadioButton)
                .Select(c => c as RadioButton)
                .First(b => b.Checked).Tag as ISingleMeasurementPlugin;
        }

        private void AddBatteryChemistries()
        {
            cboxChemistry.Items.AddRange(Chemistry.List.ToArray());
            // Preselects the first chemistry so `SelectedItem` is never null when parameters are
            // generated.
            cboxChemistry.SelectedIndex = 0;
        }

        private void AddMeasurementPlugins()
        {
            var plugins = PluginManager.GetAdvancedMeasurementPlugins().Where(mp => mp.DefaultVisible).ToList();
            // Sorts ascending by `Priority`, so lower values appear higher in the group box.
            plugins.Sort((c1, c2) => c1.Priority - c2.Priority);
            foreach (var plugin in plugins)
            {
                AddComponents(plugin);
            }
        }

        /// <summary>
        /// Wraps one plugin in a panel at the next Y slot. Profile mode adds the whole panel; test
        /// mode lifts its controls into the group box.
        /// </summary>
        private void AddComponents(ISingleMeasurementPlugin plugin)
        {
            var panel = new AdvancedMeasurementPluginPanel(plugin, 195)
            {
                Location = new Point(SpacingVertical, _pluginYStart)
            };
            _pluginYStart += panel.Height;
            if (_createProfile)
                AddPanel(panel);
            else
                AddComponents(panel);
        }

        private void AddPanel(AdvancedMeasurementPluginPanel panel)
        {
            // Stretches the panel to 20 pixels short of the group's right edge. The label width is
            // limited to the space right of the picture so its text wraps.
            panel.Width = gbTestType.Right - panel.Left - 20;
            panel.Label.MaximumSize = new Size(panel.Width - panel.PictureBox.Right - 10, 0);

            gbTestType.Controls.Add(panel);
            // Grows the form by the overflow plus 20 pixels when the panel reaches past the group
            // box.
            if (panel.Bottom > gbTestType.Bottom)
                Height += panel.Bottom - gbTestType.Bottom + 20;
        }

        /// <summary>
        /// Moves the panel's radio button, label and picture into the test-type group itself,
        /// adding the panel's offset to each. WinForms then treats all plugin radio buttons as one
        /// exclusive group.
        /// </summary>
        private void AddComponents(AdvancedMeasurementPluginPanel panel)
        {
            var rb = panel.RadioButton;
            rb.Top += panel.Top;
            rb.Left += panel.Left;
            rb.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // Only the first plugin is checked, because the group holds no controls before the
            // first add.
            rb.Checked = gbTestType.Controls.Count == 0;
            rb.CheckedChanged += rb_CheckedChanged;

            var label = panel.Label;
            label.Top += panel.Top;
            label.Left += panel.Left;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            label.MaximumSize = new Size(gbTestType.Right - label.Left - 10, 0);
            label.ForeColor = SystemColors.GrayText;
            // Clicking the description or the picture selects the plugin, like clicking its radio
            // button.
            label.Click += (sender, args) => rb.Checked = true;

            var img = panel.PictureBox;
            img.Top += panel.Top;
            img.Left += panel.Left;
            img.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            img.Click += (sender, args) => rb.Checked = true;

            gbTestType.Controls.Add(rb);
            gbTestType.Controls.Add(label);
            gbTestType.Controls.Add(img);

            var b = Math.Max(label.Bottom, img.Bottom);
            // Grows the form when the lowest of the label and picture extends past the group's
            // height, adding 20 pixels of margin.
            if (b > gbTestType.Height)
                Height += b - gbTestType.Height + 20;
            // Checked was set before the handler was attached, so the initial selection is applied
            // by calling the handler directly.
            if (rb.Checked)
                rb_CheckedChanged(rb, EventArgs.Empty);
        }

        /// <summary>
        /// Fires for both the button being unchecked and the one being checked; only the checked
        /// one updates the form.
        /// </summary>
        private void rb_CheckedChanged(object sender, EventArgs args)
        {
            var rb = sender as RadioButton;
            if (rb != null && rb.Checked)
                SelectMeasurementPlugin(rb.Tag as ISingleMeasurementPlugin);
        }

        /// <summary>
        /// Shows the motor group for power-based plugins and the current group for current-based
        /// ones. The peak inputs are enabled only when the plugin uses a peak factor.
        /// </summary>
        private void SelectMeasurementPlugin(ISingleMeasurementPlugin plugins)
        {
            gbMotorParameters.Visible = plugins.ConfigurationUnitType == DynamicDataTypes.Power;
            gbCurrentParameters.Visible = plugins.ConfigurationUnitType == DynamicDataTypes.Current;
            lbPeakCurrent.Enabled = lbMotorPeakPower.Enabled = lbPeakCurrentUnit.Enabled = lbMotorPeakPowerUnit.Enabled = numPeakCurrent.Enabled = numMotorPeakPower.Enabled = plugins.UsesPeakFactor;
        }

        /// <summary>
        /// Exactly one of capacity and energy is editable; the other is derived in
        /// `AutoUpdateForm`. The `UserChanged` flag is cleared on the box that just became derived.
        /// </summary>
        private void rbRatedCapacity_CheckedChanged(object sender, EventArgs e)
        {
            numRatedEnergy.Enabled = lbRatedEnergyUnit.Enabled = !rbRatedCapacity.Checked;
            numRatedCapacity.Enabled = lbRatedCapacityUnit.Enabled = rbRatedCapacity.Checked;
            if (rbRatedCapacity.Checked)
                numRatedEnergy.UserChanged = false;
            else
                numRatedCapacity.UserChanged = false;
        }

        /// <summary>
        /// The message and image are kept only when the dialog returns OK; cancelling keeps earlier
        /// values.
        /// </summary>
        private void btAddAdditionalMessage_Click(object sender, EventArgs e)
        {
            var dialog = new AdditionalMeasurementInfo();
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                _applicationParameters.AdditionalImage = dialog.AdditionalImage;
                _applicationParameters.AdditionalText = dialog.AdditionalText;
            }
        }

        public void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            measurementModificationPanel.ChangeMeasurementParameters(parms);
        }

        /// <summary>
        /// This property and the ones below hold no state in the form; they read and write the
        /// modification panel directly.
        /// </summary>
        public override bool DoPreCharge
        {
            get => measurementModificationPanel.DoPreCharge;
            internal set => measurementModificationPanel.DoPreCharge = value;
        }

        public override bool DoDischarge
        {
            get => measurementModificationPanel.DoDischarge;
            internal set => measurementModificationPanel.DoDischarge = value;
        }

        public override bool DoReCharge
        {
            get => measurementModificationPanel.DoReCharge;
            internal set => measurementModificationPanel.DoReCharge = value;
        }

        public override bool MeasureChargeCurrent
        {
            get => measurementModificationPanel.MeasureChargeCurrent;
            internal set => measurementModificationPanel.MeasureChargeCurrent = value;
        }

        public override bool DoBMSTracking
        {
            get => measurementModificationPanel.DoBMSTracking;
            internal set => measurementModificationPanel.DoBMSTracking = value;
        }

        public override int CycleCount
        {
            get => measurementModificationPanel.CycleCount;
            internal set => measurementModificationPanel.CycleCount = value;
        }

        /// <summary>
        /// Builds parameters first so that validation checks exactly what would be returned.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            if (_createProfile)
                GenerateBatteryProfile();
            else
                GenerateAnalysisParameters();
            if (!ValidParameters())
            {
                // None keeps the dialog open on invalid input.
                DialogResult = DialogResult.None;
                return;
            }
            // Profile mode closes as Basic, test mode as Start.
            Close(DialogResult.OK, _createProfile ? BelnoRo.UI.Measurements.StartAction.Basic : BelnoRo.UI.Measurements.StartAction.Start);
        }

        /// <summary>
        /// Checks run in order and stop at the first rejection. A missing name (profile mode only)
        /// or a zero charger output voltage fails outright. An out-of-range charge voltage or a
        /// measurement validation error can be accepted by answering Yes.
        /// </summary>
        private bool ValidParameters()
        {
            if (_createProfile && string.IsNullOrWhiteSpace(AnalysisParameters.Battery.ModelName))
            {
                UserError(Strings.NoBatteryNameProvided);
                return false;
            }

            // A charger output voltage within 1e-6 of zero counts as not set.
            if (Math.Abs(AnalysisParameters.Charger.OutputVoltage) < 1e-6)
            {
                UserError(Strings.ChargeOutputVoltageNotSet);
                return false;
            }

            var voltageRange = SelectVoltageRange(AnalysisParameters.Battery.NominalVoltage);
            // Skipped when no voltage range matches the nominal voltage. Otherwise an output
            // voltage outside that range's min and max needs explicit confirmation.
            if (voltageRange != null && !voltageRange.MinMax.InBetween(AnalysisParameters.Charger.OutputVoltage) && !UserValidated(string.Format(Strings.ChargeVoltageOutOfRange, AnalysisParameters.Charger.OutputVoltage, voltageRange.MinMax)))
                return false;

            try
            {
                var bp = AnalysisParameters.Battery;
                // Throws on the first invalid measurement, so the user sees one message at a time.
                bp.AvailableMeasurements.ForEach(m => m.Validate(null, bp));
            }
            catch (Exception ex)
            {
                // something went wrong while validating the measurement parameters
                if (!UserValidated(ex.Message))
                    return false;
            }

            return true;
        }

        private void UserError(string message)
        {
            MessageBox.Show(this, message, Strings.InvalidParameter, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Only Yes counts as acceptance; No and Cancel both reject.
        /// </summary>
        private bool UserValidated(string message)
        {
            return MessageBox.Show(this, message, Strings.UnexpectedParameters, MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Setting `DialogResult` on a modal form closes it with Cancel.
            DialogResult = DialogResult.Cancel;
        }

        private void numMotorPower_ValueChanged(object sender, EventArgs e)
        {
            numMotorPowerChanged = true;
        }

        private void numMotorPower_Validated(object sender, EventArgs e)
        {
            if (!numMotorPowerChanged)
                return;
            numMotorPowerChanged = false;
            AutoUpdateForm();
        }

        private void numConstantCurrent_ValueChanged(object sender, EventArgs e)
        {
            numConstantCurrentChanged = true;
        }

        private void numConstantCurrent_Validated(object sender, EventArgs e)
        {
            if (!numConstantCurrentChanged)
                return;
            numConstantCurrentChanged = false;
            AutoUpdateForm();
        }

        /// <summary>
        /// Closes with the Basic action without generating or validating parameters.
        /// </summary>
        private void btCustomtest_Click(object sender, EventArgs e)
        {
            Close(DialogResult.OK, BelnoRo.UI.Measurements.StartAction.Basic);
        }

        private void btChangeTolerances_Click(object sender, EventArgs e)
        {
            // The new tolerance form starts from the previous one. Any result other than OK clears
            // it, so later Generate calls get null, dropping earlier accepted tolerances as well.
            _toleranceForm = new ToleranceModificationForm(_toleranceForm);
            if (_toleranceForm.ShowDialog(this) != DialogResult.OK)
                _toleranceForm = null;
        }

        private void numMaximumPeakCurrent_ValueChanged(object sender, EventArgs e)
        {
            numMaximumPeakCurrentChanged = true;
        }

        private void numMaximumPeakCurrent_Validated(object sender, EventArgs e)
        {
            if (!numMaximumPeakCurrentChanged)
                return;
            numMaximumPeakCurrentChanged = false;
            AutoUpdateForm();
        }

        private void numRatedCapacity_ValueChanged(object sender, EventArgs e)
        {
            numRatedCapacityChanged = true;
        }

        private void numRatedCapacity_Validated(object sender, EventArgs e)
        {
            if (!numRatedCapacityChanged)
                return;
            numRatedCapacityChanged = false;
            AutoUpdateForm();
        }

        private void numRatedEnergy_ValueChanged(object sender, EventArgs e)
        {
            numRatedEnergyChanged = true;
        }

        private void numRatedEnergy_Validated(object sender, EventArgs e)
        {
            if (!numRatedEnergyChanged)
                return;
            numRatedEnergyChanged = false;
            AutoUpdateForm();
        }

        private void numNominalVoltage_ValueChanged(object sender, EventArgs e)
        {
            numVoltageChanged = true;
        }

        private void numNominalVoltage_Validated(object sender, EventArgs e)
        {
            if (!numVoltageChanged)
                return;
            numVoltageChanged = false;
            AutoUpdateForm();
        }

        /// <summary>
        /// Recomputes derived fields and soft limits from capacity (or energy) and nominal voltage.
        /// Example with 10 Ah at 50 V: energy 500; peak current min(16, 16) = 16; constant current
        /// min(7, 14) = 7; power max(350, 250) = 350; peak power max(560, 400) = 560, capped at 50
        /// × 16 = 800, so 560.
        /// </summary>
        private void AutoUpdateForm()
        {
            if (rbRatedCapacity.Checked)
                numRatedEnergy.SetValueClipped(numRatedCapacity.Value * numNominalVoltage.Value);
            else
                numRatedCapacity.SetValueClipped(numRatedEnergy.Value / numNominalVoltage.Value);

            var maxCurrent = Math.Min((double)numRatedCapacity.Value * 1.6, 16);
            numMaximumPeakCurrent.SoftMaximum = (decimal)maxCurrent;
            numMaximumPeakCurrent.SetValueClipped(maxCurrent);

            var desiredContCurrent = Math.Min((double)numRatedCapacity.Value * 0.7, 14);
            // In profile mode the peak current follows the maximum peak current box just set; in
            // test mode it is capped at 16.
            var maxPeakCurrent = _createProfile ? (double)numMaximumPeakCurrent.Value : 16;
            var desiredPeakCurrent = Math.Min((double)numRatedCapacity.Value * 1.6, maxPeakCurrent);

            numConstantCurrent.SetValueClipped(desiredContCurrent);
            numConstantCurrent.SoftMaximum = (decimal)desiredContCurrent;
            numPeakCurrent.SetValueClipped(desiredPeakCurrent);
            numPeakCurrent.SoftMaximum = (decimal)desiredPeakCurrent;

            var desiredPower = Math.Max((double)numNominalVoltage.Value * desiredContCurrent, 250);
            numMotorPower.SoftMaximum = (decimal)desiredPower;
            numMotorPower.SetValueClipped(desiredPower);

            var desiredPeakPower = Math.Max((double)numMotorPower.Value * 1.6, 400);
            var peakPowerMaximumVoltage = (double)(numNominalVoltage.Value * numMaximumPeakCurrent.Value);
            desiredPeakPower = Math.Min(desiredPeakPower, peakPowerMaximumVoltage);
            // Peak power may not go below the continuous power just derived. Its soft maximum is
            // voltage times maximum peak current.
            numMotorPeakPower.Minimum = (decimal)desiredPower;
            numMotorPeakPower.SoftMaximum = (decimal)peakPowerMaximumVoltage;
            numMotorPeakPower.SetValueClipped(desiredPeakPower);
            UpdateChargerMinMax((double)numNominalVoltage.Value);
        }

        /// <summary>
        /// Sets soft bounds on the charge voltage from the expected charge voltage for the given
        /// battery voltage. When none is known, the previous bounds stay.
        /// </summary>
        private void UpdateChargerMinMax(double volt)
        {
            var voltage = BatteryParameters.CalculateExpectedChargeVoltage(volt);
            if (voltage == null)
                return;
            numRatedChargeVoltage.SoftMaximum = (decimal)voltage.MinMax.Max;
            numRatedChargeVoltage.SoftMinimum = (decimal)voltage.MinMax.Min;
        }

        /// <summary>
        /// Enables Save only while the error label is empty, i.e. the identification validator
        /// found no duplicate. In test mode it does nothing.
        /// </summary>
        private void TextBox_Validated(object sender, EventArgs e)
        {
            if (!_createProfile)
                return;
            btStart.Enabled = string.IsNullOrWhiteSpace(tbError.Text);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, applies sizes, positions and texts from the resource file, and
        /// wires the ValueChanged/Validated pairs and button handlers. Layout is suspended during
        /// setup and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerateMeasurementProfile));
            gbBatteryParameters = new GroupBox();
            lbRatedEnergyUnit = new Label();
            lbRatedCapacityUnit = new Label();
            lbNominalVoltageUnit = new Label();
            cboxChemistry = new ComboBox();
            numRatedEnergy = new BelnoRo.Core.GUI.NumericUpDownEx();
            numRatedCapacity = new BelnoRo.Core.GUI.NumericUpDownEx();
            numNominalVoltage = new BelnoRo.Core.GUI.NumericUpDownEx();
            rbRatedEnergy = new RadioButton();
            rbRatedCapacity = new RadioButton();
            lbChemestry = new Label();
            lbRated = new Label();
            lbNominalVoltage = new Label();
            lbMotorPower = new Label();
            lbReChargePercentage = new Label();
            lbChargerOutputVoltage = new Label();
            lbChargeCurrent = new Label();
            gbTestType = new GroupBox();
            btCancel = new Button();
            btStart = new Button();
            numMotorPower = new BelnoRo.Core.GUI.NumericUpDownEx();
            numRatedChargeCurrent = new BelnoRo.Core.GUI.NumericUpDownEx();
            numRatedChargeVoltage = new BelnoRo.Core.GUI.NumericUpDownEx();
            cboxReChargePercentage = new ComboBox();
            gbMeasurementIdentification = new GroupBox();
            txtBatteryIdentification = new BelnoRo.Core.GUI.AsciiOnlyTextBox();
            lbMotorPowerUnit = new Label();
            lbRatedChargeCurrentUnit = new Label();
            lbChargerOutputVoltageUnit = new Label();
            btAddAdditionalMessage = new Button();
            gbChargeParameters = new GroupBox();
            gbMotorParameters = new GroupBox();
            numMaximumPeakCurrent = new BelnoRo.Core.GUI.NumericUpDownEx();
            lbMaximumPeakCurrent = new Label();
            lbMaximumPeakCurrentUnit = new Label();
            numMotorPeakPower = new BelnoRo.Core.GUI.NumericUpDownEx();
            lbMotorPeakPower = new Label();
            lbMotorPeakPowerUnit = new Label();
            measurementModificationPanel = new SwitchableMeasurementModificationPanel();
            btCustomtest = new Button();
            lbCustomBMSExplenation = new Label();
            gbCurrentParameters = new GroupBox();
            numPeakCurrent = new BelnoRo.Core.GUI.NumericUpDownEx();
            lbPeakCurrent = new Label();
            lbPeakCurrentUnit = new Label();
            numConstantCurrent = new BelnoRo.Core.GUI.NumericUpDownEx();
            lbConstantCurrent = new Label();
            lbConstantCurrentUnit = new Label();
            btChangeTolerances = new Button();
            toolTip = new ToolTip(components);
            tbError = new Label();
            gbBatteryParameters.SuspendLayout();
            ((ISupportInitialize)numRatedEnergy).BeginInit();
            ((ISupportInitialize)numRatedCapacity).BeginInit();
            ((ISupportInitialize)numNominalVoltage).BeginInit();
            ((ISupportInitialize)numMotorPower).BeginInit();
            ((ISupportInitialize)numRatedChargeCurrent).BeginInit();
            ((ISupportInitialize)numRatedChargeVoltage).BeginInit();
            gbMeasurementIdentification.SuspendLayout();
            gbChargeParameters.SuspendLayout();
            gbMotorParameters.SuspendLayout();
            ((ISupportInitialize)numMaximumPeakCurrent).BeginInit();
            ((ISupportInitialize)numMotorPeakPower).BeginInit();
            gbCurrentParameters.SuspendLayout();
            ((ISupportInitialize)numPeakCurrent).BeginInit();
            ((ISupportInitialize)numConstantCurrent).BeginInit();
            this.SuspendLayout();
            // 
            // gbBatteryParameters
            // 
            resources.ApplyResources(gbBatteryParameters, "gbBatteryParameters");
            gbBatteryParameters.Controls.Add(lbRatedEnergyUnit);
            gbBatteryParameters.Controls.Add(lbRatedCapacityUnit);
            gbBatteryParameters.Controls.Add(lbNominalVoltageUnit);
            gbBatteryParameters.Controls.Add(cboxChemistry);
            gbBatteryParameters.Controls.Add(numRatedEnergy);
            gbBatteryParameters.Controls.Add(numRatedCapacity);
            gbBatteryParameters.Controls.Add(numNominalVoltage);
            gbBatteryParameters.Controls.Add(rbRatedEnergy);
            gbBatteryParameters.Controls.Add(rbRatedCapacity);
            gbBatteryParameters.Controls.Add(lbChemestry);
            gbBatteryParameters.Controls.Add(lbRated);
            gbBatteryParameters.Controls.Add(lbNominalVoltage);
            gbBatteryParameters.ForeColor = SystemColors.HotTrack;
            gbBatteryParameters.Name = "gbBatteryParameters";
            gbBatteryParameters.TabStop = false;
            // 
            // lbRatedEnergyUnit
            // 
            resources.ApplyResources(lbRatedEnergyUnit, "lbRatedEnergyUnit");
            lbRatedEnergyUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbRatedEnergyUnit.Name = "lbRatedEnergyUnit";
            // 
            // lbRatedCapacityUnit
            // 
            resources.ApplyResources(lbRatedCapacityUnit, "lbRatedCapacityUnit");
            lbRatedCapacityUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbRatedCapacityUnit.Name = "lbRatedCapacityUnit";
            // 
            // lbNominalVoltageUnit
            // 
            resources.ApplyResources(lbNominalVoltageUnit, "lbNominalVoltageUnit");
            lbNominalVoltageUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbNominalVoltageUnit.Name = "lbNominalVoltageUnit";
            // 
            // cboxChemistry
            // 
            cboxChemistry.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(cboxChemistry, "cboxChemistry");
            cboxChemistry.FormattingEnabled = true;
            cboxChemistry.Name = "cboxChemistry";
            // 
            // numRatedEnergy
            // 
            numRatedEnergy.DecimalPlaces = 1;
            resources.ApplyResources(numRatedEnergy, "numRatedEnergy");
            numRatedEnergy.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            numRatedEnergy.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            numRatedEnergy.Minimum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            numRatedEnergy.Name = "numRatedEnergy";
            numRatedEnergy.SoftMaximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            numRatedEnergy.Value = new decimal(new int[] {
            350,
            0,
            0,
            0});
            numRatedEnergy.ValueChanged += numRatedEnergy_ValueChanged;
            numRatedEnergy.Validated += numRatedEnergy_Validated;
            // 
            // numRatedCapacity
            // 
            numRatedCapacity.DecimalPlaces = 2;
            resources.ApplyResources(numRatedCapacity, "numRatedCapacity");
            numRatedCapacity.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            numRatedCapacity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            numRatedCapacity.Name = "numRatedCapacity";
            numRatedCapacity.SoftMaximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            numRatedCapacity.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            numRatedCapacity.ValueChanged += numRatedCapacity_ValueChanged;
            numRatedCapacity.Validated += numRatedCapacity_Validated;
            // 
            // numNominalVoltage
            // 
            numNominalVoltage.DecimalPlaces = 2;
            resources.ApplyResources(numNominalVoltage, "numNominalVoltage");
            numNominalVoltage.Name = "numNominalVoltage";
            numNominalVoltage.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            numNominalVoltage.ValueChanged += numNominalVoltage_ValueChanged;
            numNominalVoltage.Validated += numNominalVoltage_Validated;
            // 
            // rbRatedEnergy
            // 
            resources.ApplyResources(rbRatedEnergy, "rbRatedEnergy");
            rbRatedEnergy.ForeColor = System.Drawing.SystemColors.ControlText;
            rbRatedEnergy.Name = "rbRatedEnergy";
            rbRatedEnergy.UseVisualStyleBackColor = true;
            // 
            // rbRatedCapacity
            // 
            resources.ApplyResources(rbRatedCapacity, "rbRatedCapacity");
            rbRatedCapacity.Checked = true;
            rbRatedCapacity.ForeColor = System.Drawing.SystemColors.ControlText;
            rbRatedCapacity.Name = "rbRatedCapacity";
            rbRatedCapacity.TabStop = true;
            rbRatedCapacity.UseVisualStyleBackColor = true;
            rbRatedCapacity.CheckedChanged += rbRatedCapacity_CheckedChanged;
            // 
            // lbChemestry
            // 
            resources.ApplyResources(lbChemestry, "lbChemestry");
            lbChemestry.ForeColor = System.Drawing.SystemColors.ControlText;
            lbChemestry.Name = "lbChemestry";
            // 
            // lbRated
            // 
            resources.ApplyResources(lbRated, "lbRated");
            lbRated.ForeColor = System.Drawing.SystemColors.ControlText;
            lbRated.Name = "lbRated";
            // 
            // lbNominalVoltage
            // 
            resources.ApplyResources(lbNominalVoltage, "lbNominalVoltage");
            lbNominalVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            lbNominalVoltage.Name = "lbNominalVoltage";
            // 
            // lbMotorPower
            // 
            resources.ApplyResources(lbMotorPower, "lbMotorPower");
            lbMotorPower.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMotorPower.Name = "lbMotorPower";
            // 
            // lbReChargePercentage
            // 
            resources.ApplyResources(lbReChargePercentage, "lbReChargePercentage");
            lbReChargePercentage.ForeColor = System.Drawing.SystemColors.ControlText;
            lbReChargePercentage.Name = "lbReChargePercentage";
            // 
            // lbChargerOutputVoltage
            // 
            resources.ApplyResources(lbChargerOutputVoltage, "lbChargerOutputVoltage");
            lbChargerOutputVoltage.ForeColor = System.Drawing.SystemColors.ControlText;
            lbChargerOutputVoltage.Name = "lbChargerOutputVoltage";
            // 
            // lbChargeCurrent
            // 
            resources.ApplyResources(lbChargeCurrent, "lbChargeCurrent");
            lbChargeCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            lbChargeCurrent.Name = "lbChargeCurrent";
            // 
            // gbTestType
            // 
            resources.ApplyResources(gbTestType, "gbTestType");
            gbTestType.ForeColor = SystemColors.HotTrack;
            gbTestType.Name = "gbTestType";
            gbTestType.TabStop = false;
            // 
            // btCancel
            // 
            resources.ApplyResources(btCancel, "btCancel");
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Name = "btCancel";
            btCancel.UseVisualStyleBackColor = true;
            btCancel.Click += btCancel_Click;
            // 
            // btStart
            // 
            resources.ApplyResources(btStart, "btStart");
            // None (also btCustomtest): under Mono a button's DialogResult closes the dialog, and
            // runs the main form's FormClosed handler, before the Click handler sets the start action.
            btStart.DialogResult = DialogResult.None;
            btStart.Name = "btStart";
            btStart.UseVisualStyleBackColor = true;
            btStart.Click += btStart_Click;
            // 
            // numMotorPower
            // 
            numMotorPower.DecimalPlaces = 1;
            numMotorPower.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(numMotorPower, "numMotorPower");
            numMotorPower.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            numMotorPower.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            numMotorPower.Name = "numMotorPower";
            numMotorPower.SoftMaximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            numMotorPower.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            numMotorPower.ValueChanged += numMotorPower_ValueChanged;
            numMotorPower.Validated += numMotorPower_Validated;
            // 
            // numRatedChargeCurrent
            // 
            numRatedChargeCurrent.DecimalPlaces = 2;
            numRatedChargeCurrent.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(numRatedChargeCurrent, "numRatedChargeCurrent");
            numRatedChargeCurrent.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            numRatedChargeCurrent.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            numRatedChargeCurrent.Name = "numRatedChargeCurrent";
            numRatedChargeCurrent.SoftMaximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            numRatedChargeCurrent.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // numRatedChargeVoltage
            // 
            numRatedChargeVoltage.DecimalPlaces = 2;
            resources.ApplyResources(numRatedChargeVoltage, "numRatedChargeVoltage");
            numRatedChargeVoltage.Name = "numRatedChargeVoltage";
            // 
            // cboxReChargePercentage
            // 
            cboxReChargePercentage.DropDownStyle = ComboBoxStyle.DropDownList;
            cboxReChargePercentage.FormattingEnabled = true;
            cboxReChargePercentage.Items.AddRange(new object[] {
            resources.GetString("cboxReChargePercentage.Items"),
            resources.GetString("cboxReChargePercentage.Items1")});
            resources.ApplyResources(cboxReChargePercentage, "cboxReChargePercentage");
            cboxReChargePercentage.Name = "cboxReChargePercentage";
            // 
            // gbMeasurementIdentification
            // 
            resources.ApplyResources(gbMeasurementIdentification, "gbMeasurementIdentification");
            gbMeasurementIdentification.Controls.Add(txtBatteryIdentification);
            gbMeasurementIdentification.ForeColor = SystemColors.HotTrack;
            gbMeasurementIdentification.Name = "gbMeasurementIdentification";
            gbMeasurementIdentification.TabStop = false;
            // 
            // txtBatteryIdentification
            // 
            txtBatteryIdentification.AllowEmpty = true;
            resources.ApplyResources(txtBatteryIdentification, "txtBatteryIdentification");
            txtBatteryIdentification.ErrorDisplay = null;
            txtBatteryIdentification.Name = "txtBatteryIdentification";
            txtBatteryIdentification.Validated += TextBox_Validated;
            // 
            // lbMotorPowerUnit
            // 
            resources.ApplyResources(lbMotorPowerUnit, "lbMotorPowerUnit");
            lbMotorPowerUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMotorPowerUnit.Name = "lbMotorPowerUnit";
            // 
            // lbRatedChargeCurrentUnit
            // 
            resources.ApplyResources(lbRatedChargeCurrentUnit, "lbRatedChargeCurrentUnit");
            lbRatedChargeCurrentUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbRatedChargeCurrentUnit.Name = "lbRatedChargeCurrentUnit";
            // 
            // lbChargerOutputVoltageUnit
            // 
            resources.ApplyResources(lbChargerOutputVoltageUnit, "lbChargerOutputVoltageUnit");
            lbChargerOutputVoltageUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbChargerOutputVoltageUnit.Name = "lbChargerOutputVoltageUnit";
            // 
            // btAddAdditionalMessage
            // 
            resources.ApplyResources(btAddAdditionalMessage, "btAddAdditionalMessage");
            btAddAdditionalMessage.Name = "btAddAdditionalMessage";
            btAddAdditionalMessage.UseVisualStyleBackColor = true;
            btAddAdditionalMessage.Click += btAddAdditionalMessage_Click;
            // 
            // gbChargeParameters
            // 
            resources.ApplyResources(gbChargeParameters, "gbChargeParameters");
            gbChargeParameters.Controls.Add(lbChargerOutputVoltageUnit);
            gbChargeParameters.Controls.Add(numRatedChargeCurrent);
            gbChargeParameters.Controls.Add(lbRatedChargeCurrentUnit);
            gbChargeParameters.Controls.Add(lbChargeCurrent);
            gbChargeParameters.Controls.Add(lbChargerOutputVoltage);
            gbChargeParameters.Controls.Add(lbReChargePercentage);
            gbChargeParameters.Controls.Add(numRatedChargeVoltage);
            gbChargeParameters.Controls.Add(cboxReChargePercentage);
            gbChargeParameters.ForeColor = SystemColors.HotTrack;
            gbChargeParameters.Name = "gbChargeParameters";
            gbChargeParameters.TabStop = false;
            // 
            // gbMotorParameters
            // 
            resources.ApplyResources(gbMotorParameters, "gbMotorParameters");
            gbMotorParameters.Controls.Add(numMaximumPeakCurrent);
            gbMotorParameters.Controls.Add(lbMaximumPeakCurrent);
            gbMotorParameters.Controls.Add(lbMaximumPeakCurrentUnit);
            gbMotorParameters.Controls.Add(numMotorPeakPower);
            gbMotorParameters.Controls.Add(lbMotorPeakPower);
            gbMotorParameters.Controls.Add(lbMotorPeakPowerUnit);
            gbMotorParameters.Controls.Add(numMotorPower);
            gbMotorParameters.Controls.Add(lbMotorPower);
            gbMotorParameters.Controls.Add(lbMotorPowerUnit);
            gbMotorParameters.ForeColor = SystemColors.HotTrack;
            gbMotorParameters.Name = "gbMotorParameters";
            gbMotorParameters.TabStop = false;
            // 
            // numMaximumPeakCurrent
            // 
            numMaximumPeakCurrent.DecimalPlaces = 2;
            resources.ApplyResources(numMaximumPeakCurrent, "numMaximumPeakCurrent");
            numMaximumPeakCurrent.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            numMaximumPeakCurrent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            numMaximumPeakCurrent.Name = "numMaximumPeakCurrent";
            numMaximumPeakCurrent.SoftMaximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            numMaximumPeakCurrent.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
            numMaximumPeakCurrent.ValueChanged += numMaximumPeakCurrent_ValueChanged;
            numMaximumPeakCurrent.Validated += numMaximumPeakCurrent_Validated;
            // 
            // lbMaximumPeakCurrent
            // 
            resources.ApplyResources(lbMaximumPeakCurrent, "lbMaximumPeakCurrent");
            lbMaximumPeakCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMaximumPeakCurrent.Name = "lbMaximumPeakCurrent";
            // 
            // lbMaximumPeakCurrentUnit
            // 
            resources.ApplyResources(lbMaximumPeakCurrentUnit, "lbMaximumPeakCurrentUnit");
            lbMaximumPeakCurrentUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMaximumPeakCurrentUnit.Name = "lbMaximumPeakCurrentUnit";
            // 
            // numMotorPeakPower
            // 
            numMotorPeakPower.DecimalPlaces = 1;
            numMotorPeakPower.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(numMotorPeakPower, "numMotorPeakPower");
            numMotorPeakPower.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            numMotorPeakPower.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            numMotorPeakPower.Name = "numMotorPeakPower";
            numMotorPeakPower.SoftMaximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            numMotorPeakPower.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            // 
            // lbMotorPeakPower
            // 
            resources.ApplyResources(lbMotorPeakPower, "lbMotorPeakPower");
            lbMotorPeakPower.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMotorPeakPower.Name = "lbMotorPeakPower";
            // 
            // lbMotorPeakPowerUnit
            // 
            resources.ApplyResources(lbMotorPeakPowerUnit, "lbMotorPeakPowerUnit");
            lbMotorPeakPowerUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbMotorPeakPowerUnit.Name = "lbMotorPeakPowerUnit";
            // 
            // measurementModificationPanel
            // 
            resources.ApplyResources(measurementModificationPanel, "measurementModificationPanel");
            measurementModificationPanel.CycleCount = 1;
            measurementModificationPanel.DoBMSTracking = false;
            measurementModificationPanel.DoDischarge = true;
            measurementModificationPanel.DoPreCharge = true;
            measurementModificationPanel.DoReCharge = true;
            measurementModificationPanel.HideBMSTracking = true;
            measurementModificationPanel.MeasureChargeCurrent = false;
            measurementModificationPanel.Name = "measurementModificationPanel";
            // 
            // btCustomtest
            // 
            resources.ApplyResources(btCustomtest, "btCustomtest");
            btCustomtest.DialogResult = DialogResult.None;
            btCustomtest.Name = "btCustomtest";
            btCustomtest.UseVisualStyleBackColor = true;
            btCustomtest.Click += btCustomtest_Click;
            // 
            // lbCustomBMSExplenation
            // 
            resources.ApplyResources(lbCustomBMSExplenation, "lbCustomBMSExplenation");
            lbCustomBMSExplenation.ForeColor = System.Drawing.SystemColors.ControlText;
            lbCustomBMSExplenation.Name = "lbCustomBMSExplenation";
            // 
            // gbCurrentParameters
            // 
            resources.ApplyResources(gbCurrentParameters, "gbCurrentParameters");
            gbCurrentParameters.Controls.Add(numPeakCurrent);
            gbCurrentParameters.Controls.Add(lbPeakCurrent);
            gbCurrentParameters.Controls.Add(lbPeakCurrentUnit);
            gbCurrentParameters.Controls.Add(numConstantCurrent);
            gbCurrentParameters.Controls.Add(lbConstantCurrent);
            gbCurrentParameters.Controls.Add(lbConstantCurrentUnit);
            gbCurrentParameters.ForeColor = SystemColors.HotTrack;
            gbCurrentParameters.Name = "gbCurrentParameters";
            gbCurrentParameters.TabStop = false;
            // 
            // numPeakCurrent
            // 
            numPeakCurrent.DecimalPlaces = 1;
            resources.ApplyResources(numPeakCurrent, "numPeakCurrent");
            numPeakCurrent.Maximum = new decimal(new int[] {
            36,
            0,
            0,
            0});
            numPeakCurrent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            numPeakCurrent.Name = "numPeakCurrent";
            numPeakCurrent.SoftMaximum = new decimal(new int[] {
            36,
            0,
            0,
            0});
            numPeakCurrent.Value = new decimal(new int[] {
            126,
            0,
            0,
            65536});
            // 
            // lbPeakCurrent
            // 
            resources.ApplyResources(lbPeakCurrent, "lbPeakCurrent");
            lbPeakCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            lbPeakCurrent.Name = "lbPeakCurrent";
            // 
            // lbPeakCurrentUnit
            // 
            resources.ApplyResources(lbPeakCurrentUnit, "lbPeakCurrentUnit");
            lbPeakCurrentUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbPeakCurrentUnit.Name = "lbPeakCurrentUnit";
            // 
            // numConstantCurrent
            // 
            numConstantCurrent.DecimalPlaces = 1;
            resources.ApplyResources(numConstantCurrent, "numConstantCurrent");
            numConstantCurrent.Maximum = new decimal(new int[] {
            36,
            0,
            0,
            0});
            numConstantCurrent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            numConstantCurrent.Name = "numConstantCurrent";
            numConstantCurrent.SoftMaximum = new decimal(new int[] {
            36,
            0,
            0,
            0});
            numConstantCurrent.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
            numConstantCurrent.ValueChanged += numConstantCurrent_ValueChanged;
            numConstantCurrent.Validated += numConstantCurrent_Validated;
            // 
            // lbConstantCurrent
            // 
            resources.ApplyResources(lbConstantCurrent, "lbConstantCurrent");
            lbConstantCurrent.ForeColor = System.Drawing.SystemColors.ControlText;
            lbConstantCurrent.Name = "lbConstantCurrent";
            // 
            // lbConstantCurrentUnit
            // 
            resources.ApplyResources(lbConstantCurrentUnit, "lbConstantCurrentUnit");
            lbConstantCurrentUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            lbConstantCurrentUnit.Name = "lbConstantCurrentUnit";
            // 
            // btChangeTolerances
            // 
            resources.ApplyResources(btChangeTolerances, "btChangeTolerances");
            btChangeTolerances.Name = "btChangeTolerances";
            btChangeTolerances.UseVisualStyleBackColor = true;
            btChangeTolerances.Click += btChangeTolerances_Click;
            // 
            // toolTip
            // 
            this.toolTip.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            // 
            // tbError
            // 
            tbError.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(tbError, "tbError");
            tbError.ForeColor = Color.Red;
            tbError.Name = "tbError";
            // 
            // GenerateMeasurementProfile
            // 
            AcceptButton = btStart;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btCancel;
            Controls.Add(btChangeTolerances);
            Controls.Add(lbCustomBMSExplenation);
            Controls.Add(btCustomtest);
            Controls.Add(gbMotorParameters);
            Controls.Add(gbChargeParameters);
            Controls.Add(btAddAdditionalMessage);
            Controls.Add(measurementModificationPanel);
            Controls.Add(gbMeasurementIdentification);
            Controls.Add(btStart);
            Controls.Add(btCancel);
            Controls.Add(gbTestType);
            Controls.Add(gbBatteryParameters);
            Controls.Add(gbCurrentParameters);
            Controls.Add(tbError);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "GenerateMeasurementProfile";
            ShowInTaskbar = false;
            gbBatteryParameters.ResumeLayout(false);
            gbBatteryParameters.PerformLayout();
            ((ISupportInitialize)numRatedEnergy).EndInit();
            ((ISupportInitialize)numRatedCapacity).EndInit();
            ((ISupportInitialize)numNominalVoltage).EndInit();
            ((ISupportInitialize)numMotorPower).EndInit();
            ((ISupportInitialize)numRatedChargeCurrent).EndInit();
            ((ISupportInitialize)numRatedChargeVoltage).EndInit();
            gbMeasurementIdentification.ResumeLayout(false);
            gbMeasurementIdentification.PerformLayout();
            gbChargeParameters.ResumeLayout(false);
            gbChargeParameters.PerformLayout();
            gbMotorParameters.ResumeLayout(false);
            gbMotorParameters.PerformLayout();
            ((ISupportInitialize)numMaximumPeakCurrent).EndInit();
            ((ISupportInitialize)numMotorPeakPower).EndInit();
            gbCurrentParameters.ResumeLayout(false);
            gbCurrentParameters.PerformLayout();
            ((ISupportInitialize)numPeakCurrent).EndInit();
            ((ISupportInitialize)numConstantCurrent).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The explicit interface members below forward to the Form's own event, `ShowDialog` and
        /// `IsDisposed`, so callers holding the interface drive this form directly.
        /// </summary>
        event FormClosedEventHandler IMeasurementStartForm.FormClosed
        {
            add => FormClosed += value;
            remove => FormClosed -= value;
        }

        DialogResult IMeasurementStartForm.ShowDialog(IWin32Window owner)
        {
            return ShowDialog(owner);
        }

        void IMeasurementStartForm.Close()
        {
            // Calls the plain `Form.Close`, so no start action is set on this path.
            base.Close();
        }

        bool IMeasurementStartForm.IsDisposed => IsDisposed;
    }
}
