using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.UI.Measurements;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Windows;
using BelnoRo.Text;

namespace BelnoRo.UI
{
    internal partial class MainForm : Form
    {
        #region Settings

        /// <summary>
        /// Starts a firmware update on the selected slot, using the given boot device. Returns
        /// quietly when no slot is selected.
        /// </summary>
        private void updateFirmwareToolStrip_Click(Core.Plugins.BootloadDevice bootDevice)
        {
            if (TryGetSelectedMeasurmentSlot(out var ui) == false)
            {
                return;
            }

            try
            {
                // The action is created per click, so every update gets a fresh action bound to
                // this boot device.
                Logic.StateMachine.BlockingActions.FirmwareUpdateAction action = new Logic.StateMachine.BlockingActions.FirmwareUpdateAction(bootDevice);

                // Hook actions with user interface
                action.Initialize(ui.BatterySlot, null);

                // The boot device is also handed over as the argument array for the blocking
                // action.
                ui.BatterySlot.StartBlockingAction(action, new object[] { bootDevice });
            }
            catch (Exception exception)
            {
                // Logging goes to the slot's own log when a slot exists, and to the global logger
                // otherwise.
                if (ui.BatterySlot != null)
                {
                    ui.BatterySlot.Log(Source.GUI, exception);
                }
                else
                {
                    Logger.Log(Source.GUI, exception);
                }

                // ShowMessageWindow posts to the GUI thread, so the error box appears after this
                // handler returns.
                ShowMessageWindow(exception.Message, String.Format("Failed to start {0} update form", bootDevice), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
            }
        }
        #endregion
        
        #region Event Deserializer
        /// <summary>
        /// Opens the slot's cable unlock form without blocking, owned by this form so it stays on
        /// top of it.
        /// </summary>
        private void cableUnlockFormToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!TryGetSelectedMeasurmentSlot(out var ui))
            {
                return;
            }

            ui.BatterySlot.CableUnlocker.GetUnlockForm().Show(this);
        }

