/*
 * Handles the main window's menu items and toolbar buttons, its tab switching, and its close and
 * dispose steps. Most handlers pass the work on to dialogs, settings, databases or shared
 * handlers, and several toolbar buttons reuse menu handlers so both controls behave the same.
 * Fields such as _manageProfilesForm and the forms checked in CloseAssociatedWindows hold
 * whichever secondary window is open. Tab switching runs under _selectedIndexChangedLock, keeping
 * lastTab and the device list selection in step. Dispose marshals itself onto the UI thread before
 * releasing components.
 */
namespace BelnoRo.UI
{
    using BelnoRo.Core;
    using BelnoRo.Core.Devices;
    using BelnoRo.Core.Logging;
    using BelnoRo.Core.Logic;
    using BelnoRo.Core.Windows;
    using BelnoRo.Logic;
    using BelnoRo.Logic.Data;
    using BelnoRo.Logic.Devices;
    using BelnoRo.Logic.Measurement;
    using BelnoRo.Logic.Measurement.Results;
    using BelnoRo.Logic.Preferences;
    using BelnoRo.Logic.Services;
    using BelnoRo.Logic.Services.ProfileStorage;
    using BelnoRo.Text;
    using BelnoRo.UI.Devices;
    using BelnoRo.UI.Helpers;
    using BelnoRo.UI.Logging;
    using BelnoRo.UI.Measurements;
    using BelnoRo.UI.Measurements.BlockingActionUI;
    using BelnoRo.UI.Plugins;
    using BelnoRo.UI.Preferences;
    using BelnoRo.UI.Profiles;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    internal partial class MainForm : Form
    {
        /// <summary>
        /// Throws unconditionally, and nothing in this handler catches it, so the exception leaves
        /// the menu click unhandled.
        /// </summary>
        private void crashAppToolStripMenuItem_Click(object sender, EventArgs e)
            => throw new Exception("crash by design");

        private void manageBatteryProfilesToolStripMenuItem_Click(object s, EventArgs e)
        {
            // Without a license the dialog below gets one chance to supply it, and the profile
            // manager does not open if the user does not confirm.
            if (!this.HasValidProfileLicense())
                return;

            // The field holds the modal form only while ShowDialog blocks, so other code can reach
            // the open manager, and is cleared once it closes.
            _manageProfilesForm = new ManageProfiles();
            _manageProfilesForm.ShowDialog(this);
            _manageProfilesForm = null;
        }

        private bool HasValidProfileLicense()
        {
            // An enabled license skips the dialog entirely. Otherwise only an OK result from the
            // license manager counts as valid, and cancelling or closing it returns false.
            if (BelnoRo.Logic.Measurement.ProfileLicense.HasEnabledLicense)
                return true;

            var dialog = new ProfileLicenseManager();
            return dialog.ShowDialog(this) == DialogResult.OK;
        }

        private void updateToolStripMenuItem_Click(object sender, EventArgs e) => ApplicationUpdateChecker.CheckNow();
        private void configureUpdateToolStripMenuItem_Click(object sender, EventArgs e) => ApplicationUpdateChecker.Configure();

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The lock keeps lastTab and the device selection from being changed by two tab
            // switches at once.
            lock( _selectedIndexChangedLock )
            {
                try
                {
                    // Stops the previous tab's listener before lastTab is replaced, so the tab
                    // being left stops receiving updates. Clearing the device selection here means
                    // that a tab with no matching slot leaves nothing selected.
                    lastTab?.InsideControl.DestroyListener();
                    lastTab = tabControl.SelectedTab as AnalysisResultTabPage;
                    listViewDevices.SelectedIndices.Clear();
                }
                catch (Exception) { }

                // Failures in either block are swallowed so the focus and action updates below
                // still run.
                try
                {
                    // Selects the first device row whose slot FullName equals the tab's slot; rows
                    // that are not measurement slot items are skipped.
                    if( lastTab?.ListViewItem != null )
                    {
                        for( int i = 0; i < listViewDevices.Items.Count; i++ )
                        {
                            var item = listViewDevices.Items[i] as MeasurementSlotListItem;
                            if( item == null )
                                continue;

                            if( item.BatterySlot.FullName.Equals(lastTab.ListViewItem.BatterySlot.FullName) )
                            {
                                listViewDevices.SelectedIndices.Add(i);
                                break;
                            }
                        }
                    }
                }
                catch (Exception) { }

                // Runs after the selection sync, so focus and the enabled actions reflect the new
                // tab.
                this.SelectedNewTabPage();
                this.UpdateInterfaceActions();
            }
        }

