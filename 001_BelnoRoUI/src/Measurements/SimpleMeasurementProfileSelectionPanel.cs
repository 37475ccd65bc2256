/*
 * Lets the user pick a battery, then one of that battery's test types and chargers, and reports
 * whether the choice is complete. Choosing a battery refills the test-type and charger lists.
 * Choosing a test type shows its discharge steps and loop notice. Each selection change raises
 * SelectionCompleted with the current CompleteSelection value, so a host can enable starting.
 * Double-clicking any list raises StartRequestMade only when the selection is complete. In
 * quick-test mode only a battery is required and the other groups are hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    partial class SimpleMeasurementProfileSelectionPanel : UserControl
    {
        #region Public Events

        /// <summary>
        /// Raised with this panel and CompleteSelection after each selection change handled here.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event Action<object, bool> SelectionCompleted;

        /// <summary>
        /// Raised by a double-click on any of the three lists, but only while CompleteSelection is
        /// true.
        /// </summary>
        public event Action<object> StartRequestMade;

        #endregion

        #region Private Fields

        /// <summary>
        /// Label text loaded from resources, kept so the loop notice can be shown again after the
        /// label is blanked.
        /// </summary>
        private readonly string _strRepeatSteps;

        private bool _isQuickTest;

        #endregion

        #region Public Constructors

        public SimpleMeasurementProfileSelectionPanel ()
        {
            InitializeComponent ();

            // Both dependent lists start empty, so both labels start red.
            SetLableColors ();

            // Goes through the setter so the group visibility and anchoring are applied from the
            // start.
            IsQuickTest = false;

            _strRepeatSteps = lbLoopTroughSteps.Text;
            lbLoopTroughSteps.Text = "";
        }

        /// <summary>
        /// Replaces the battery list with the given entries sorted by display text. A single entry
        /// is selected at once, which cascades into the dependent lists.
        /// </summary>
        public void SetPossibleBatterySelection (IBatteryParameters[] parameters)
        {
            SetToListbox (lboxBatteries, OrderItems (parameters));
            SetLableColors ();
        }

        #endregion

        #region Private Methods

        private void ShowDischargeProfile (IMeasurementParameters measurement)
        {
            SetLoopMeasurementMessage (measurement);
            ShowDischargeSteps (measurement);
        }

        /// <summary>
        /// A null measurement counts as not looping and blanks the notice.
        /// </summary>
        private void SetLoopMeasurementMessage (IMeasurementParameters measurement)
        {
            if (measurement != null && measurement.LoopMeasurmentSteps)
                lbLoopTroughSteps.Text = _strRepeatSteps;
            else lbLoopTroughSteps.Text = "";
        }

        /// <summary>
        /// Steps whose plugin cannot be resolved are left out. A null measurement just empties the
        /// list.
        /// </summary>
        private void ShowDischargeSteps (IMeasurementParameters measurement)
        {
            lboxDischargeSteps.BeginUpdate ();
            lboxDischargeSteps.Items.Clear ();
            if (measurement != null)
                foreach (DischargePluginPoint step in measurement.DischargePluginProfile)
                {
                    if (step.TryGetPlugin (out var plugin))
                    {
                        lboxDischargeSteps.Items.Add (new ListViewDischargeStep (plugin));
                    }
                }
            lboxDischargeSteps.EndUpdate ();
        }

        private void lboxBatteries_SelectedIndexChanged (object sender, EventArgs e)
        {
            if (lboxBatteries.SelectedItem != null)
            {
                var battery = lboxBatteries.SelectedItem as IBatteryParameters;
                var measurements = battery.Measurements;

                // For batteries whose BMS log can be read, a generated readout entry is added to
                // the battery's measurement collection before it is sorted and listed.
                if (battery.BMSCanReadLog)
                    measurements.Add (MeasurementParameters.GenerateBMSReadout ());

                SetToListbox (lboxTestTypes, OrderItems (measurements));
                SetToListbox (lboxChargers, OrderItems (battery.Chargers));
            }
            else
            {
                // With no battery selected, the dependent lists are emptied, so no stale test type
                // or charger stays selectable.
                lboxTestTypes.Items.Clear ();
                lboxChargers.Items.Clear ();
            }

            UpdateStartButton ();
        }

        /// <summary>
        /// Sorts by ToString with the default string comparer, so list order follows the text the
        /// user reads.
        /// </summary>
        private static T[] OrderItems<T> (System.Collections.Generic.IEnumerable<T> items)
        {
            return items.OrderBy (item => item.ToString ()).ToArray ();
        }

        private void lboxChargers_SelectedIndexChanged (object sender, EventArgs e)
        {
            UpdateStartButton ();
            SetLableColors ();
        }

        /// <summary>
        /// Refreshes the discharge view first, then reports completeness and recolours the labels,
        /// so all three reflect the new test type.
        /// </summary>
        private void lboxApplications_SelectedIndexChanged (object sender, EventArgs e)
        {
            ShowDischargeProfile(lboxTestTypes.SelectedItem as IMeasurementParameters);
            UpdateStartButton();
            SetLableColors();
        }

        private void SetLableColors ()
        {
            UpdateLabelColorBySelection (lboxChargers, lbChargers);
            UpdateLabelColorBySelection (lboxTestTypes, lbTestType);
        }

        private void UpdateLabelColorBySelection (ListBox box, 
            Label            label)
        {
            // A label turns green once its list has a selection and red otherwise.
            label.ForeColor = (box.SelectedItem != null) ? Color.Green : Color.Red;
        }

        private void SetToListbox (ListBox listBox, 
            object[]                items)
        {
            listBox.BeginUpdate ();
            listBox.ClearSelected ();
            listBox.Items.Clear ();
            listBox.Items.AddRange (items);
            // A lone entry is selected automatically. In WinForms this raises
            // SelectedIndexChanged, so the matching handler runs as if the user had chosen it.
            if (items.Length == 1)
                listBox.SelectedIndex = 0;
            listBox.EndUpdate ();
        }


        private void UpdateStartButton ()
        {
            SelectionCompleted?.Invoke (this, CompleteSelection);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// &amp;&amp; binds tighter than ||. Normal mode needs a battery, a test type, and either a
        /// charger or a test type whose MustCharge is false. Quick-test mode needs only a battery.
        /// For example, a battery plus a test type with MustCharge false and no charger gives true.
        /// </summary>
        public bool CompleteSelection => ! IsQuickTest &&
                                         lboxBatteries.SelectedItem != null &&
                                         lboxTestTypes.SelectedItem != null &&
                                         (lboxChargers.SelectedItem != null ||
                                          ! ((MeasurementParameters)lboxTestTypes.SelectedItem).MustCharge) ||
                                         IsQuickTest && lboxBatteries.SelectedItem != null;

        public BatteryParameters Battery => lboxBatteries.SelectedItem as BatteryParameters;

        /// <summary>
        /// With no charger chosen, falls back to the battery's first charger. This matches the case
        /// CompleteSelection allows when MustCharge is false.
        /// </summary>
        public ChargerParameters Charger => (lboxChargers.SelectedItem ?? Battery.Chargers[0]) as ChargerParameters;

        public MeasurementParameters TestType => lboxTestTypes.SelectedItem as MeasurementParameters;

        #endregion

        #region Event Handlers

        private void lboxBatteries_DoubleClick (object sender, EventArgs e)
        {
            OnStartRequest ();
        }

        private void lboxChargers_DoubleClick (object sender, EventArgs e)
        {
            OnStartRequest ();
        }

        private void lboxTestTypes_DoubleClick (object sender, EventArgs e)
        {
            OnStartRequest ();
        }

        protected virtual void OnStartRequest ()
        {
            if (CompleteSelection)
                StartRequestMade?.Invoke (this);
        }

        #endregion

        #region QuickTest

        internal bool IsQuickTest
        {
            get => _isQuickTest;
            set
            {
                _isQuickTest = value;

                UpdateQuickTestView();
            }
        }

        private void UpdateQuickTestView()
        {
            gbDischargeProfile.Visible = gbMeasurementParameters.Visible = !IsQuickTest;

            if (IsQuickTest)
            {
                // Without the Right anchor, the battery group keeps its width instead of
                // stretching when the panel widens.
                gbBatteryProfile.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            }
            else
            {
                gbBatteryProfile.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            }

            lbQuickTest.Visible = IsQuickTest;
        }

        #endregion

        #region Switching Panels
        /// <summary>
        /// Setting true disables the button. The getter reads back the inverse of Enabled.
        /// </summary>
        internal bool DisableGenerationButton
        {
            get => !btBatteryNotListed.Enabled;
            set => btBatteryNotListed.Enabled = !value;
        }

        /// <summary>
        /// Handlers attach straight to the button's Click, so the sender they receive is the
        /// button, not this panel.
        /// </summary>
        public event EventHandler BatteryNotListedClicked
        {
            add => this.btBatteryNotListed.Click += value;
            remove => this.btBatteryNotListed.Click -= value;
        }

        #endregion
    }
}
