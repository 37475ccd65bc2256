/*
 * Runs a panel that reads and manages a battery's BMS event log through a blocking action on a
 * battery slot. After SetSlotAction, the operator picks a battery parameter set from the combo
 * box. A real selection starts a 250 ms timer that resolves the event-log plugin, takes its
 * supported commands and polls for battery identification. The identification callback decides
 * whether a day password is shown and which command buttons are enabled. Every button goes through
 * StartAction, which may ask for that password before handing the command, plugin and CSV path to
 * the slot; ActionStarted and ActionFinished then lock and unlock the panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Text;

namespace BelnoRo.UI.Measurements.BlockingActionUI
{
    public partial class EventLogReaderPanelUI : UserControl, IBlockingActionUI
    {
        /// <summary>
        /// Passed to the plugin's HasMasterPassword check together with the battery's vendor and
        /// product IDs.
        /// </summary>
        private const string ApplicationPassword = "<APPLICATION_PASSWORD>";
        
        internal IBatterySlot BatterySlot { get; private set; }

        /// <summary>
        /// True from ActionStarted until ActionFinished; while true, CanStart is false and every
        /// command button stays disabled.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Password the operator has already entered and had accepted, so later protected commands
        /// in the same session skip the prompt while it still equals _dayPassword.
        /// </summary>
        private string _password;

        /// <summary>
        /// Polls on the GUI thread for the plugin and battery identification; it is stopped once
        /// identification is requested, and restarted on a new selection or a Retry.
        /// </summary>
        private readonly Timer _updateTimer = new Timer();
        /// <summary>
        /// Commands the resolved plugin supports; UpdateButtons enables only buttons whose command
        /// is in this list.
        /// </summary>
        private BmsCommand[] _bmsCommands;
        private IBMSEventLogPlugin _plugin;
        private IBlockingAction _blockingAction;
        /// <summary>
        /// Password derived from the plugin's master password for the current UTC day; cleared on
        /// every selection change.
        /// </summary>
        private string _dayPassword;
        private BMSIdentificationData _bmsIdentification;
        /// <summary>
        /// Set on selection change so the next timer tick resolves the plugin again; cleared right
        /// away so later ticks only poll.
        /// </summary>
        private bool _updatePlugin;

        public EventLogReaderPanelUI()
        {
            InitializeComponent();
			UpdateFileLocation();

			// Ticks every 250 ms.
			_updateTimer.Interval = 250;
            _updateTimer.Tick += _updateTimer_Ticked;

            // When NetworkDetector.RunningAtHome is false, the transport-mode and charge-control
            // buttons are hidden.
            if (!NetworkDetector.RunningAtHome)
            {
                btGotoTransportMode.Visible = false;
                btTestChargeControl.Visible = false;
                btTestChargeControl.Visible = false;
            }
        }

	    private void UpdateFileLocation()
	    {
		    // Timestamped name, so for example a run at 14:05:09 on day 3 of month 7 of a year
		    // ending in 24 gives bms_event_log_240703140509.csv, and each finished run that keeps
		    // the panel open gets a new file.
		    string file = string.Format("bms_event_log_{0:yyMMddHHmmss}.csv", DateTime.Now);

		    // Sets the dialog and the read-only path box together, so Browse opens on the same
		    // file that StartAction will pass on.
		    saveFileDialog.FileName = txtSavePath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), file);
	    }

	    /// <summary>
	    /// Must be called before the panel is used: it stores the slot that the timer, the
	    /// callbacks and StartAction all read.
	    /// </summary>
	    internal void SetSlotAction(IBatterySlot batterySlot, IBlockingAction action)
        {
            BatterySlot = batterySlot;
            SetBlockingAction(action);
        }

        private void btStart_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.ReadBmsEventLog);
        }

        private void btBrowse_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                txtSavePath.Text = saveFileDialog.FileName;
        }

        private void SetBlockingAction(IBlockingAction action)
        {
            SetAction(action);

            DisplayStartArguments();
            // Forced off: no command button is enabled until a parameter set is chosen and the
            // battery has been identified.
            UpdateButtons(_bmsCommands, true);
        }

        private void SetAction(IBlockingAction action)
        {
            _blockingAction = action;
            action.Initialize(BatterySlot, this);
        }

        /// <summary>
        /// Fills the combo box with a prompt entry followed by the action's possible start
        /// arguments, or disables it when the action offers none.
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
                    // Index 0 is this prompt text, not a BatteryParameters, which is why CanStart
                    // requires an index above 0.
                    cbStartArguments.Items.Add(Core.Utils.Format(Strings.BlockingActionSelectArgument, argumentsTypeName));
                    cbStartArguments.Items.AddRange(availableArguments);

                    // Selecting the prompt fires SelectedIndexChanged, which disables all buttons
                    // and leaves the timer stopped.
                    cbStartArguments.SelectedIndex  = 0;
                    cbStartArguments.Enabled        = true;

                    UpdateButtons(_bmsCommands, true);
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
            this.RunOnGuiAsync(() => {
                _started = true;
                cbStartArguments.Enabled = false;

                UpdateButtons(_bmsCommands, true);
            });
        }

        /// <summary>
        /// A button is enabled only when CanStart holds, forceOff is false and its command is in
        /// the list; a null list enables none, for example UpdateButtons(null, true) disables them
        /// all.
        /// </summary>
        private void UpdateButtons(BmsCommand[] commands=null, bool forceOff=false)
        {
            if (commands == null)
                commands = new BmsCommand[0];

            var enabled                         = CanStart && !forceOff;

            // Forcing off also hides and clears the day password, so it is not left on screen
            // after a selection change or a failure.
            if (forceOff) 
            {
                gbDayPassword.Visible               = false;
                txtDayPassword.Text                 = "";
            }

            btGotoTransportMode.Enabled         = enabled && commands.Contains(BmsCommand.GotoTransportMode);
            btSetTime.Enabled                   = enabled && commands.Contains(BmsCommand.UpdateRtcTime);
            btEraseLog.Enabled                  = enabled && commands.Contains(BmsCommand.EraseEventLog);
            btTestChargeControl.Enabled         = enabled && commands.Contains(BmsCommand.DisableChargeControl);
            btHardwareReset.Enabled             = enabled && commands.Contains(BmsCommand.RestartFirmware);
            btStart.Enabled                     = enabled && commands.Contains(BmsCommand.ReadBmsEventLog);
        }

        private bool CanStart
        {
            // Needs no running action and a real parameter set chosen, not the prompt at index 0.
            get { return !_started && cbStartArguments.SelectedIndex > 0; }
        }

        /// <summary>
        /// Unlocks the panel, opens the saved CSV file if it exists, then closes or picks a new
        /// file name for the next run.
        /// </summary>
        public void ActionFinished()
        {
            this.RunOnGuiAsync(() => {
                _started = false;
                UseWaitCursor = false;
                cbStartArguments.Enabled = true;

                UpdateButtons(_bmsCommands, false);
	            // Process.Start on a file path opens it with the program the shell associates with
	            // .csv files.
	            if (File.Exists(txtSavePath.Text))
		            System.Diagnostics.Process.Start(txtSavePath.Text);

				if (_blockingAction.CloseGuiWhenFinished)
					Close();
				else
					UpdateFileLocation();
			});
        }

        /// <summary>
        /// Any change resets the identification state; the timer is restarted only for a real
        /// selection while no action is running.
        /// </summary>
        private void cbStartArguments_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons(null, true);

            _dayPassword = null;
            _updatePlugin = true;
            _updateTimer.Stop();

            if (CanStart)
                _updateTimer.Start();
        }

        private void _updateTimer_Ticked(object sender, EventArgs e)
        {
            try 
            {
                // Runs once per selection: turns the chosen BatteryParameters into a plugin and
                // rejects any plugin that is not an IBMSEventLogPlugin.
                if (_updatePlugin) 
                {
                    _updatePlugin           = false;

                    var bmsChannel          = BatterySlot.BMSChannel;
                    IBMSPlugin plugin;
                    // This cast is safe here only because the timer starts when CanStart holds,
                    // that is, the selected index is above 0 and so a BatteryParameters is
                    // selected.
                    var arguments           = (BatteryParameters)cbStartArguments.SelectedItem;

                    if (arguments.TryGetBMSInterface(out plugin, bmsChannel, BatterySlot)) 
                    {
                        _plugin = plugin as IBMSEventLogPlugin;

                        if (_plugin == null)
                            throw new ArgumentException("Invalid BMS plugin name", "cbStartArguments");
                    }
                    else 
                    {
                        throw new ArgumentException("Invalid BMS plugin name", "cbStartArguments");
                    }

                    _bmsCommands = _plugin.SupportedCommands;
                }

                // A true result stops polling, with the answer delivered to
                // BatteryIdentificationReceived; a false result keeps trying on the next tick.
                if (_plugin.ReadBMS_BatIdRegs(BatteryIdentificationReceived))
                    _updateTimer.Stop();
            }
            catch (Exception ex) 
            {
                // Any failure in resolving or polling disables every button and reports the
                // exception type and message.
                UpdateButtons(null, true);
                MessageBox.Show(this, Core.Utils.Format(Strings.BmsEventLogSelectionError, ex.GetType().Name, ex.Message), Strings.BmsEventLogErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the plugin's identification answer on the GUI thread and decides what the operator
        /// may do next.
        /// </summary>
        private void BatteryIdentificationReceived(string pluginGuid, IBMSResponse response, BMSIdentificationData pluginData)
        {
            this.RunOnGuiAsync(() => {
                if (!response.Success) 
                {
                    var dialogResult = MessageBox.Show(this, Core.Utils.Format(Strings.FailedToReadBmsIdentification, response.FailureCode), Strings.FailedToReadBmsIdentificationTitle, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);

                    // Abort returns with the buttons still disabled; Retry restarts the timer,
                    // which polls again with the same plugin because _updatePlugin is already
                    // false.
                    if (dialogResult == DialogResult.Abort)
                        return;
                    else if (dialogResult == DialogResult.Retry)
                    {
                        _updateTimer.Start();
                        return;
                    }
                    else if (dialogResult == DialogResult.Ignore)
                    {
                        // Ignore enables only the log-read button, and only while CanStart holds.
                        UpdateButtons(new[] { BmsCommand.ReadBmsEventLog }); //	Only enable read log
                        return;
                    }
                }

                _bmsIdentification  = pluginData;
                string password;
	            // When the plugin gives a master password for this vendor and product, the derived
	            // day password is shown and, in StartAction, satisfies protected commands without
	            // a prompt.
	            if (_plugin.HasMasterPassword(pluginData.VendorID, pluginData.ProductID, ApplicationPassword, out password))
	            {
	                gbDayPassword.Visible = true;
					txtDayPassword.Text = _dayPassword = CalculateDayPassword(password);
	            }
	            else
	            {
					gbDayPassword.Visible = false;
	            }

	            UpdateButtons(_bmsCommands, false);
            });
        }

        private void btEraseLog_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.EraseEventLog);
        }

        private void btSetTime_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.UpdateRtcTime);
        }

        private void btTestChargeControl_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.DisableChargeControl);
        }

        private void btGotoTransportMode_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.GotoTransportMode);
        }

        private void btHardwareReset_Click(object sender, EventArgs e)
        {
            StartAction(BmsCommand.RestartFirmware);
        }

        /// <summary>
        /// Starts the chosen command on the slot after checking the day password for commands the
        /// plugin marks as protected for this battery.
        /// </summary>
        private void StartAction(BmsCommand action)
        {
            object arguments = null;

            // The plugin itself goes to the slot as the action's argument when the combo box is
            // enabled.
            if (cbStartArguments.Enabled)
                arguments = _plugin;

            // The check is skipped while there is no identification, for example after Ignore on a
            // failed read.
            if (_bmsIdentification != null && _plugin.IsPasswordProtectedCommand(action, _bmsIdentification.VendorID, _bmsIdentification.ProductID))
            {
                if (_password == null || _password != _dayPassword)
                {
                    // If the day password is not on screen, the operator must type it; input is
                    // lower-cased because the computed password is lower case.
                    if (!gbDayPassword.Visible)
                    {
                        var prompt = new PasswordPrompt();
                        if (prompt.ShowDialog(ParentForm) != DialogResult.OK)
                            return;

                        var password = prompt.Password.ToLowerInvariant();
                        if (password != _dayPassword)
                        {
                            MessageBox.Show(this, Strings.InvalidPasswordMessage, Strings.InvalidPasswordTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        _password = password;
                    }
                    else
                    {
                        // A shown day password counts as entered.
                        _password = _dayPassword;
                    }

                }
            }

            // The wait cursor stays until ActionFinished clears it.
            BatterySlot.StartBlockingAction(_blockingAction, arguments, txtSavePath.Text, action);
            UseWaitCursor = true;
        }

        /// <summary>
        /// Hashes the UTC date and the seed with SHA-256 and keeps the first six lower-case hex
        /// characters.
        /// </summary>
        private string CalculateDayPassword(string seed)
        {
            // Gives text of the form yyyy-MM-dd-seed; the password therefore changes at UTC
            // midnight.
            var dayString = $"{DateTime.UtcNow:yyyy-MM-dd}-{seed}";
            var sha = SHA256.Create();

            sha.Initialize();
            // Each character is cast to a byte, keeping only its low 8 bits; the 32-byte hash
            // becomes hex text, of which six characters, three bytes when each byte takes two
            // digits, are kept.
            return Core.Utils.ToAsciiArray(sha.ComputeHash(dayString.ToCharArray().Select(c => (byte)c).ToArray()), "", "x2")
                                       .Substring(0, 6)
                                       .ToLowerInvariant();
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            DialogResult    = DialogResult.Cancel;
            Close();
        }

        public event EventHandler Closed;
        /// <summary>
        /// Closing only raises Closed; the hosting code decides what to do with the panel.
        /// </summary>
        public void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Log, LogLine and Add take action output and discard it; this panel shows none of it.
        /// </summary>
        public void Log(string str)
        {}

        public void LogLine(string line)
        {}

        public void Add(string[] values)
        {}

        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Queued through RunOnGuiAsync, so it can be called from the action's thread.
        /// </summary>
        public void ShowMessageBox(string message, MessageType type)
        {
            this.RunOnGuiAsync(() => {
                MessageBox.Show(this, message, Strings.StateBlockingAction, MessageBoxButtons.OK, type.GetIcon());
            });
        }
    }
}