        private void cableUnlockFormToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            // A second menu entry shares the same behaviour.
            cableUnlockFormToolStripMenuItem_Click(sender, e);
        }


        private void readBMSEventLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (TryGetSelectedMeasurmentSlot(out var ui) == false)
            {
                return;
            }

            try
            {
                // A new reader form is created on every click, and the field keeps only the latest
                // one.
                _eventLogReaderForm = new Measurements.BlockingActionUI.EventLogReaderFormUI();
                _eventLogReaderForm.SetSlotAction(ui.BatterySlot, new Logic.StateMachine.BlockingActions.BMSEventLogReader());
                _eventLogReaderForm.StartPosition = FormStartPosition.CenterScreen;
                _eventLogReaderForm.Show(this);
            }
            catch (Exception exception)
            {
                if (ui.BatterySlot != null)
                {
                    ui.BatterySlot.Log(Source.GUI, exception);
                }
                else
                {
                    Logger.Log(Source.GUI, exception);
                }

                // The caption has no placeholders, so Format only passes the text through.
                ShowMessageWindow(exception.Message, Core.Utils.Format("Failed to start BMS event log reader"), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
            }

        }

        #endregion

        #region Blocking Action Dialog
        /// <summary>
        /// Does nothing when no slot is selected.
        /// </summary>
        private void StartBlockingAction(Logic.Measurement.IBlockingAction action)
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ShowBlockingActionDialog(ui.BatterySlot, action);
            }
        }

        private void ShowBlockingActionDialog(Logic.IBatterySlot slot, Logic.Measurement.IBlockingAction action)
        {
            try
            {
                // As with the event log reader, the field is replaced on every call.
                _blockingActionForm = new Measurements.BlockingActionUI.BlockingActionUI();
                _blockingActionForm.SetSlotAction(slot, action);
                _blockingActionForm.Show(this);
            }
            catch (Exception exception)
            {
                if (slot != null)
                {
                    slot.Log(Source.GUI, exception);
                }
                else
                {
                    Logger.Log(Source.GUI, exception);
                }

                // The action is dereferenced here, so a null action would throw inside this catch
                // block.
                ShowMessageWindow(exception.Message, Core.Utils.Format("Failed to start blocking action: {0}", action.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
            }
        }
        #endregion

        private void clearWarningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ui.ResetWarning();
            }
        }

        #region Debug Variable Dialog
        private void OpenDebugVariableDialog()
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ShowDebugVariableWindow(ui.BatterySlot);
            }
        }

        private void ShowDebugVariableWindow(Logic.IBatterySlot slot)
        {
            try
            {
                Helpers.DebugSupport form = new Helpers.DebugSupport(slot);
                form.Show(this);
            }
            catch (Exception exception)
            {
                if (slot != null)
                {
                    slot.Log(Source.GUI, exception);
                }
                else
                {
                    Logger.Log(Source.GUI, exception);
                }

                // The slot is dereferenced here, so a null slot would throw inside this catch
                // block even though the branch above allows for it.
                ShowMessageWindow(exception.Message, Core.Utils.Format("Failed to open the debug support window for the given batteryslot: {0}", slot.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
            }
        }

        private void resetSlotStateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!TryGetSelectedMeasurmentSlot(out var ui))
                {
                    return;
                }

                // Cancel is treated the same as No. Button2 is the default, so pressing Enter does
                // not reset the slot.
                if (MessageBox.Show(this, Strings.ResetSlotLogicMessage, Strings.ResetSlotLogicTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                // The full reset runs only after an explicit Yes.
                ui.FullReset();
            }
            catch (Exception ex)
            {
                Logger.Log(Source.MeasurementData, ex, "failed to full reset the measurement channel");
                // The box is owned by ParentForm, not by this form.
                MessageBox.Show(ParentForm, ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void resetSlotStateToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            resetSlotStateToolStripMenuItem_Click(sender, e);
        }
        #endregion

        #region Secet Functions

        /// <summary>
        /// Raised only when SecretsEnabled actually changes value.
        /// </summary>
        internal static event EventHandler SecretsChanged;

        /// <summary>
        /// prevents forms from spawning more than once.
        /// </summary>
        private volatile object _dialogMutex = new object();

        /// <summary>
        /// Handles hotkeys on key-down messages only. 0x0100 is WM_KEYDOWN and 0x0104 is
        /// WM_SYSKEYDOWN, which is how Alt combinations arrive. Each match runs one action and
        /// stops.
        /// </summary>
        private void CheckIfSecretWindow(ref Message msg, Keys keyData)
        {
            if ((msg.Msg != 0x0100) && (msg.Msg != 0x0104))
            {
                return;
            }

            if (keyData == (Keys.W | Keys.Control) || keyData == (Keys.F4 | Keys.Control))
            {
                CloseCurrentTabPage();
                return;
            }
            if (keyData == (Keys.S | Keys.Control))
            {
                // Ctrl+S and Ctrl+Shift+Alt+S are different key values, so the two checks do not
                // collide.
                makePDFToolStripMenuItem_Click(null, EventArgs.Empty);
                return;
            }
            if (keyData == (Keys.P | Keys.Control))
            {
                printToolStripButton_Click(null, EventArgs.Empty);
                return;
            }

            // The developer shortcuts below all need Ctrl+Shift+Alt together.
            if (keyData == (Keys.L | Keys.Shift | Keys.Control | Keys.Alt))
            {
                StartLogWindow();
                return;
            }

            if (keyData == (Keys.D | Keys.Shift | Keys.Control | Keys.Alt))
            {
                StartDeviceConfigWindow();
                return;
            }

            if (keyData == (Keys.T | Keys.Shift | Keys.Control | Keys.Alt))
            {
                // toggles the secret buttons
                ToggleSecretToolbarButtons(false);
                return;
            }

            if (keyData == (Keys.E | Keys.Shift | Keys.Control | Keys.Alt))
            {
                ConfirmDoSendError();
                return;
            }

            if (keyData == (Keys.Space | Keys.Shift | Keys.Control | Keys.Alt))
            {
                ConfirmDoStateDone();
                return;
            }

            if (keyData == (Keys.S | Keys.Shift | Keys.Control | Keys.Alt))
            {
                ConfirmDoStateTimeout();
                return;
            }

            if (keyData == (Keys.P | Keys.Shift | Keys.Control | Keys.Alt))
            {
                ConfirmGenerateTestException();
                return;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // The window handle exists only from this point on, which is why the system menu is
            // extended here and not in the constructor.
            base.OnHandleCreated(e);
            IntPtr systemMenuHandle = SafeNativeMethods.GetSystemMenu(
                this.Handle,
                false);

            SafeNativeMethods.AppendMenu(systemMenuHandle, MF_SEPERATOR, IntPtr.Zero, String.Empty);
            // The command id 3 must match the WParam check in HandleSystemMenu.
            SafeNativeMethods.AppendMenu(systemMenuHandle, MF_STRING, new IntPtr(_EnableDebugMenu), "&Enable Debug Support");
        }

        /// <summary>
        /// Returns true only for the debug-support system-menu command, so callers can tell that
        /// the message was handled.
        /// </summary>
        private bool HandleSystemMenu(ref Message m)
        {
            // The check ignores other WM_SYSCOMMAND ids, such as move or close, so they pass
            // through.
            if (m.Msg != WM_SYSCOMMAND ||
                (int)m.WParam != _EnableDebugMenu)
            {
                return false;
            }

            // Hiding the debug menu needs no password, but showing it does.
            if (debugToolStripMenuItem.Visible)
            {
                DisableDebugMenu();
            }
            else
            {
                EnableDebugMenu();
            }

            return true;
        }

        private void DisableDebugMenu()
        {
            ToggleDebugMenu();
        }

        private void EnableDebugMenu()
        {
            PasswordPrompt pwdPrompt = new PasswordPrompt();
            // Cancelling the prompt or entering the wrong password leaves the menu unchanged, with
            // no feedback.
            if (pwdPrompt.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            if (pwdPrompt.Password != DebugMenuPassword)
            {
                return;
            }

            ToggleDebugMenu();
        }

        private void ShowDebugMenu()
        {
            // Only reads the property for its side effects and discards the value.
            _ = NetworkDetector.RunningAtHome;
        }

        private void ToggleDebugMenu()
        {
            // Does nothing if the debug item is not in the main menu strip.
            var idx = menuStrip.Items.IndexOf(debugToolStripMenuItem);
            if (idx >= 0)
            {
                menuStrip.Items[idx].Visible = !menuStrip.Items[idx].Visible;
            }
        }

        /// <summary>
        /// Opens at most one log window. Calls from other threads are posted to the GUI thread.
        /// </summary>
        private void StartLogWindow()
        {
            if (InvokeRequired == false)
            {
                lock (_dialogMutex)
                {
                    if (Core.GUI.LogWindow.Displayed)
                    {
                        return;
                    }

                    // The check mark is set before the window exists and is cleared again when the
                    // window closes.
                    logWindowToolStripMenuItem.Checked = true;

                    _logWindow = Core.GUI.LogWindow.CreateLogWindow();
                    _logWindow.FormClosed += (o, a) =>
                    {
                        logWindowToolStripMenuItem.Checked = false;
                    };
                }
            }
            else
            {
                BeginInvoke(new Action(StartLogWindow));
            }
        }

        private void StopLogWindow()
        {
            if (InvokeRequired == false)
            {
                lock (_dialogMutex)
                {
                    // Closes only if a log window is displayed, so a second stop is harmless.
                    if (Core.GUI.LogWindow.Displayed)
                    {
                        _logWindow.Close();
                    }
                }
            }
            else
            {
                BeginInvoke(new Action(StopLogWindow));
            }
        }

        /// <summary>
        /// Opens the device config window only if it is not already shown, marshalled to the GUI
        /// thread.
        /// </summary>
        private void StartDeviceConfigWindow()
        {
            if (InvokeRequired == false)
            {
                lock (_dialogMutex)
                {
                    if (Devices.OveralDeviceConfig.Displayed == false)
                    {
                        Devices.OveralDeviceConfig.CreateConfigWindow();
                    }
                }
            }
            else
            {
                BeginInvoke(new Action(StartDeviceConfigWindow));
            }
        }

        /// <summary>
        /// Outside the home network, No is the default button, so Enter does not trigger the forced
        /// debug actions.
        /// </summary>
        private MessageBoxDefaultButton DefaultButton
        {
            get
            {
                if (NetworkDetector.RunningAtHome == false)
                {
                    return MessageBoxDefaultButton.Button2;
                }

                return MessageBoxDefaultButton.Button1;
            }
        }

        private void ConfirmDoSendError()
        {
            if (MessageBox.Show(Strings.ForceErrorQuestion, Strings.ForceErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, DefaultButton) != DialogResult.Yes)
            {
                return;
            }

            DoSendError();
        }

        /// <summary>
        /// With no slot selected this throws on purpose, which crashes the application.
        /// </summary>
        private void DoSendError()
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ui.BatterySlot.ForceUserError();
            }
            else
            {
                throw new Core.DebugException("Crash the application on purpose");
            }
        }

        private void ConfirmDoStateDone()
        {
            if (MessageBox.Show(Strings.ForceStateDone, Strings.ForceStateDoneTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, DefaultButton) != DialogResult.Yes)
            {
                return;
            }

            DoStateDone();
        }

        private void DoStateDone()
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ui.BatterySlot.ForceUserStateDone();
            }
        }

        private void ConfirmDoStateTimeout()
        {
            if (MessageBox.Show(Strings.ForceStateTimeout, Strings.ForceStateTimeoutTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, DefaultButton) != DialogResult.Yes)
            {
                return;
            }

            DoStateTimeout();
        }

        private void DoStateTimeout()
        {
            if (TryGetSelectedMeasurmentSlot(out var ui))
            {
                ui.BatterySlot.ForceStateTimeout();
            }
        }

        private void ConfirmGenerateTestException()
        {
            if (MessageBox.Show(Strings.ForceDebugError, Strings.GenerateDebugException, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, DefaultButton) != DialogResult.Yes)
            {
                return;
            }

            GenerateTestException();
        }

        /// <summary>
        /// Always throws. It is used to test exception handling.
        /// </summary>
        private void GenerateTestException()
        {
            throw new Core.DebugException("This an exception for testing purpose");
        }

        private void logWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (logWindowToolStripMenuItem.Checked)
            {
                StopLogWindow();
            }
            else
            {
                StartLogWindow();
            }
        }

        private void debugAllDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartDeviceConfigWindow();
        }

        private void toggleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleSecretToolbarButtons(false);
        }

        private void sendErrorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu entries call the actions directly, without the confirmation used by the
            // hotkeys.
            DoSendError();
        }

        private void sendStateDoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoStateDone();
        }

        private void forceStateTimeoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoStateTimeout();
        }

        private void generateTestExceptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GenerateTestException();
        }

        #endregion
    }
}
