/*
 * Lets the user pick a battery profile and test for a measurement, either by typing a battery
 * serial on the barcode tab or by narrowing voltage, capacity and energy lists on the parameters
 * tab. The current tab sets _searchOp, which routes every search, selection check and parameter
 * read to the matching SimpleMeasurementProfileSelectionPanel, while _searchResults holds the last
 * result that the filter lists are rebuilt from. Typing is debounced through a timer, while Enter
 * searches at once. Done and View validate the selection and manufacturing date, fill the
 * inherited AnalysisParameters, persist the name lists and the last tab, then close with a
 * StartAction for the caller to read.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Logic;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Text;
using System.Linq;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.UI.Measurements
{
    internal partial class ScanDialog : MeasurementStartForm, IMeasurementStartForm
    {
        /// <summary>
        /// Keys under the assembly GUID in PersistentVariableHandler: the three name keys hold the
        /// last text used for auto-fill, and the tab key holds the last tab index as a string.
        /// </summary>
        private const string PvCustomerIdentifier = "SCAN_Customer";
        private const string PvBikeIdentifier = "SCAN_Bike";
        private const string PvDealerIdentifier = "SCAN_Dealer";
        private const string PvTabSelection = "SCAN_TabSelection";

        /// <summary>
        /// Restarted on each serial TextChanged, so a search runs only once typing pauses for the
        /// whole interval.
        /// </summary>
        private readonly Timer _inputDebounceTimer = new Timer();

        /// <summary>
        /// Additional text and image stay in these fields, as returned by the
        /// AdditionalMeasurementInfo dialog, until Done or View copies them into
        /// AnalysisParameters.
        /// </summary>
        private string _strAdditionalText = "";

        /// <summary>
        /// Current search mode, set only by ChangeSearchOperation; it keeps the enum's zero value
        /// until a tab change or saved tab is applied.
        /// </summary>
        private SearchOperation _searchOp;
        /// <summary>
        /// Result of the last search; the parameter lists are rebuilt from it, so it must be
        /// assigned before UpdateVoltageList, UpdateCapacityList or UpdateEnergyList run.
        /// </summary>
        private BatteryParameters[] _searchResults;
        /// <summary>
        /// These name lists are loaded once at construction; saving on Done/View and Alt+Delete
        /// removal both write them back through Save.
        /// </summary>
        private SerializableSortedList<string> _customers;
        private SerializableSortedList<string> _dealers;
        private SerializableSortedList<string> _bikes;
        private byte[] _imgAdditionalImage;

        /// <summary>
        /// Only this constructor calls BeginIgnoreDPI, before the controls are created, and it
        /// passes no battery slot to the base form.
        /// </summary>
        public ScanDialog() : base(null)
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            GlobalInitialize();
        }

        public ScanDialog(IBatterySlot batSlot) : base(batSlot)
        {
            InitializeComponent();
            GlobalInitialize();
        }

        /// <summary>
        /// The explicit searchOption is applied after GlobalInitialize, so it overrides the tab
        /// restored from preferences; the handler is called directly because setting SelectedIndex
        /// to its current value raises no SelectedIndexChanged event.
        /// </summary>
        public ScanDialog(IBatterySlot batSlot, BelnoRo.UI.Measurements.SearchOperation searchOption) : base(batSlot)
        {
            InitializeComponent();
            GlobalInitialize();
            tcSearchMethod.SelectedIndex = (int)searchOption;
            tcSearchMethod_SelectedIndexChanged(tcSearchMethod, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the name lists, wires the debounce timer and restores the last tab, which already
        /// runs a first search; the panel events are subscribed only after that first search.
        /// </summary>
        private void GlobalInitialize()
        {
            LoadComboBoxes();
            LoadInputDebounce();
            LoadLastTabPage();

            tbBatterySerial.Focus();

            simpleMeasurementParametersSelectionPanel.SelectionCompleted += simpleMeasurement_SelectionCompleted;
            simpleMeasurementParametersSelectionPanel.StartRequestMade += simpleMeasurement_StartRequestMade;
            simpleMeasurementScanSelectionPanel.SelectionCompleted += simpleMeasurement_SelectionCompleted;
            simpleMeasurementScanSelectionPanel.StartRequestMade += simpleMeasurement_StartRequestMade;

            // With a slot, a title T and slot name S become "T - (S)".
            if (BatterySlot != null)
            {
                Text = Core.Utils.Format("{0} - ({1})", Text, BatterySlot.Name);
            }

            // This sets View from the license alone; UpdateStartButtons, run on later selection
            // changes, additionally requires a complete selection.
            btView.Enabled = ProfileLicense.HasEnabledLicense;
        }

        private void LoadComboBoxes()
        {
            _customers = SerializableSortedList<string>.StaticLoad(Logic.Preferences.Settings.AutoCompletionPathForCustomers);
            LoadComboBox(cbCustomerName, _customers.Items, PvCustomerIdentifier);

            _dealers = SerializableSortedList<string>.StaticLoad(Logic.Preferences.Settings.AutoCompletionPathForDealers);
            LoadComboBox(cbDealerName, _dealers.Items, PvDealerIdentifier);

            _bikes = SerializableSortedList<string>.StaticLoad(Logic.Preferences.Settings.AutoCompletionPathForBikes);
            LoadComboBox(cbBike, _bikes.Items, PvBikeIdentifier);
        }

        /// <summary>
        /// Replaces the items and the autocomplete source with list inside BeginUpdate/EndUpdate.
        /// The last saved value is pre-filled only when a key is given and the
        /// AutoFillLastMeasurementIdentifiers preference is on; otherwise the box is emptied.
        /// </summary>
        private static void LoadComboBox(ComboBox cb, string[] list, string pvIdentifier)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            cb.AutoCompleteCustomSource.Clear();
            cb.Items.AddRange(list.Cast<object>().ToArray());
            cb.AutoCompleteCustomSource.AddRange(list);

            if (pvIdentifier != null && Logic.Preferences.Settings.Current.AutoFillLastMeasurementIdentifiers)
            {
                cb.Text = PersistentVariableHandler.GetValue(Core.Utils.GetAssemblyGuid(), pvIdentifier);
            }
            else
            {
                cb.Text = "";
            }
            cb.EndUpdate();
        }

        private void LoadInputDebounce()
        {
            _inputDebounceTimer.Tick += _inputDebounceTimer_Tick;
            // Stop-then-Start in DebounceTextInput plus Stop in the Tick handler make this a
            // one-shot delay of 100 ms after the last change. This method must run once, since
            // each call adds another Tick handler.
            _inputDebounceTimer.Interval = 100;
        }

        /// <summary>
        /// Restores the saved tab only if a value exists and parses as an int; otherwise the
        /// designer tab stays and an initial search runs for the current mode. The direct handler
        /// call covers a saved index equal to the current one, where no event fires.
        /// </summary>
        private void LoadLastTabPage()
        {
            string tabSel;
            int tabId;
            if (PersistentVariableHandler.TryGetValue(Core.Utils.GetAssemblyGuid(), PvTabSelection, out tabSel)
            && int.TryParse(tabSel, out tabId))
            {
                tcSearchMethod.SelectedIndex = tabId;
                tcSearchMethod_SelectedIndexChanged(tcSearchMethod, EventArgs.Empty);
            }
            else
            {
                DoBatterySearch(true);
            }
        }

        /// <summary>
        /// Any completion change on either panel refreshes the modification panel and the Done and
        /// View buttons.
        /// </summary>
        private void simpleMeasurement_SelectionCompleted(object sender, bool completed)
        {
            UpdateStartButtons();
        }

        /// <summary>
        /// A start request from a panel goes through the same Done path, so the selection and date
        /// checks still apply.
        /// </summary>
        private void simpleMeasurement_StartRequestMade(object sender)
        {
            btDone_Click(btDone, EventArgs.Empty);
        }

        /// <summary>
        /// Pushes the current mode's battery and test type into measurementModificationPanel before
        /// setting the buttons; Done needs a complete selection, View also needs an enabled profile
        /// license.
        /// </summary>
        private void UpdateStartButtons()
        {
            measurementModificationPanel.UpdateParameters(BatterySlot, SelectedBatteryParameters, SelectedMeasurementParameters);

            btView.Enabled = HasMeasurementSelected && ProfileLicense.HasEnabledLicense;
            btDone.Enabled = HasMeasurementSelected;
        }

        /// <summary>
        /// Capacity and energy are alternative filters: picking a capacity clears energy without
        /// firing its handler, then searches with voltage and capacity.
        /// </summary>
        private void lbBatteryCapicitySelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearSelection(lbBatteryEnergySelect, lbBatteryEnergySelect_SelectedIndexChanged);
            DoBatterySearch();
        }

        /// <summary>
        /// A new voltage invalidates a capacity or energy picked under the old one, so both are
        /// cleared silently and the search rebuilds those lists. Example: voltage 36 with capacity
        /// 10 chosen, then 48 picked: capacity is cleared and the search uses (48, -1, -1).
        /// </summary>
        private void lbBatteryVoltageSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (HasEnergySelected || HasCapacitySelected)
            {
                ClearSelection(lbBatteryEnergySelect, lbBatteryEnergySelect_SelectedIndexChanged);
                ClearSelection(lbBatteryCapacitySelect, lbBatteryCapicitySelect_SelectedIndexChanged);
            }

            DoBatterySearch();
        }

        private void lbBatteryEnergySelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearSelection(lbBatteryCapacitySelect, lbBatteryCapicitySelect_SelectedIndexChanged);
            DoBatterySearch();
        }

        /// <summary>
        /// Detaches handler while clearing so the clear does not start a second search or clear the
        /// other list in turn, then reattaches it.
        /// </summary>
        private void ClearSelection(ListBox lb, EventHandler handler)
        {
            lb.SelectedIndexChanged -= handler;
            lb.ClearSelected();
            lb.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// After all three lists are cleared the search passes -1 for every filter, so all three
        /// lists are rebuilt from its results.
        /// </summary>
        private void btClearParameters_Click(object sender, EventArgs e)
        {
            lbBatteryVoltageSelect.ClearSelected();
            lbBatteryCapacitySelect.ClearSelected();
            lbBatteryEnergySelect.ClearSelected();
            DoBatterySearch();
        }

        /// <summary>
        /// Enter in the battery field searches at once, skipping the debounce wait, and moves focus
        /// to the charger serial.
        /// </summary>
        private void tbBatterySerial_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!IsLineEnd(e.KeyChar))
                return;

            DoBatterySearch();
            tbChargerSerial.Focus();
        }

        /// <summary>
        /// The charger serial is not part of the barcode search term; Enter here reruns the search
        /// on the battery serial text.
        /// </summary>
        private void tbChargerSerial_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (IsLineEnd(e.KeyChar))
            {
                DoBatterySearch();
            }
        }

        private static bool IsLineEnd(char keyChar)
        {
            return keyChar == '\r' || keyChar == '\n';
        }

        /// <summary>
        /// Stopping first turns each pause in typing into exactly one search.
        /// </summary>
        private void _inputDebounceTimer_Tick(object sender, EventArgs args)
        {
            _inputDebounceTimer.Stop();
            DoBatterySearch();
        }

        private void DoBatterySearch()
        {
            DoBatterySearch(false);
        }

        /// <summary>
        /// initial selects the unfiltered start state: a null search term for barcode, cleared
        /// selections for parameters. Any other mode value does nothing.
        /// </summary>
        private void DoBatterySearch(bool initial)
        {
            switch (_searchOp)
            {
                case SearchOperation.BarCode:
                    DoBarcodeBatterySearch(initial);
                    break;

                case SearchOperation.Parameters:
                    DoParameterBatterySearch(initial);
                    break;
            }
        }

        private void DoBarcodeBatterySearch(bool initial)
        {
            // On the initial search the serial text is ignored and null is passed to
            // SearchBarcode.
            _searchResults = BatteryDB.SearchBarcode(initial ? null : tbBatterySerial.Text);
            simpleMeasurementScanSelectionPanel.SetPossibleBatterySelection(_searchResults);
        }

        private void DoParameterBatterySearch(bool initial)
        {
            if (initial)
            {
                ResetParameterSearch();
            }

            DoParameterFilterSearch();
        }


        /// <summary>
        /// Each unselected filter is passed as -1. Lists with a selection are not rebuilt, because
        /// FillListBox clears items and would drop that selection: capacity and energy are rebuilt
        /// together only when neither is chosen, voltage only when it is not chosen. Example: with
        /// only voltage 36 selected, the search runs with (36, -1, -1) and the capacity and energy
        /// lists then offer only values found in those results.
        /// </summary>
        private void DoParameterFilterSearch()
        {
            var voltageChoice = GetSelectedVoltage();
            var capacityChoice = GetSelectedCapacity();
            var energyChoice = GetSelectedEnergy();

            _searchResults = BatteryDB.SearchParameters(voltageChoice, capacityChoice, energyChoice);

            simpleMeasurementParametersSelectionPanel.SetPossibleBatterySelection(_searchResults.Cast<IBatteryParameters>().ToArray());


            if (!HasCapacitySelected && !HasEnergySelected)
            {
                UpdateEnergyList();
                UpdateCapacityList();
            }

            if (!HasVoltageSelected)
            {

                UpdateVoltageList();

            }
        }

        /// <summary>
        /// Returns -1 as the no-filter value; otherwise unboxes the selected item, which works
        /// because FillListBox stores floats.
        /// </summary>
        private float GetSelectedVoltage()
        {
            if (!HasVoltageSelected)
            {
                return -1;
            }

            return lbBatteryVoltageSelect.SelectedItems.Cast<float>().First();
        }

        private float GetSelectedCapacity()
        {
            if (!HasCapacitySelected)
            {
                return -1;
            }

            return lbBatteryCapacitySelect.SelectedItems.Cast<float>().First();
        }

        private float GetSelectedEnergy()
        {
            if (!HasEnergySelected)
            {
                return -1;
            }

            return lbBatteryEnergySelect.SelectedItems.Cast<float>().First();
        }

        private void UpdateVoltageList()
        {
            FillListBox(lbBatteryVoltageSelect, BatteryDB.GetAvailableVoltages(_searchResults));
        }

        private void UpdateCapacityList()
        {
            FillListBox(lbBatteryCapacitySelect, BatteryDB.GetAvailableCapacities(_searchResults));
        }

        private void UpdateEnergyList()
        {
            FillListBox(lbBatteryEnergySelect, BatteryDB.GetAvailableEnergies(_searchResults));
        }

        /// <summary>
        /// Clearing the items also drops any selection in this list.
        /// </summary>
        private static void FillListBox(ListBox listbox, float[] values)
        {
            listbox.BeginUpdate();

            listbox.Items.Clear();
            listbox.Items.AddRange(values.Cast<object>().ToArray());

            listbox.EndUpdate();
        }

        private void tbBatterySerial_TextChanged(object sender, EventArgs e)
        {
            DebounceTextInput();
        }

        private void tbChargerSerial_TextChanged(object sender, EventArgs e)
        {
            DebounceTextInput();
        }

        /// <summary>
        /// Restarting the timer postpones the pending search, so a burst of keystrokes yields one
        /// search 100 ms after the last character.
        /// </summary>
        private void DebounceTextInput()
        {
            _inputDebounceTimer.Stop();
            _inputDebounceTimer.Start();
        }

        private bool HasVoltageSelected => lbBatteryVoltageSelect.SelectedItems.Count > 0;
        private bool HasCapacitySelected => lbBatteryCapacitySelect.SelectedItems.Count > 0;

        public bool HasEnergySelected => lbBatteryEnergySelect.SelectedItems.Count > 0;


        /// <summary>
        /// This and the next two properties read from the panel of the current mode and throw
        /// NotSupportedException for any other _searchOp value.
        /// </summary>
        private bool HasMeasurementSelected
        {
            get
            {
                switch (_searchOp)
                {
                    case SearchOperation.BarCode:
                        return simpleMeasurementScanSelectionPanel.CompleteSelection;
                    case SearchOperation.Parameters:
                        return simpleMeasurementParametersSelectionPanel.CompleteSelection;
                    default:
                        throw new NotSupportedException("This search operation is not yet supported");
                }
            }
        }

        private MeasurementParameters SelectedMeasurementParameters
        {
            get
            {
                switch (_searchOp)
                {
                    case SearchOperation.BarCode:
                        return simpleMeasurementScanSelectionPanel.TestType;
                    case SearchOperation.Parameters:
                        return simpleMeasurementParametersSelectionPanel.TestType;
                    default:
                        throw new NotSupportedException("This search operation is not yet supported");
                }
            }
        }

        private BatteryParameters SelectedBatteryParameters
        {
            get
            {
                switch (_searchOp)
                {
                    case SearchOperation.BarCode:
                        return simpleMeasurementScanSelectionPanel.Battery;
                    case SearchOperation.Parameters:
                        return simpleMeasurementParametersSelectionPanel.Battery;
                    default:
                        throw new NotSupportedException("This search operation is not yet supported");
                }
            }
        }

        /// <summary>
        /// Reading this property has side effects: for a date after DateTime.Now it shows an error
        /// box and focuses the picker, so it is read once per attempt.
        /// </summary>
        private bool HasValidateManufacturingDate
        {
            get
            {
                if (dtpManufacturingDate.Value <= DateTime.Now)
                {
                    return true;
                }

                MessageBox.Show(this, "The manufacturing date can't be higher then today.", "Manufacturing date error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                dtpManufacturingDate.Focus();

                return false;
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btSimpleMode_Click(object sender, EventArgs e)
        {
            // Closes with StartAction.Basic without any validation and without saving input.
            Close(DialogResult.OK, StartAction.Basic);
        }

        /// <summary>
        /// Runs the same checks as Done.
        /// </summary>
        private void lvSearchResults_DoubleClick(object sender, EventArgs e)
        {
            btDone_Click(sender, e);
        }

        /// <summary>
        /// DoneExit validates and stores everything; only on success does the dialog close with
        /// StartAction.View.
        /// </summary>
        private void btView_Click(object sender, EventArgs e)
        {
            if (!DoneExit())
            {
                return;
            }
            Close(DialogResult.OK, StartAction.View);
        }

        private void btDone_Click(object sender, EventArgs e)
        {
            if (!DoneExit())
            {
                return;
            }
            Close(DialogResult.OK, StartAction.Start);
        }

        /// <summary>
        /// Closes with GenerateParameters at once; no AnalysisParameters are built and nothing is
        /// persisted.
        /// </summary>
        private void simpleMeasurementScanSelectionPanel_BatteryNotListedClicked(object sender, EventArgs e)
        {
            Close(DialogResult.OK, StartAction.GenerateParameters);
        }

        private void simpleMeasurementParametersSelectionPanel_BatteryNotListedClicked(object sender, EventArgs e)
        {
            Close(DialogResult.OK, StartAction.GenerateParameters);
        }

        /// <summary>
        /// Both checks run before anything is written, so a rejected attempt changes no
        /// preferences; a missing selection returns false with no message, an invalid date shows
        /// one. On success AnalysisParameters is filled before closing.
        /// </summary>
        private bool DoneExit()
        {
            if (!HasMeasurementSelected)
            {
                return false;
            }

            if (!HasValidateManufacturingDate)
            {
                return false;
            }

            SetAnalysisParameters();
            SaveComboBoxes();
            SaveLastSelectedTabPage();

            Close();
            return true;
        }

        private void SetAnalysisParameters()
        {
            CreateAnalysisParameters();
            SetCustomAnalysisInformation();
        }

        /// <summary>
        /// A new AnalysisParameters replaces any previous one on every successful Done or View.
        /// </summary>
        private void CreateAnalysisParameters()
        {
            AnalysisParameters = new AnalysisParameters();
            switch (_searchOp)
            {
                case SearchOperation.BarCode:
                    CreateAnalysisParametersFromSelection(simpleMeasurementScanSelectionPanel);
                    break;
                case SearchOperation.Parameters:
                    CreateAnalysisParametersFromSelection(simpleMeasurementParametersSelectionPanel);
                    break;
                default:
                    throw new NotSupportedException("This search operation is not yet supported");
            }

        }

        /// <summary>
        /// The battery is set through SetBattery_NoChrgNoMeas first, then Charger and Measurement
        /// are assigned from the same panel.
        /// </summary>
        private void CreateAnalysisParametersFromSelection(SimpleMeasurementProfileSelectionPanel panel)
        {
            AnalysisParameters.SetBattery_NoChrgNoMeas(panel.Battery);
            AnalysisParameters.Charger = panel.Charger;
            AnalysisParameters.Measurement = panel.TestType;
        }

        /// <summary>
        /// These fields come from this form, not from the panel; the additional text and image are
        /// those of the last AdditionalMeasurementInfo dialog closed with OK.
        /// </summary>
        private void SetCustomAnalysisInformation()
        {
            AnalysisParameters.BikeName = cbBike.Text;
            AnalysisParameters.DealerName = cbDealerName.Text;
            AnalysisParameters.CustomerName = cbCustomerName.Text;
            AnalysisParameters.BatteryManufacturingDate = dtpManufacturingDate.Value;
            AnalysisParameters.BatterySerial = tbBatterySerial.Text;
            AnalysisParameters.ChargerSerial = tbChargerSerial.Text;
            AnalysisParameters.AdditionalText = _strAdditionalText;
            AnalysisParameters.AdditionalImage = _imgAdditionalImage;
        }

        private void SaveComboBoxes()
        {
            SaveComboBox(cbBike, _bikes, PvBikeIdentifier);
            SaveComboBox(cbDealerName, _dealers, PvDealerIdentifier);
            SaveComboBox(cbCustomerName, _customers, PvCustomerIdentifier);
        }

        /// <summary>
        /// Stores the text both as the next auto-fill value and as an autocomplete entry, saving
        /// the list right away.
        /// </summary>
        private static void SaveComboBox(Control cb, SerializableSortedList<string> list, string pvIdentifier)
        {
            PersistentVariableHandler.TrySetValue(Core.Utils.GetAssemblyGuid(), pvIdentifier, cb.Text);

            list.Add(cb.Text);
            list.Save();
        }

        /// <summary>
        /// Saved as the index string that LoadLastTabPage parses back.
        /// </summary>
        private void SaveLastSelectedTabPage()
        {
            PersistentVariableHandler.TrySetValue(Core.Utils.GetAssemblyGuid(), PvTabSelection, tcSearchMethod.SelectedIndex.ToString());
        }

        /// <summary>
        /// Changes the measurements parameter in the GUI
        /// </summary>
        /// <param name="parms">New parameters to be configured in the GUI</param>
        public void ChangeMeasurementParameters(MeasurementParameters parms)
        {
            measurementModificationPanel.ChangeMeasurementParameters(parms);
        }

        /// <summary>
        /// These overrides hold no state of their own; they read and write
        /// measurementModificationPanel.
        /// </summary>
        public override bool DoPreCharge
        {
            get { return measurementModificationPanel.DoPreCharge; }
            internal set { measurementModificationPanel.DoPreCharge = value; }
        }
        public override bool DoDischarge
        {
            get { return measurementModificationPanel.DoDischarge; }
            internal set { measurementModificationPanel.DoDischarge = value; }
        }
        public override bool DoReCharge
        {
            get { return measurementModificationPanel.DoReCharge; }
            internal set { measurementModificationPanel.DoReCharge = value; }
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

        /// <summary>
        /// Focus calls made before the form is visible do not take effect, so the serial box is
        /// focused again once shown.
        /// </summary>
        private void ScanDialog_Shown(object sender, EventArgs e)
        {
            ResetBarcodeSearch();
        }

        /// <summary>
        /// The tab index is cast directly, so tab order must match the SearchOperation values.
        /// </summary>
        private void tcSearchMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeSearchOperation((SearchOperation)tcSearchMethod.SelectedIndex);
        }

        /// <summary>
        /// The mode is stored first because the reset, UpdateStartButtons and DoBatterySearch all
        /// branch on _searchOp.
        /// </summary>
        private void ChangeSearchOperation(SearchOperation searchOp)
        {
            _searchOp = searchOp;

            switch (_searchOp)
            {
                case SearchOperation.BarCode:
                    ResetBarcodeSearch();
                    break;
                case SearchOperation.Parameters:
                    ResetParameterSearch();
                    break;
            }

            UpdateStartButtons();
            DoBatterySearch(true);
        }

        private void ResetBarcodeSearch()
        {
            tbBatterySerial.Focus();
        }

        /// <summary>
        /// Clears all three filters so the following search is unfiltered.
        /// </summary>
        private void ResetParameterSearch()
        {
            lbBatteryCapacitySelect.SelectedItems.Clear();
            lbBatteryVoltageSelect.SelectedItems.Clear();
            lbBatteryEnergySelect.SelectedItems.Clear();
        }

        /// <summary>
        /// Alt+Delete, with no other modifier, offers to remove the current text from the dealer
        /// list.
        /// </summary>
        private void cbDealerName_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) && (e.Modifiers == Keys.Alt))
            {
                RemoveComboBoxEntry(cbDealerName, _dealers, lbDealerName.Text);
            }
        }

        private void cbCustomerName_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) && (e.Modifiers == Keys.Alt))
            {
                RemoveComboBoxEntry(cbCustomerName, _customers, lbCustomerName.Text);
            }
        }

        private void cbBike_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) && (e.Modifiers == Keys.Alt))
            {
                RemoveComboBoxEntry(cbBike, _bikes, lbBikeName.Text);
            }
        }

        /// <summary>
        /// name is the field's label text with &amp; mnemonic markers removed, used only in the
        /// confirmation message. On Yes the current text is removed, the list saved and the box
        /// reloaded without a preset, which empties its text.
        /// </summary>
        private void RemoveComboBoxEntry(ComboBox cb, SerializableSortedList<string> list, string name)
        {
            name = name.Replace("&", "");

            if (MessageBox.Show(Core.Utils.Format(Strings.DelCurrentItemTxt, cb.Text, name), Strings.DelCurrentItemTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            list.Remove(cb.Text);
            list.Save();

            LoadComboBox(cb, list.Items, null /*Don't Preset*/);
        }

        /// <summary>
        /// The dialog starts with the stored values; they are replaced only when it returns OK, so
        /// Cancel keeps the earlier text and image.
        /// </summary>
        private void btAddAdditionalInfo_Click(object sender, EventArgs e)
        {
            var aminfo = new AdditionalMeasurementInfo
            {
                AdditionalText = _strAdditionalText,
                AdditionalImage = _imgAdditionalImage
            };

            if (aminfo.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            _strAdditionalText = aminfo.AdditionalText;
            _imgAdditionalImage = aminfo.AdditionalImage;
        }
    }
}
