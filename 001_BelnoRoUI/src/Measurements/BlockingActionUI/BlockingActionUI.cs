/*
 * Hosts a blocking action that runs on a battery slot, and also shows measurement data read-only.
 * SetSlotAction binds the slot and action: it titles the form, hands itself to the action as its
 * UI, loads the start-argument choices, picks the output view for the action's output type and
 * sets the buttons. The action then calls back through the IBlockingActionUI methods.
 * ActionStarted, Log, LogLine, Add, ShowMessageBox and ActionFinished re-post themselves with
 * BeginInvoke when called off the UI thread. The _started flag and the argument combo decide which
 * buttons are enabled. The static ShowDialog skips the action entirely and fills the register list
 * from a measurement's dictified values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.StateMachine.BlockingActions;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    /// <summary>
    /// List row holding a name and a value as its two sub-items.
    /// </summary>
    internal class ListViewBMSItem : ListViewItem
    {
        public ListViewBMSItem(string name, string value) : base(new[] { name, value })
        {
        }

        public string KeyName => SubItems[0].Text;
        public string Value => SubItems[1].Text;

        public override string ToString()
        {
            // Pads the key name to 30 characters, left-aligned, so the colons line up.
            return $"{KeyName,-30} : {Value}";
        }
    }

    internal class BlockingActionUI : Form, IBlockingActionUI
    {
        /// <summary>
        /// Set by SetSlotAction. SetBlockingAction reads its Name for the title, so the slot must
        /// be set first.
        /// </summary>
        internal IBatterySlot BatterySlot { get; private set; }

        private IBlockingAction _blockingAction;
        private Control _actionControl;
        /// <summary>
        /// True between ActionStarted and ActionFinished. It enables Stop and blocks Start.
        /// </summary>
        private bool _started;

        private IContainer components;
        private Button btClose;
        private Button btStart;
        private RichTextBox rtbLog;
        private Button btStop;

        private ComboBox cbStartArguments;
        private Panel panel1;
        private ListView lviewRegisters;
        private ColumnHeader chName;
        private ColumnHeader chValue;
        private Button btCopyAll;

        public BlockingActionUI()
        {
            InitializeComponent();
        }




        /// <summary>
        /// Must be called before the form is shown for a live action. Without it _blockingAction
        /// and BatterySlot stay null.
        /// </summary>
        internal void SetSlotAction(IBatterySlot batterySlot, IBlockingAction action)
        {
            BatterySlot = batterySlot;
            SetBlockingAction(action);
        }


        private void SetBlockingAction(IBlockingAction action)
        {
            Text = Core.Utils.Format("{0} - ({1})", action.Name, BatterySlot.Name);
            SetAction(action);
            DisplayStartArguments();
            ApplyActionOutputType(action.OutputType, false);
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
                    // Index 0 is a prompt, not an argument. For arguments A and B the items are
                    // prompt, A, B, and CanStart stays false until A or B is chosen.
                    cbStartArguments.Items.Add(Core.Utils.Format(Strings.BlockingActionSelectArgument, argumentsTypeName));
                    cbStartArguments.Items.AddRange(availableArguments);
                    cbStartArguments.SelectedIndex = 0;
                    cbStartArguments.Enabled = true;
                }
                else
                {
                    // A null argument list disables the combo, which tells btStart_Click to pass
                    // null and CanStart to ignore the selection.
                    cbStartArguments.Enabled = false;
                }
            }
            finally
            {
                cbStartArguments.EndUpdate();
            }
        }

        private void ApplyActionOutputType(BlockingActionOutputType? type, bool readOnly)
        {
            // The fallback to the action's own type is only read when type is null. ShowDialog
            // always passes a type, so it works with no action set.
            _actionControl = GetActionOutputTypeView(type ?? _blockingAction.OutputType);
            SelectView(_actionControl);
            if (readOnly)
            {
                // Read-only use has no action to run, so the start controls are hidden.
                btStart.Visible = btStop.Visible = cbStartArguments.Visible = false;
            }
        }

        private Control GetActionOutputTypeView(BlockingActionOutputType type)
        {
            switch (type)
            {
                case BlockingActionOutputType.Log:
                    return rtbLog;
                case BlockingActionOutputType.Registers:
                    return lviewRegisters;
                default:
                    // Any output type other than Log or Registers fails here, before the form is
                    // shown.
                    throw new NotSupportedException("This blocking output type can't be displayed by the BlockingActionUI");
            }
        }

        private void SelectView(Control control)
        {
            control.Dock = DockStyle.Fill;
            control.Visible = true;
            _actionControl = control;
        }

        private void DeSelectView()
        {
            _actionControl.Visible = false;
            _actionControl = null;
            ClearOutput();
        }

        public void ActionStarted()
        {
            if (!InvokeRequired)
            {
                _started = true;
                // Clears the previous run's log and registers before new output arrives.
                ClearOutput();
                UpdateButtons();
            }
            else BeginInvoke(new Action(ActionStarted));
        }


        private void UpdateButtons()
        {
            btStop.Enabled = _started;
            btStart.Enabled = CanStart;
        }

        /// <summary>
        /// With arguments: not running and a real argument (index above 0) selected. Without
        /// arguments: just not running.
        /// </summary>
        private bool CanStart => !_started && !(cbStartArguments.Enabled && cbStartArguments.SelectedIndex == 0);


        private bool ReadOnly
        {
            get
            {
                return cbStartArguments.Enabled;
            }
            set
            {
                cbStartArguments.Enabled = btStart.Enabled = value;
            }
        }

        public void SetResult(IDictionary<string, ValidatableValue> result)
        {
            // Appends without clearing. The list's ascending sort orders the rows by name.
            var items = result.Select(kvp => new ListViewItem(new string[] { kvp.Key, kvp.Value.Value })).ToArray();
            lviewRegisters.Items.AddRange(items);
        }

        private void ClearOutput()
        {
            rtbLog.Clear();
            lviewRegisters.Items.Clear();
        }

        public void ActionFinished()
        {
            if (!InvokeRequired)
            {
                _started = false;
                UseWaitCursor = false;
                UpdateButtons();
            }
            else BeginInvoke(new Action(ActionFinished));
        }

        public void Log(string str)
        {
            if (!InvokeRequired)
                rtbLog.AppendText(str);
            else BeginInvoke(new Action<string>(rtbLog.AppendText), str);
        }


        public void LogLine(string line)
        {
            if (!InvokeRequired)
                rtbLog.AppendText(Core.Utils.Format("{0}\r\n", line));
            else BeginInvoke(new Action<string>(LogLine), line);
        }

        /// <summary>
        /// The array is wrapped so BeginInvoke's params object[] receives it as one argument
        /// instead of spreading each string into its own argument.
        /// </summary>
        public void Add(string[] values)
        {
            if (!InvokeRequired)
                lviewRegisters.Items.Add(new ListViewItem(values));
            else BeginInvoke(new Action<string[]>(Add), new object[] { values });
        }


        public void ShowMessageBox(string message, MessageType type)
        {
            if (!InvokeRequired)
                MessageBox.Show(this, message, Strings.StateBlockingAction, MessageBoxButtons.OK, type.GetIcon());
            else BeginInvoke(new Action<string, MessageType>(ShowMessageBox), message, type);
        }


        private void btStart_Click(object sender, EventArgs e)
        {
            object arg = null;
            if (cbStartArguments.Enabled)
            {
                arg = cbStartArguments.SelectedItem;
            }

            // The selected item goes to the slot as the argument, or null when no arguments apply.
            // The wait cursor stays until ActionFinished clears it.
            BatterySlot.StartBlockingAction(_blockingAction, arg);
            UseWaitCursor = true;
        }


        private void btStop_Click(object sender, EventArgs e)
        {
            _blockingAction?.Stop();
        }

        /// <summary>
        /// Dialogs opened through the static ShowDialog have no action, so this step is skipped for
        /// them.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_blockingAction != null)
            {
                DeSelectView();
                _blockingAction.Close();
            }
            base.OnFormClosing(e);
        }

        private void cbStartArguments_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void cbStartArguments_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void btCopyAll_Click(object sender, EventArgs e)
        {
            // Each row becomes the name padded to 40 characters, a colon, then the value, with
            // rows joined by newlines.
            var text = string.Join("\n", lviewRegisters.Items.Cast<ListViewItem>().Select(s => string.Format("{0,-40} : {1}", s.SubItems[0].Text, s.SubItems[1].Text)));
            // Keeps the text after exit, retrying 10 times at 50 ms intervals if the clipboard is
            // busy.
            Clipboard.SetDataObject(text, true, 10, 50);
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BlockingActionUI));
            this.btClose = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.btStop = new System.Windows.Forms.Button();
            this.cbStartArguments = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lviewRegisters = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chValue = new System.Windows.Forms.ColumnHeader();
            this.btCopyAll = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btClose
            // 
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // rtbLog
            // 
            resources.ApplyResources(this.rtbLog, "rtbLog");
            this.rtbLog.Name = "rtbLog";
            // 
            // btStop
            // 
            resources.ApplyResources(this.btStop, "btStop");
            this.btStop.Name = "btStop";
            this.btStop.UseVisualStyleBackColor = true;
            this.btStop.Click += new System.EventHandler(this.btStop_Click);
            // 
            // cbStartArguments
            // 
            this.cbStartArguments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartArguments.FormattingEnabled = true;
            resources.ApplyResources(this.cbStartArguments, "cbStartArguments");
            this.cbStartArguments.Name = "cbStartArguments";
            this.cbStartArguments.SelectedIndexChanged += new System.EventHandler(this.cbStartArguments_SelectedIndexChanged);
            this.cbStartArguments.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbStartArguments_KeyPress);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.lviewRegisters);
            this.panel1.Controls.Add(this.rtbLog);
            this.panel1.Name = "panel1";
            // 
            // lviewRegisters
            // 
            this.lviewRegisters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chValue});
            this.lviewRegisters.FullRowSelect = true;
            this.lviewRegisters.GridLines = true;
            this.lviewRegisters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lviewRegisters.HideSelection = false;
            resources.ApplyResources(this.lviewRegisters, "lviewRegisters");
            this.lviewRegisters.Name = "lviewRegisters";
            this.lviewRegisters.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lviewRegisters.UseCompatibleStateImageBehavior = false;
            this.lviewRegisters.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(this.chValue, "chValue");
            // 
            // btCopyAll
            // 
            resources.ApplyResources(this.btCopyAll, "btCopyAll");
            this.btCopyAll.Name = "btCopyAll";
            this.btCopyAll.UseVisualStyleBackColor = true;
            this.btCopyAll.Click += new System.EventHandler(this.btCopyAll_Click);
            // 
            // BlockingActionUI
            // 
            this.AcceptButton = this.btStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.Controls.Add(this.btCopyAll);
            this.Controls.Add(this.cbStartArguments);
            this.Controls.Add(this.btStop);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Name = "BlockingActionUI";
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public static void ShowDialog(Form parent, IMeasurementData dataToDisplay, BlockingActionOutputType type)
        {
            var dialog = new BlockingActionUI();
            dialog.ApplyActionOutputType(type, true);
            try
            {
                // A failure reading the data is reported, and the dialog still opens, possibly
                // empty.
                dialog.SetResult(dataToDisplay.Dictify(null, null, ReadMode.All, new DictifyCache()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(dialog, ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            dialog.ShowDialog(parent);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            // The button is also the form's CancelButton, but a click reports OK before closing.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
