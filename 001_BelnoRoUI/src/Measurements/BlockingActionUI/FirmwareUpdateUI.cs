/*
 * Hosts a blocking action on a battery slot with a single start button and an optional
 * start-argument choice. SetSlotAction binds the slot, titles the form and hands itself to the
 * action as its UI. It then loads the arguments, using index 0 as a prompt, and sets the button.
 * The action reports back through the IBlockingActionUI methods. ActionStarted, ActionFinished and
 * ShowMessageBox re-post themselves to the UI thread when needed. Text and row output is ignored,
 * and the form closes itself once the action finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    public class FirmwareUpdateUI : Form, IBlockingActionUI
    {
        /// <summary>
        /// Set by SetSlotAction and read by SetBlockingAction for the title, so the slot must be
        /// bound before the action.
        /// </summary>
        internal IBatterySlot BatterySlot { get; private set; }

        private bool _started;

        private IBlockingAction _blockingAction;
        private Button btOpenUpdateDialog;

        private ComboBox cbStartArguments;
        private IContainer components;
        private SaveFileDialog saveFileDialog;


        public FirmwareUpdateUI()
        {
            InitializeComponent();
        }

        internal void SetSlotAction(IBatterySlot batterySlot, IBlockingAction action)
        {
            BatterySlot = batterySlot;
            SetBlockingAction(action);
        }


        /// <summary>
        /// Wired to btOpenUpdateDialog's Click. It passes the selected argument, or null when the
        /// combo is disabled.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            object arg = null;
            if (cbStartArguments.Enabled)
            {
                arg = cbStartArguments.SelectedItem;
            }

            BatterySlot.StartBlockingAction(_blockingAction, arg);
            // Cleared again in ActionFinished.
            UseWaitCursor = true;
        }

        private void SetBlockingAction(IBlockingAction action)
        {
            Text = Core.Utils.Format("{0} - ({1})", action.Name, BatterySlot.Name);
            SetAction(action);
            DisplayStartArguments();
            UpdateButtons();
        }

        private void SetAction(IBlockingAction action)
        {
            _blockingAction = action;
            action.Initialize(BatterySlot, this);
        }


        private void DisplayStartArguments()
        {
            try
            {
                cbStartArguments.BeginUpdate();
                cbStartArguments.Items.Clear();
                var availableArguments = _blockingAction.GetAvailableStartArguments();
                var argumentsTypeName = _blockingAction.GetStartArgumentsTypeName();
                if (availableArguments != null)
                {
                    // The prompt at index 0 keeps the button disabled until a real argument is
                    // chosen.
                    cbStartArguments.Items.Add(Core.Utils.Format(Strings.BlockingActionSelectArgument, argumentsTypeName));
                    cbStartArguments.Items.AddRange(availableArguments);
                    cbStartArguments.SelectedIndex = 0;
                    cbStartArguments.Enabled = true;
                }
                else
                {
                    cbStartArguments.Enabled = false;
                }
            }
            finally
            {
                cbStartArguments.EndUpdate();
            }
        }


        public void ActionStarted()
        {
            if (!InvokeRequired)
            {
                _started = true;
                UpdateButtons();
            }
            else BeginInvoke(new Action(ActionStarted));
        }

        private void UpdateButtons()
        {
            btOpenUpdateDialog.Enabled = CanStart;
        }

        /// <summary>
        /// Example: items prompt, X, Y with X selected (index 1), not started → true. Prompt
        /// selected → false. No arguments → just !_started.
        /// </summary>
        private bool CanStart => !_started && !(cbStartArguments.Enabled && cbStartArguments.SelectedIndex == 0);

        public void ActionFinished()
        {
            if (!InvokeRequired)
            {
                _started = false;
                UseWaitCursor = false;
                UpdateButtons();
                // Closes the form as soon as the action ends, so the button re-enable above only
                // matters if closing is cancelled.
                Close();
            }
            else BeginInvoke(new Action(ActionFinished));
        }

        /// <summary>
        /// Text output has no control on this form and is dropped.
        /// </summary>
        public void Log(string str)
        {
        }


        public void LogLine(string line)
        {
        }

        public void Add(string[] values)
        {
        }


        /// <summary>
        /// Message boxes are the only output this form shows to the user.
        /// </summary>
        public void ShowMessageBox(string message, MessageType type)
        {
            if (!InvokeRequired)
                MessageBox.Show(this, message, Strings.StateBlockingAction, MessageBoxButtons.OK, type.GetIcon());
            else BeginInvoke(new Action<string, MessageType>(ShowMessageBox), message, type);
        }


        /// <summary>
        /// Updates the button directly; this is the same result UpdateButtons gives.
        /// </summary>
        private void cbStartArguments_SelectedIndexChanged(object sender, EventArgs e)
        {
            btOpenUpdateDialog.Enabled = CanStart;
        }

        #region Windows Designer Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpdateUI));
            this.cbStartArguments = new System.Windows.Forms.ComboBox();
            this.btOpenUpdateDialog = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // cbStartArguments
            // 
            this.cbStartArguments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartArguments.FormattingEnabled = true;
            resources.ApplyResources(this.cbStartArguments, "cbStartArguments");
            this.cbStartArguments.Name = "cbStartArguments";
            this.cbStartArguments.SelectedIndexChanged += new System.EventHandler(this.cbStartArguments_SelectedIndexChanged);
            // 
            // btOpenUpdateDialog
            // 
            resources.ApplyResources(this.btOpenUpdateDialog, "btOpenUpdateDialog");
            this.btOpenUpdateDialog.Name = "btOpenUpdateDialog";
            this.btOpenUpdateDialog.UseVisualStyleBackColor = true;
            this.btOpenUpdateDialog.Click += new System.EventHandler(this.btStart_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            this.saveFileDialog.FileName = "FENRETO Event Log.csv";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // BMSUpdateUI
            // 
            this.AcceptButton = this.btOpenUpdateDialog;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbStartArguments);
            this.Controls.Add(this.btOpenUpdateDialog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BMSUpdateUI";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
