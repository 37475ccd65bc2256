/*
 * Shows an overlay panel where the operator chooses a battery profile and starts a blocking action
 * on a battery slot. SetSlotAction stores the slot, titles the panel and fills the profile list
 * from the action. The Accept button is enabled only while no action runs and either a real
 * profile is chosen or the action needs none. Accepting hands the action and the chosen profile to
 * the slot; ActionStarted, ActionFinished and ShowMessageBox move themselves onto the GUI thread
 * when called from elsewhere, and a finished action closes the panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Text;
using BelnoRo.UI.Measurements.Designers;

namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    [Designer(typeof(OverlayPanelControlDesigner))]
    public partial class FirmwareUpdateOverlayPanel : OverlayPanel, IBlockingActionUI
    {
        internal IBatterySlot BatterySlot { get; private set; }

        private bool _started;

        public FirmwareUpdateOverlayPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the panel is shown, since the title, the argument list and
        /// OnPanelResultReceived all use the slot.
        /// </summary>
        internal void SetSlotAction(IBatterySlot batterySlot, IBlockingAction action)
        {
            BatterySlot = batterySlot;
            SetBlockingAction(action);
        }

        protected override void OnPanelResultReceived(PanelResult result)
        {
            base.OnPanelResultReceived(result);
            // Only Accept starts the action; any other result just ends the panel through the base
            // class.
            if (result != PanelResult.Accept)
                return;

            object arguments = null;

            // The selected profile is passed when the combo box is enabled, otherwise null.
            if (cbStartArguments.Enabled)
                arguments = cbStartArguments.SelectedItem;

            BatterySlot.StartBlockingAction(_blockingAction, arguments);
        }

        private IBlockingAction _blockingAction;

        private void SetBlockingAction(IBlockingAction action)
        {
            // For example action "Update" on slot "Slot 1" gives the title "Update - (Slot 1)".
            Title                                           = Core.Utils.Format("{0} - ({1})", action.Name, BatterySlot.Name);

            SetAction(action);

            DisplayStartArguments();
            UpdateButtons();
        }

        private void SetAction(IBlockingAction action)
        {
            _blockingAction = action;
            action.Initialize(BatterySlot, this);
        }

        /// <summary>
        /// Puts a prompt entry at index 0 and the action's arguments after it, or disables the
        /// combo box when there are none.
        /// </summary>
        private void DisplayStartArguments()
        {
            try
            {
                cbStartArguments.BeginUpdate();
                cbStartArguments.Items.Clear();

                var availableArguments          = _blockingAction.GetAvailableStartArguments();
                var argumentsTypeName           = _blockingAction.GetStartArgumentsTypeName();

                if (availableArguments != null)
                {
                    cbStartArguments.Items.Add(Core.Utils.Format(Strings.BlockingActionSelectArgument, argumentsTypeName));
                    cbStartArguments.Items.AddRange(availableArguments);

                    cbStartArguments.SelectedIndex  = 0;
                    cbStartArguments.Enabled        = true;
                }
                else
                {
                    cbStartArguments.Enabled        = false;
                }
            }
            finally
            {
                cbStartArguments.EndUpdate();
            }
        }

        public void ActionStarted()
        {
            // When called from another thread, BeginInvoke queues this same method on the GUI
            // thread and returns at once.
            if (!InvokeRequired)
            {
                _started = true;
                UpdateButtons();
            }
            else
            {
                BeginInvoke((Action) ActionStarted);
            }
        }

        private void UpdateButtons()
        {
            AcceptEnabled                   = CanStart;
        }

        private bool CanStart
        {
            // A disabled combo box means no arguments are needed, so Accept is allowed; otherwise
            // the prompt at index 0 keeps it disabled.
            get { return !_started && (!cbStartArguments.Enabled || cbStartArguments.SelectedIndex != 0); }
        }

        public void ActionFinished()
        {
            if (!InvokeRequired)
            {
                _started                    = false;
                UpdateButtons();
                // A finished action always closes the panel.
                Close();
            }
            else
            {
                BeginInvoke((Action)ActionFinished);
            }
        }

        /// <summary>
        /// Log, LogLine and Add discard action output; the panel shows none of it.
        /// </summary>
        public void Log(string str)
        {}

        public void LogLine(string line)
        {}

        public void Add(string[] values)
        {}

        public void ShowMessageBox(string message, MessageType type)
        {
            if (!InvokeRequired)
            {
                MessageBox.Show(this, message, Strings.StateBlockingAction, MessageBoxButtons.OK, type.GetIcon());
            }
            else
            {
                // Queues the call with its two arguments on the GUI thread.
                BeginInvoke((Action<string,MessageType>)ShowMessageBox, new object[] { message, type });
            }
        }

        private void cbStartArguments_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
    }
}
