/*
 * Runs the dialog that collects battery parameters for a basic measurement or a quick test on one
 * battery slot and closes with a StartAction telling the caller what to do next. The constructor
 * runs GlobalInitialize, which builds nominal-voltage ranges from BatteryDB, restores per-slot
 * saved values, reshapes the form for quick tests and sets the Start button state. Voltage,
 * capacity and energy are coupled: changing one updates limits or the derived value and re-queries
 * BatteryDB for matching profiles shown in the selection panel. Start fills AnalysisParameters,
 * saves values and closes; in quick-test mode a one-second timer auto-closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Measurement.CustomValidators;
using BelnoRo.Text;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.UI.Measurements
{
    internal partial class BasicMeasurement : MeasurementStartForm, IMeasurementStartForm
    {
        /// <summary>
        /// Quick-test countdown length: 300 seconds, five minutes.
        /// </summary>
        private const int QuickTestAutoCloseSeconds = 300;
        /// <summary>
        /// Persistent keys; GetSlotIdentifier prefixes each with the slot's UniqueIdentifier so
        /// every slot keeps its own values.
        /// </summary>
        private const string BasicMeasurementCapacityIdentifier = "BasicMeasurementCapacity";
        private const string BasicMeasurementEnergyIdentifier = "EnergyMeasurementEnergy";
        private const string BasicMeasurementReChargeIdentifier = "BasicMeasurementReCharge";
        /// <summary>
        /// Remaining auto-close time, reduced by each timer tick.
        /// </summary>
        private TimeSpan _quickTestAutoClose = TimeSpan.FromSeconds(QuickTestAutoCloseSeconds);
        /// <summary>
        /// Amount removed per tick, set from the timer interval in ChangeQuickTestForm; stays zero
        /// outside quick test.
        /// </summary>
        private TimeSpan _quickTestAutoCloseSubtract;
        /// <summary>
        /// Label text from the designer resources, used as a format string with the remaining
        /// duration as argument {0}.
        /// </summary>
        private string _autoCloseFormat;
        /// <summary>
        /// Additional text and image kept across edits in btAddAdditionalInfo_Click and copied into
        /// AnalysisParameters on start.
        /// </summary>
        private string _strAdditionalText = "";
        private byte[] _imgAdditionalImage;
        private readonly StartAction _startAction;

        public BasicMeasurement(IBatterySlot batSlot, StartAction startAction)
            : base(batSlot)
        {
            // Must be set before GlobalInitialize, because IsQuickTest reads it.
            _startAction = startAction;
            this.BeginIgnoreDPI();
            InitializeComponent();
            GlobalInitialize();
        }

        private void GlobalInitialize()
        {
            // Voltage ranges come first: restoring values fires ValueChanged handlers that need
            // SelectedVoltageRange and the Min/Max limits it sets.
            InitializeVoltageList();
            LoadParameters();
            ChangeQuickTestForm();
            // Start stays disabled until the selection panel reports a complete selection.
            UpdateStartButton();
            tbBatteryIdentification.Focus();

            if (BatterySlot != null)
            {
                // Quick tests replace the designer title with the quick-test string; both cases
                // append the slot name.
                Text = Core.Utils.Format("{0} - ({1})", IsQuickTest ? Strings.QuickTest : Text, BatterySlot.Name);
            }
        }

        private void InitializeVoltageList()
        {
            // Outer update pair keeps redraw suspended across filling and selecting;
            // SetAvailableVoltages nests its own pair.
            cbNominalVoltage.BeginUpdate();
            SetAvailableVoltages();
            // Selecting an item fires SelectedIndexChanged, which sets limits and runs the first
            // search.
            SelectVoltageOfBatterySlot();
            cbNominalVoltage.EndUpdate();
        }

        private void LoadParameters()
        {
            string controlValue;

            // Each control is restored only if a value was stored under its slot-specific key.
            if (TryGetPersistentValue(BasicMeasurementCapacityIdentifier, out controlValue))
            {
                SetNumericUpDown(numCapacity, controlValue);
            }

            if (TryGetPersistentValue(BasicMeasurementEnergyIdentifier, out controlValue))
            {
                SetNumericUpDown(numEnergy, controlValue);
            }

            if (TryGetPersistentValue(BasicMeasurementReChargeIdentifier, out controlValue))
            {
                SetNumericUpDown(numRechargeTo, controlValue);
            }
        }

        private bool TryGetPersistentValue(string identifier, out string value)
        {
            // Values are scoped by the assembly GUID and the slot-prefixed key.
            return PersistentVariableHandler.TryGetValue(Core.Utils.GetAssemblyGuid(), GetSlotIdentifier(identifier), out value);
        }

        private string GetSlotIdentifier(string identifier)
        {
            // For a slot identifier "S1" and the capacity key this gives
            // "S1_BasicMeasurementCapacity".
            return Core.Utils.Format("{0}_{1}", BatterySlot.UniqueIdentifier, identifier);
        }

        private static void SetNumericUpDown(NumericUpDown control, string stringValue)
        {
            try
            {
                decimal dec;

                // Invariant parsing matches the invariant format SaveParameter writes; an
                // unparsable string leaves the control unchanged.
                if (Decimal.TryParse(stringValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dec))
                {
                    control.Value = dec;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // NumericUpDown.Value throws when the value is outside Minimum..Maximum; the
                // control then falls back to its minimum.
                control.Value = control.Minimum;
            }
        }

        private void SetAvailableVoltages()
        {
            cbNominalVoltage.BeginUpdate();

            try
            {
                cbNominalVoltage.Items.Clear();
                // Any exception here is logged and the list keeps whatever was added after Clear.
                float[] availableVoltages = BatteryDB.GetAvailableVoltages().ToArray();

                if (availableVoltages.Length == 0)
                {
                    // With no profiles in the database, the slot's current voltage becomes the
                    // only entry.
                    availableVoltages = new[] { (float)BatterySlot.GetCurrentVoltage() };
                }

                var ranges = new List<VoltageRange>();
                // The first voltage seeds the first range and is offered to it again in the loop.
                var current = new VoltageRange(availableVoltages[0]);

                foreach (var voltage in availableVoltages)
                {
                    // When UpdateVoltageRange returns false for a voltage (called with 4.5 as
                    // second argument), the current range is stored and a new one starts at that
                    // voltage.
                    if (!current.UpdateVoltageRange(voltage, 4.5f))
                    {
                        ranges.Add(current);
                        current = new VoltageRange(voltage);
                    }
                }

                // The last open range is added after the loop, so a successful pass yields at
                // least one item.
                ranges.Add(current);
                cbNominalVoltage.Items.AddRange(ranges.Cast<object>().ToArray());
            }
            catch (Exception ex)
            {
                Logger.Log(Source.GUI, ex, "Failed to load the battery profile voltages");
            }
            finally
            {
                cbNominalVoltage.EndUpdate();
            }

            // Runs after the finally block even when loading failed; it returns early if nothing
            // is selected.
            UpdateCapacityAndEnergyMinMax();
        }

        private void SelectVoltageOfBatterySlot()
        {
            // Picks the range whose AverageVoltage plus 1 is nearest the slot voltage: ranges
            // averaging 36 and 48 with the slot at 41.5 give differences of -4.5 and 7.5, so 36
            // wins; strict < keeps the earlier range on a tie.
            var closest = double.MaxValue;

            foreach (VoltageRange range in cbNominalVoltage.Items)
            {
                double curDifference = range.AverageVoltage + 1f - BatterySlot.GetCurrentVoltage();

                if (Math.Abs(curDifference) < closest)
                {
                    cbNominalVoltage.SelectedItem = range;
                    closest = Math.Abs(curDifference);
                }
            }
        }

        private void ChangeQuickTestForm()
        {
            // Normal measurements keep the designer layout untouched.
            if (!IsQuickTest)
            {
                return;
            }

            // Always false here, since only quick tests get past the return.
            var visible = !IsQuickTest;
            numRechargeTo.Visible = lbRechargeTo.Visible = btAdvancedParameters.Visible = btAdvancedScan.Visible = btAddAdditionalInfo.Visible = measurementModificationPanel.Visible = visible;
            lbAutoCloseTimeout.Visible = IsQuickTest;
            simpleMeasurementProfileSelectionPanel1.Top = gbDischargeParameters.Bottom + 5;
            // New height is the panel bottom plus one button height plus the current gap between
            // btStart's bottom and the form's bottom, plus 15 pixels.
            Height = simpleMeasurementProfileSelectionPanel1.Bottom + btStart.Height + (Height - btStart.Bottom) + 15;
            simpleMeasurementProfileSelectionPanel1.IsQuickTest = IsQuickTest;
            Width = 640;
            // With the 1000 ms interval this is 10,000,000 ticks, one second per tick.
            _quickTestAutoCloseSubtract = TimeSpan.FromTicks((long)timeoutTimer.Interval * TimeSpan.TicksPerMillisecond);
            // Read before the first tick overwrites the label text with the formatted countdown.
            _autoCloseFormat = lbAutoCloseTimeout.Text;
            // Immediate tick so the label shows the countdown at once; it already subtracts one
            // interval, so the first shown value is 299 seconds.
            timeoutTimer_Tick(timeoutTimer, EventArgs.Empty);
            timeoutTimer.Enabled = IsQuickTest;
        }

        private void cbNominalVoltage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Limits are set before the search, because changing Minimum or Maximum can clamp the
            // capacity the search reads.
            UpdateCapacityAndEnergyMinMax();
            UpdateSearch();
        }

        private void UpdateCapacityAndEnergyMinMax()
        {
            if (SelectedVoltageRange == null)
            {
                return;
            }

            // Min and Max need at least one capacity and energy for the selected range.
            float[] capacities = BatteryDB.GetAvailableCapacities(SelectedVoltageRange).ToArray();
            var minCap = capacities.Min();
            var maxCap = capacities.Max();
            numCapacity.Minimum = (decimal)minCap;
            numCapacity.Maximum = (decimal)maxCap;

            float[] energies = BatteryDB.GetAvailableEnergies(SelectedVoltageRange).ToArray();
            var minEng= energies.Min();
            var maxEng = energies.Max();
            numEnergy.Minimum = (decimal)minEng;
            numEnergy.Maximum = (decimal)maxEng;
        }

        private void numCapacity_ValueChanged(object sender, EventArgs e)
        {
            UpdateEnergy();
            UpdateSearch();
        }

        private void UpdateEnergy()
        {
            if (SelectedVoltageRange == null)
            {
                return;
            }

            // Energy is capacity times average voltage, e.g. 10 Ah at 36 V gives 360; the energy
            // handler is detached so this write does not recompute capacity and loop back.
            var energy = (float)numCapacity.Value * SelectedVoltageRange.AverageVoltage;
            numEnergy.ValueChanged -= numEnergy_ValueChanged;
            numEnergy.SetValueClipped(energy);
            numEnergy.ValueChanged += numEnergy_ValueChanged;
        }

        private void numEnergy_ValueChanged(object sender, EventArgs e)
        {
            UpdateCapacity();
            UpdateSearch();
        }

        private void UpdateCapacity()
        {
            if (SelectedVoltageRange == null)
            {
                return;
            }

            // Inverse of UpdateEnergy: 360 divided by an average of 36 gives 10; the capacity
            // handler is detached for the same reason.
            var capacity = (float)numEnergy.Value / SelectedVoltageRange.AverageVoltage;
            numCapacity.ValueChanged -= numCapacity_ValueChanged;
            numCapacity.SetValueClipped(capacity);
            numCapacity.ValueChanged += numCapacity_ValueChanged;
        }

        private void UpdateSearch()
        {
            if (SelectedVoltageRange == null)
            {
                return;
            }

            float capacity = (float)numCapacity.Value;
            // The best-match search uses the range's start and stop voltages and the entered
            // capacity, not the energy.
            simpleMeasurementProfileSelectionPanel1.SetPossibleBatterySelection(BatteryDB.SearchBestMatch(SelectedVoltageRange.StartVoltage, SelectedVoltageRange.StopVoltage, capacity).ToArray());
        }

        private VoltageRange SelectedVoltageRange
        {
            get { return cbNominalVoltage.SelectedItem as VoltageRange; }
        }

        private void btStart_Click(object sender, EventArgs e)
        {
            // True lets a quick test use the panel's selection when it is complete.
            SetAnalysisProfileSelection(true);
            SetCustomAnalysisInformation();
            SaveParameters();

            Close(DialogResult.OK, IsQuickTest ? StartAction.StartQuickTest : StartAction.Start);
        }

        private void SetAnalysisProfileSelection(bool useSelection)
        {
            // A new object each time, so earlier selections never carry over.
            AnalysisParameters = new AnalysisParameters();

            if (!IsQuickTest)
            {
                AnalysisParameters.SetBattery_NoChrgNoMeas(simpleMeasurementProfileSelectionPanel1.Battery);
                AnalysisParameters.Charger = simpleMeasurementProfileSelectionPanel1.Charger;
                AnalysisParameters.Measurement = simpleMeasurementProfileSelectionPanel1.TestType;
            }
            else
            {
                // An incomplete panel selection, or a caller passing false, makes a generic
                // battery and charger from the slot's current voltage and the entered capacity.
                if (!simpleMeasurementProfileSelectionPanel1.CompleteSelection || !useSelection)
                {
                    var range = new VoltageRange(BatterySlot.GetCurrentVoltage());
                    var battery = BatteryParameters.Generate(range.AverageVoltage, (float)numCapacity.Value, 16f, 0f, range.AverageVoltage * 1.3f, null, null);
                    var charger = ChargerParameters.Generate(battery.NominalVoltage, battery.RatedCapicity, 2f, range.AverageVoltage * 1.3f, null);
                    AnalysisParameters.SetBattery_NoChrgNoMeas(battery);
                    AnalysisParameters.Charger = charger;
                }
                else
                {
                    AnalysisParameters.SetBattery_NoChrgNoMeas(simpleMeasurementProfileSelectionPanel1.Battery);
                    // Uses the selected battery's first charger, so that battery needs at least
                    // one.
                    AnalysisParameters.Charger = simpleMeasurementProfileSelectionPanel1.Battery.AvailableChargers[0];
                }

                // Both quick-test branches get the same measurement and a QuickTestValidator.
                AnalysisParameters.Measurement = QuickTestParameters.TestLiOn();
                AnalysisParameters.CustomAnalysisValidators.Add(new QuickTestValidator());
            }

            AnalysisParameters.IsQuickTest = IsQuickTest;
        }

        private void SetCustomAnalysisInformation()
        {
            // Customer fields are blanked and the manufacturing date set to now; only the serial
            // comes from the form.
            AnalysisParameters.BikeName = "";
            AnalysisParameters.DealerName = "";
            AnalysisParameters.CustomerName = "";
            AnalysisParameters.BatteryManufacturingDate = DateTime.Now;
            AnalysisParameters.BatterySerial = tbBatteryIdentification.Text;
            AnalysisParameters.ChargerSerial = "";
            AnalysisParameters.BasicMeasurment = true;
            AnalysisParameters.AdditionalText = _strAdditionalText;
            AnalysisParameters.AdditionalImage = _imgAdditionalImage;
        }

        private void SaveParameters()
        {
            // Only capacity and recharge percentage are written here.
            SaveParameter(BasicMeasurementCapacityIdentifier, numCapacity);
            SaveParameter(BasicMeasurementReChargeIdentifier, numRechargeTo);
        }

        private void SaveParameter(string identifier, NumericUpDown control)
        {
            // Invariant formatting, e.g. "12.5", lets LoadParameters read the value back under any
            // locale.
            PersistentVariableHandler.TrySetValue(Core.Utils.GetAssemblyGuid(), GetSlotIdentifier(identifier), control.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        private void btAddAdditionalInfo_Click(object sender, EventArgs e)
        {
            var info = new AdditionalMeasurementInfo { AdditionalText = _strAdditionalText, AdditionalImage = _imgAdditionalImage };

            // Cancelling keeps the previous text and image.
            if (info.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            _strAdditionalText = info.AdditionalText;
            _imgAdditionalImage = info.AdditionalImage;
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            // The help dialog is handed the live controls and can change them directly.
            var help = new HelpBatterySelection(cbNominalVoltage, numCapacity, numEnergy);
            help.ShowDialog(this);
        }

        private void btAdvancedScan_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is None in the designer, so closing here sets the action
            // and result together.
            Close(DialogResult.OK, StartAction.AdvancedScan);
        }

        private void btAdvancedParameters_Click(object sender, EventArgs e)
        {
            Close(DialogResult.OK, StartAction.AdvancedParameters);
        }

        private void simpleMeasurementProfileSelectionPanel1_BatteryNotListedClicked(object sender, EventArgs e)
        {
            // In a quick test an unlisted battery starts at once with the generic profile;
            // otherwise the caller is asked to generate parameters.
            if (IsQuickTest)
            {
                SetAnalysisProfileSelection(false);
                SetCustomAnalysisInformation();
                Close(DialogResult.OK, StartAction.StartQuickTest);
            }
            else
            {
                Close(DialogResult.OK, StartAction.GenerateParameters);
            }
        }

        private void timeoutTimer_Tick(object sender, EventArgs e)
        {
            // After 300 one-second ticks the time reaches zero and the form closes with a plain
            // Close, without a start action.
            _quickTestAutoClose = _quickTestAutoClose.Subtract(_quickTestAutoCloseSubtract);
            lbAutoCloseTimeout.Text = Core.Utils.Format(_autoCloseFormat, Core.Utils.GetDurationString(_quickTestAutoClose, true));

            if (_quickTestAutoClose.TotalMilliseconds <= 0)
            {
                Close();
            }
        }

        private void simpleMeasurementProfileSelectionPanel1_SelectionCompleted(object arg1, bool arg2)
        {
            UpdateStartButton();
        }

        private void UpdateStartButton()
        {
            // Refreshes the modification panel with the current battery and test type before
            // updating the button.
            measurementModificationPanel.UpdateParameters(BatterySlot, simpleMeasurementProfileSelectionPanel1.Battery, simpleMeasurementProfileSelectionPanel1.TestType);
            btStart.Enabled = simpleMeasurementProfileSelectionPanel1.CompleteSelection;
        }

        private void simpleMeasurementProfileSelectionPanel1_StartRequestMade(object obj)
        {
            // A start request from the panel runs the same path as clicking Start.
            btStart_Click(btStart, EventArgs.Empty);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stopping the timer first prevents a tick from calling Close again while the form is
            // closing.
            timeoutTimer.Enabled = false;
            base.OnClosing(e);
        }

        public void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            measurementModificationPanel.ChangeMeasurementParameters(parms);
            // Set after the panel applies its changes, so the recharge percentage from this form
            // is the final value.
            parms.ReChargePercentage = (float)numRechargeTo.Value;
        }

        /// <summary>
        /// Quick tests force pre-charge and recharge off and discharge on, in both getters and
        /// setters.
        /// </summary>
        public override bool DoPreCharge
        {
            get
            {
                return measurementModificationPanel.DoPreCharge && !IsQuickTest;
            }
            internal set
            {
                measurementModificationPanel.DoPreCharge = value && !IsQuickTest;
            }
        }

        public override bool DoDischarge
        {
            get
            {
                return measurementModificationPanel.DoDischarge || IsQuickTest;
            }
            internal set
            {
                measurementModificationPanel.DoDischarge = value || IsQuickTest;
            }
        }

        public override bool DoReCharge
        {
            get
            {
                return measurementModificationPanel.DoReCharge && !IsQuickTest;
            }
            internal set
            {
                measurementModificationPanel.DoReCharge = value && !IsQuickTest;
            }
        }

        public override bool MeasureChargeCurrent
        {
            get { return measurementModificationPanel.MeasureChargeCurrent; }
            internal set { measurementModificationPanel.MeasureChargeCurrent = value; }
        }

        public override bool DoBMSTracking
        {
            get { return measurementModificationPanel.DoBMSTracking; }
            internal set { measurementModificationPanel.DoBMSTracking = value; }
        }

        public override int CycleCount
        {
            get { return measurementModificationPanel.CycleCount; }
            internal set { measurementModificationPanel.CycleCount = value; }
        }

        private bool IsQuickTest
        {
            // Only SelectQuickTest marks quick-test mode; StartQuickTest is the closing action,
            // not the opening one.
            get { return _startAction == StartAction.SelectQuickTest; }
        }

        #region IMeasurementStartForm
        /// <summary>
        /// Explicit interface members forward to the matching Form members.
        /// </summary>
        event FormClosedEventHandler IMeasurementStartForm.FormClosed
        {
            add
            {
                FormClosed += value;
            }
            remove
            {
                FormClosed -= value;
            }
        }

        DialogResult IMeasurementStartForm.ShowDialog(IWin32Window owner)
        {
            return ShowDialog(owner);
        }

        void IMeasurementStartForm.Close()
        {
            Close();
        }

        bool IMeasurementStartForm.IsDisposed
        {
            get { return IsDisposed; }
        }

        #endregion
    }
}