        private void SelectedNewTabPage()
        {
            if (this.TryGetSelectedAnalysisTab(out var tabPage))
            {
                tabPage.GainFocus();
            }
        }

        private void documentationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var documentation = SystemSettings.UserManual.TranslatedOrDefault(Settings.Current.Language);

            // A missing manual file makes the click do nothing, with no message.
            if (File.Exists(documentation))
            {
                Process.Start(documentation);
            }
        }

        private void resultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A missing or unopenable folder is reported to the user instead of propagating.
                Process.Start(Settings.Current.AnalysisResultsFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void profilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Settings.Current.BatteryParametersFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void toolStripBtnMngProfiles_Click(object sender, EventArgs e)
            => manageBatteryProfilesToolStripMenuItem_Click(sender, e);

        private void toolStripBtnPreferences_Click(object sender, EventArgs e)
            => toolStripMenuItemPreferences_Click(sender, e);

        private void administratorModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks for confirmation only when entering administrator mode; leaving it needs none.
            if (!Program.AdministratorMode)
            {
                if (MessageBox.Show(this, Strings.ChangeToProfessionalMode, Strings.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;
            }

            // Passes the opposite of the menu's current check state, so each click toggles the
            // mode.
            Program.ChangeUserRightsMode(!administratorModeToolStripMenuItem.Checked);
        }

        private void hideDisconnectedDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The property takes the check state from before the toggle: if the item was checked,
            // VisibleWhenDisconnected becomes true and the check is then cleared.
            _deviceListViewManager.VisibleWhenDisconnected = hideDisconnectedDevicesToolStripMenuItem.Checked;
            hideDisconnectedDevicesToolStripMenuItem.Checked = !hideDisconnectedDevicesToolStripMenuItem.Checked;
        }

        private void tsbShowCurrentProfile_Click(object sender, EventArgs e)
        {
            try
            {
                // Does nothing when no analysis tab is selected or the tab has no parameters yet.
                if (!this.TryGetSelectedAnalysisTab(out var tabPage))
                    return;

                if (tabPage.Parameters == null)
                    return;

                // The as cast hands EditProfile null when Parameters is some other type.
                var form = new EditProfile(tabPage.Parameters as AnalysisParameters, tabPage.BatterySlot);
                form.ShowDialog(this);
            }
            catch (Exception exc)
            {
                Logger.Log(Source.GUI, exc, @"Show Current profile failed");
                MessageBox.Show(this, exc.Message, exc.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Resets in this order: defaults are restored and saved, the device list is hidden,
            // then the application leaves administrator mode.
            ResetSettingsAndVariables();
            ResetDeviceList();
            ResetProfileSelection();
        }

        private void ResetSettingsAndVariables()
        {
            Settings.Current.ResetDefaults();
            Settings.Save();
        }

        private void ResetDeviceList()
        {
            this.ShowDeviceList(false, false);
        }

        private static void ResetProfileSelection()
            => Program.ChangeUserRightsMode(false);

        private void plugInsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var openDialog = new PluginOverview();
            openDialog.ShowDialog(this);
        }

        private void internalWebPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Marks the page as requested by the user before the web control is initialized.
            _userRequestedWebPage = true;
            this.InitializeWebControl();
        }

        private void btBatteryRecovery_Click(object sender, EventArgs e)
        {
            miRecoverBattery_Click(sender, e);
        }

        private void CloseAssociatedWindows(IMeasurementDevice device)
        {
            // Closes every open secondary form that is bound to one of the device's slots. Each
            // form is checked on its own, so several may close, and a null device is ignored.
            if (device == null)
                return;

            if (_editForm != null && device.BatterySlots.Contains(_editForm.BatterySlot))
                _editForm.Close();

            if (_startForm != null && device.BatterySlots.Contains(_startForm.BatterySlot))
                _startForm.Close();

            if (_blockingActionForm != null && device.BatterySlots.Contains(_blockingActionForm.BatterySlot))
                _blockingActionForm.Close();

            if (_eventLogReaderForm != null && device.BatterySlots.Contains(_eventLogReaderForm.BatterySlot))
                _eventLogReaderForm.Close();

            if (_bmsUpdateFirmware != null && device.BatterySlots.Contains(_bmsUpdateFirmware.BatterySlot))
                _bmsUpdateFirmware.Close();
        }

        private void configurateLoggerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!TryGetSelectedMeasurmentSlot(out var measurmentItem))
                return;

            // Shown without an owner or modality, so the configurator stays open beside the main
            // form.
            LogConfigurator logConfigurator = new LogConfigurator(measurmentItem.BatterySlot);
            logConfigurator.Show();
        }

        private void showDebugWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenDebugVariableDialog();
        }

        private void supportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SupportInformation.DisplayForm();
        }

        private void welcomsPageToolStripButton_Click(object sender, EventArgs e)
            => internalWebPageToolStripMenuItem_Click(sender, e);

        /// <summary>
        /// Both menu entries and the button share one quick test handler.
        /// </summary>
        private void quickTestToolStripMenuItem_Click(object sender, EventArgs e)
            => QuickTest_Click(sender, e);

        private void quickTestToolStripMenuItem1_Click(object sender, EventArgs e)
            => QuickTest_Click(sender, e);

        private void btQuickTest_Click(object sender, EventArgs e)
            => QuickTest_Click(sender, e);

        private void chargeDoneToolStripMenuItem_Click(object sender, EventArgs e)
            => ConfirmDoStateDone();

        private void companyLogoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new CompanyLogo();
                form.ShowDialog(this);
            }
            catch (Exception exc)
            {
                Logger.Log(Source.GUI, exc, @"Failed to open company logo");
                MessageBox.Show(this, exc.Message, exc.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void recentFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Rebuilds the results database with a wait indicator before the file list tab is
            // built from it.
            MeasurementFileDB.Init(new PleaseWait("Updating Results Database", false));
            this.InitializeFileListTabPage();
        }

        private void tsbAllMeasurements_Click(object sender, EventArgs e)
            => this.recentFileToolStripMenuItem_Click(sender, e);

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // The caller's stack trace is logged only when RunningAtHome is set, and any
                // failure there shows a message box only in that same case. Closing continues
                // either way.
                if (BelnoRo.Core.Windows.NetworkDetector.RunningAtHome)
                {
                    var stackTrace = new StackTrace();
                    Logger.Warning(Source.GUI, $"Closed main form from location:\r\n{stackTrace}");
                }
            }
            catch (Exception ex)
            {
                if (BelnoRo.Core.Windows.NetworkDetector.RunningAtHome)
                {
                    MessageBox.Show(
                        "Exception: " + ex.GetType().Name
                        + "\r\nMessage:   " + ex.Message
                        + "\r\nStackTrace:\r\n" + ex.StackTrace, "Exception while FormClosed", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }

            // The base close runs first; the single-instance registration and shutdown blocking
            // are released afterwards.
            base.OnClosed(e);
            SingleInstance.Stop();
            ShutdownManager.StopShutdownBlocking();
        }

        private void updateBatteryProfiles_Click(object sender, EventArgs e)
        {
            try
            {
                // Rebuild's boolean picks the message: true reports newly installed profiles,
                // false reports that none are available.
                var message = ProfileDB.Rebuild(null) ? Strings.NewProfilesInstalled : Strings.NoNewProfilesAvailable;
                MessageBox.Show(this, message, Strings.ProfileUpdate, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                // Errors are logged under the database source and also shown to the user.
                Logger.Log(Source.Database, exc, @"Profile Update");
                MessageBox.Show(this, exc.Message, Strings.ProfileUpdate, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Called off the UI thread, disposal is queued onto it with the same flag and this
            // call returns at once, so the form is not yet disposed when it returns.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(this.Dispose), disposing);
                return;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
