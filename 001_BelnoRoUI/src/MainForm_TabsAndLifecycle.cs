/*
 * Part of the main window: it manages the analysis result tabs, saves and restores the window
 * layout and the recent-file menu, and handles menu, toolbar and list events, window messages, and
 * the startup and shutdown sequence. OnLoad restores the saved layout and registers the
 * UserInteractions handlers. OnShown starts a thread that keeps the form visible and shows the
 * about dialog modally; that dialog's Shown event starts the loader threads and its close event
 * starts release info and plugin loading. Tab pages are tracked in _tabPages by unique identifier,
 * and closing goes through OnFormClosing using the _forceCloseApplication and _forcingClose flags.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.CableUnlocker;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Windows;
using BelnoRo.Logic;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Services;
using BelnoRo.Logic.Services.CloudStorage;
using BelnoRo.Logic.Services.ProfileStorage;
using BelnoRo.Properties;
using BelnoRo.Text;
using BelnoRo.UI.Measurements;
using BelnoRo.UI.Preferences;
using BelnoRo.UI.Profiles;
using BelnoRo.Utils;

namespace BelnoRo.UI
{
    internal partial class MainForm : Form
    {
        #region tabPages

        private void InitializeTabPage(AnalysisResultTabPage tabPage)
        {
            // TryAdd keeps an existing entry, so a page with a duplicate identifier is not
            // registered; tabPage_Disposed checks for this before removing an entry.
            _tabPages.TryAdd(tabPage.UniqueIdentifier, tabPage);
            tabPage.ChargeBatteryClicked += btBatteryRecovery_Click;
            tabPage.QuickTestClicked += btQuickTest_Click;
            tabPage.StartClicked += btStartPause_Click;
            tabPage.StopClicked += btStop_Click;
            tabPage.Disposed += tabPage_Disposed;

            // Insert the tabPage alphabetically into the tabControl
            int index;
            // Only analysis result tabs are compared, and other tab kinds are skipped. The new
            // page goes before the first analysis tab whose slot name sorts after its own. With
            // tabs "A" and "C", a new "B" is inserted before "C"; with no later name it is
            // appended after every existing tab.
            for (index = 0; index < tabControl.TabPages.Count; index++)
            {
                if (!(tabControl.TabPages[index] is AnalysisResultTabPage tab))
                    continue;

                // Ordinal comparison sorts by character code, so upper-case names come before
                // lower-case ones ("Z" before "a").
                if (string.Compare(tab.BatterySlot.Name, tabPage.BatterySlot.Name, StringComparison.Ordinal) > 0)
                {
                    // The selected page stays selected, as on Windows; Mono keeps the selected index,
                    // which then names the new page without showing it.
                    var selected = tabControl.SelectedTab;
                    tabControl.TabPages.Insert(index, tabPage);
                    tabControl.SelectedTab = selected;
                    return;
                }
            }

            // Add the tab at the end
            if (index >= tabControl.TabPages.Count)
                tabControl.TabPages.Add(tabPage);
        }

        private void tabPage_Disposed(object sender, EventArgs args)
        {
            // An entry is removed only when it still refers to this same page, so disposing an
            // unregistered page with a duplicate identifier leaves the registered page in place.
            if (!(sender is AnalysisResultTabPage page)) return;
            if (_tabPages.TryGetValue(page.UniqueIdentifier, out var registered) && registered == page)
                _tabPages.TryRemove(page.UniqueIdentifier, out _);

            // A page opened from a file has its battery slot disposed along with it; pages for
            // live slots leave the slot alone.
            if (page.IsFileView)
                page.BatterySlot.Dispose();
        }

        private void SelectTabPage(AnalysisResultTabPage tabPage)
        {
            // lastTab is updated only after SelectedNewTabPage returns, so while that call runs
            // lastTab still holds the previous page.
            tabControl.SelectedTab = tabPage;
            SelectedNewTabPage();
            lastTab = tabPage;
        }

        private void CloseCurrentTabPage()
        {
            // lastTab takes precedence over the selected tab: when it is set, it is asked to close
            // even if a web or file list tab is currently selected.
            if (lastTab != null)
                lastTab.TryClose();

            else if (tabControl.SelectedTab is WebTabPage)
                tabControl.SelectedTab.Dispose();

            else if (tabControl.SelectedTab is MeasurementFileListTapPage)
                tabControl.SelectedTab.Dispose();
        }

        #endregion

        #region WindowSettings

        private void SaveWindowSettings()
        {
            try
            {
                // Location and size are stored only in the normal state, so a maximized or
                // minimized window keeps the last normal bounds for the next start.
                if (WindowState.Equals(FormWindowState.Normal))
                {
                    DotNetSettings.Default.WindowLocation = Location;
                    DotNetSettings.Default.WindowSize = Size;
                }
                DotNetSettings.Default.WindowState = WindowState;
                DotNetSettings.Default.WindowSplitterDistanceStatus = splitContainerDevices.SplitterDistance;

                DotNetSettings.Default.ListViewStatusWidth = columnHeaderStatus.Width;
                DotNetSettings.Default.ListViewNameWidth = columnHeaderName.Width;
                DotNetSettings.Default.ListViewBatteryWidth = columnHeaderBattery.Width;

                // An InvalidOperationException during the save is swallowed, so a failed write
                // does not stop the close sequence that calls this method.
                DotNetSettings.Default.Save();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void LoadWindowSettings()
        {
            // Reload drops in-memory changes first, so the values applied below come from the
            // stored settings.
            DotNetSettings.Default.Reload();

            Size = DotNetSettings.Default.WindowSize;
            Location = DotNetSettings.Default.WindowLocation;
            // Size and location are applied before the window state, so a window that opens
            // maximized restores to these bounds later.
            WindowState = DotNetSettings.Default.WindowState;
            splitContainerDevices.SplitterDistance = DotNetSettings.Default.WindowSplitterDistanceStatus;
            columnHeaderStatus.Width = DotNetSettings.Default.ListViewStatusWidth;
            columnHeaderName.Width = DotNetSettings.Default.ListViewNameWidth;
            columnHeaderBattery.Width = DotNetSettings.Default.ListViewBatteryWidth;

            InitializeRecentMeasurmentFileList();
        }

        #region recentMeasurmentFiles

        private void InitializeRecentMeasurmentFileList()
        {
            // The stored list is keyed by the assembly GUID; when no value is found, null is
            // passed to RecentFileList.
            if (!PersistentVariableHandler.TryGetValue(Core.Utils.GetAssemblyGuid(), RecentOpenedMeasurementFiles, out string recentFiles))
                recentFiles = null;

            _recentMeasurmentFiles = new RecentFileList(Settings.Current.MaximumRecentFiles, recentFiles);
            _recentMeasurmentFiles.Changed += _recentMeasurmentFiles_Changed;
            // The handler is called once by hand so the menu is filled and the value written back
            // before the first real change.
            _recentMeasurmentFiles_Changed(_recentMeasurmentFiles);
        }

        private void _recentMeasurmentFiles_Changed(RecentFileList sender)
        {
            // The drop-down is rebuilt from scratch on every change, and the serialized list is
            // persisted each time.
            recentFileToolStripMenuItem.DropDownItems.Clear();
            foreach (string file in _recentMeasurmentFiles.FileList)
                recentFileToolStripMenuItem.DropDownItems.Add(file);

            PersistentVariableHandler.TrySetValue(Core.Utils.GetAssemblyGuid(), RecentOpenedMeasurementFiles, _recentMeasurmentFiles.ToString());
        }

        #endregion

        #endregion

        #region toolbar events

        private void overviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            // The second argument is the inverse of the menu item's checked state.
            ShowDeviceList(true, !menu.Checked);
        }

        private void toolbarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            toolStrip.Visible = menu.Checked;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab == null) return;
            // Any tab that is not an analysis result becomes null through the as cast, and
            // SaveResult then returns without doing anything.
            SaveResult(tabControl.SelectedTab as AnalysisResultTabPage);
        }

        internal void SaveResult(AnalysisResultTabPage tabPage)
        {
            if (tabPage == null)
                return;

            if (saveResultFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // A save error does not propagate: its message is appended to the localized
                // failure text and shown in an error box.
                tabPage.InsideControl.Save(saveResultFileDialog.FileName);
            }
            catch (Exception ex)
            {
                ShowMessageWindow(Strings.MainFormDialogFailedSave + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error, null);
            }
        }

        private bool TryGetSelectedAnalysisTab(out AnalysisResultsInsideTab insideTab)
        {
            insideTab = null;
            // Returns false until OnShown has set _formShown. A NullReferenceException while
            // reading the tab control is swallowed, leaving insideTab null and the result false.
            if (!_formShown)
                return false;
            try
            {
                if (tabControl?.SelectedTab == null)
                    return false;

                if (tabControl.SelectedTab is AnalysisResultTabPage analysisResultsTab)
                    insideTab = analysisResultsTab.InsideControl;
            }
            catch (NullReferenceException)
            {
            }
            return insideTab != null;
        }

        #endregion

        #region listview events

        private void listView_ItemActivate(object sender, EventArgs e)
        {
            // Activating a device entry, for example by double-click or Enter, starts or pauses
            // the measurement with no extra start action.
            StartPauseMeasurement(StartAction.None);
        }

        #endregion

        #region file events

        private void OpenResultFileDialog(object sender, EventArgs e)
        {
            if (openResultDialog.ShowDialog() != DialogResult.OK)
                return;

            List<string> paths = new List<string>();
            foreach (string path in openResultDialog.FileNames)
            {
                string extension = System.IO.Path.GetExtension(path);
                // The extension check is case-insensitive, so ".PDF" also matches. PDF files are
                // passed to an external reader and failures are ignored. For example, "a.pdf" and
                // "b.res" launch the reader for a.pdf and call OpenFiles with only b.res.
                if (extension != null && extension.ToLower().Equals(".pdf"))
                {
                    try
                    {
                        Process.Start("AcroRd32.exe", Core.Utils.Format("\"{0}\"", path));
                    }
                    catch (Exception)
                    {
                    }
                    continue;
                }
                paths.Add(path);
            }
            if (paths.Count > 0)
                OpenFiles(paths.ToArray());
        }

        private void openExamplesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openExampleDialog.ShowDialog() == DialogResult.OK)
                TryLoadExistingReport(openExampleDialog.FileName);
        }

        #endregion

        #region Measurement Profile selection events

        private void MeasurementProfileDone()
        {
            // The analysis starts only when the edit form ended with StartAction.Start; _editForm
            // is cleared in every case.
            if (_editForm.StartAction == StartAction.Start)
                StartAnalysis(_editForm);
            _editForm = null;
        }

        #endregion

        #region MainFormHandle keys

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Every key first goes to CheckIfSecretWindow, and normal processing then always
            // follows, because its result is not used here.
            CheckIfSecretWindow(ref msg, keyData);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Form Events
        #region General

        protected override void OnVisibleChanged(EventArgs e)
        {
            try
            {
                // When NetworkDetector.RunningAtHome is true, each visibility change is logged
                // with the current stack trace. An error while logging is shown only in that mode,
                // and the base call always runs.
                if (NetworkDetector.RunningAtHome)
                {
                    StackTrace trace = new StackTrace();
                    Logger.Warning(Source.GUI, string.Format("Visibility of mainform changed from location:{0}{1}", Environment.NewLine, trace));
                }
            }
            catch (Exception ex)
            {
                if (NetworkDetector.RunningAtHome)
                {
                    MessageBox.Show(@"Exception: " + ex.GetType().Name + Environment.NewLine + @"Message:   " + ex.Message + Environment.NewLine + @"StackTrace:" + Environment.NewLine + ex.StackTrace, @"Exception while VisibilityChanged", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            base.OnVisibleChanged(e);
        }

        #endregion

        #region OnFormClosing

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            try
            {
                if (NetworkDetector.RunningAtHome)
                {
                    StackTrace trace = new StackTrace();
                    Logger.Warning(Source.GUI, string.Format("Closing main form from location:{0}{1}", Environment.NewLine, trace));
                }
            }
            catch (Exception ex)
            {
                if (NetworkDetector.RunningAtHome)
                {
                    MessageBox.Show(@"Exception: " + ex.GetType().Name + Environment.NewLine + @"Message:   " + ex.Message + Environment.NewLine + @"StackTrace:" + Environment.NewLine + ex.StackTrace, @"Exception while FormClosing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The base handler runs first, so FormClosing subscribers see the event before the
            // close logic below sets e.Cancel.
            base.OnFormClosing(e);

            if (_forceCloseApplication)
            {
                // A refused forced close cancels this close. The form closes here only
                // when the user confirms the forced close, and only once.
                if (_forcingClose)
                {
                    return;
                }
                // When a close is already pending, a further close attempt asks about forcing it.
                // "No" cancels this attempt; "Yes" sets _forcingClose and closes again, and that
                // nested call returns at once without setting e.Cancel.
                if (!AskUserToForceClose())
                {
                    e.Cancel = true;
                    return;
                }
                _forcingClose = true;
                Close();
            }
            else if (MayClose(out bool mustStopMeasurement))
            {
                // The flag is set before the measurements are saved, so another close attempt in
                // the meantime takes the forced-close path above.
                _forceCloseApplication = true;
                // When a busy slot had unsaved state, this close is cancelled; resumeClose, passed
                // to SaveAllMeasurements, clears the flag and calls Close again.
                if (mustStopMeasurement)
                    e.Cancel = true;

                MeasurementSlotManager.SaveAllMeasurements(resumeClose);
                SaveWindowSettings();
            }
            else
            {
                e.Cancel = true;
            }
            if (!e.Cancel)
            {
                // The flag is set only when the form really closes, and it ends the visibility
                // loop started in OnShown.
                _closingApplication.Set();
            }
        }

        private void resumeClose()
        {
            _forceCloseApplication = false;
            // BeginInvoke is used when called off the UI thread, so Close always runs on the
            // thread that owns the form.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Close));
            }
            else
            {
                Close();
            }
        }

        private bool MayClose(out bool mustStopMeasurement)
        {
            mustStopMeasurement = false;
            // Closing goes ahead without a prompt unless some active slot is busy and its latest
            // state is not saved.
            if (!MeasurementSlotManager.ActiveBatterySlots.Any(slot => slot.IsBusy && !slot.LastestStateSaved))
            {
                return true;
            }
            mustStopMeasurement = true;
            return AskUserToClose();
        }

        private bool AskUserToClose()
        {
            // The default button is the second one (No), so pressing Enter does not confirm
            // closing while a measurement is running.
            return MessageBox.Show(this, Strings.MainFormDialogClosing, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private bool AskUserToForceClose()
        {
            return MessageBox.Show(this, Strings.MainFormDialogForcedClose, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private void MainFormDialogResult(DialogResult result)
        {
            if (result == DialogResult.Yes)
            {
                SaveWindowSettings();
            }
        }
        #endregion

        #region OnLoad

        private bool DoAskQuestion(MessageType type, string title, string message)
        {
            // A disposed form answers every question with false. Calls from other threads go
            // through Invoke, which blocks the caller until the user answers on the UI thread.
            if (IsDisposed)
                return false;

            if (!InvokeRequired)
                return syncDoAskQuestion(type, title, message);

            return (bool)Invoke(new Func<MessageType, string, string, bool>(syncDoAskQuestion), type, title, message);
        }

        private bool syncDoAskQuestion(MessageType type, string title, string message)
        {
            // The box gets no owner when the form has been disposed in the meantime.
            return MessageBox.Show(IsDisposed ? null : this, message, title, MessageBoxButtons.YesNo, type.GetIcon()) == DialogResult.Yes;
        }

        private void DoRunOnUiThread(Action action)
        {
            try
            {
                // Exceptions from BeginInvoke, for example when the form has no handle, are
                // swallowed, and the action is then silently dropped.
                BeginInvoke(action);
            }
            catch (Exception)
            {

            }
        }


        #region OnShown
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The layout is restored before the UserInteractions handlers are registered, so
            // messages or questions raised from then on use the form as set up.
            LoadWindowSettings();

            UserInteractions.GlobalMessages += UserInteraction_GlobalMessages;
            UserInteractions.SetQuestionHandler(DoAskQuestion);
            UserInteractions.SetRunOnUiThreadHandler(DoRunOnUiThread);
        }

        protected override void OnShown(EventArgs args)
        {
            base.OnShown(args);
            // The null check starts the thread only once. Every 250 ms it queues a check on the UI
            // thread and makes the form visible again if it was hidden, until _closingApplication
            // is set.
            if (_mainFormProtector == null)
            {
                _mainFormProtector = Core.Utils.StartGlobalThread(() =>
                {
                    while (!_closingApplication)
                    {
                        this.RunOnGuiAsync(() =>
                        {
                            if (!Visible)
                            {
                                Visible = true;
                            }
                        });
                        System.Threading.Thread.Sleep(250);
                    }
                }, "MainForm visibility protoctor", true, ApartmentState.MTA);
            }

            bool onScreen = false;
            var screens = Screen.AllScreens;

            // The form counts as on screen when either of two 50×50 squares lies inside some
            // screen's working area: one at the top-left corner, and one ending at the right edge
            // just above the top. For Left=100, Top=100, Right=900 these are (100,100) and
            // (850,50). Windows no larger than 50 pixels fail the test.
            if (Height > 50 && Width > 50)
            {
                foreach (Screen screen in from screen in screens 
                                          let rectLeft = new Rectangle(Left, Top, 50, 50) 
                                          let rectRight = new Rectangle(Right - 50, Top - 50, 50, 50)
                                          where screen.WorkingArea.Contains(rectLeft) || screen.WorkingArea.Contains(rectRight)
                    select screen)
                {
                    onScreen = true;
                    break;
                }
            }

            if (!onScreen)
            {
                if (!WindowState.Equals(FormWindowState.Minimized))
                {
                    // An off-screen window that is not minimized is maximized, which puts it on a
                    // visible screen.
                    WindowState = FormWindowState.Maximized;
                }
            }

            try
            {
                AboutForm aboutForm = new AboutForm(true);
                aboutForm.Shown += aboutForm_Shown;
                aboutForm.FormClosed += aboutForm_Closed;
                // ShowDialog blocks until the about dialog closes, so the code below, including
                // setting _formShown, runs only after that.
                aboutForm.ShowDialog(this);
            }
            catch (TargetInvocationException)
            {

            }

            try
            {
                // An ObjectDisposedException while starting shutdown blocking with the form's
                // handle is ignored.
                ShutdownManager.StartShutdownBlocking(Handle);
            }
            catch (ObjectDisposedException)
            {

            }

            _formShown = true;

            SelectedNewTabPage();

            // Files given on the command line are opened only after _formShown is set and the tab
            // selection is initialized.
            if (Program.CommandLineArguments != null)
                OpenFiles(Program.CommandLineArguments);

            // When the company info is incomplete, the logo dialog is shown modally after startup.
            if (!new CompanyInfo(true).FullInfoProvided)
            {
                CompanyLogo logoForm = new CompanyLogo();
                logoForm.ShowDialog(this);
            }
        }

        private void aboutForm_Shown(object sender, EventArgs args)
        {
            var about = sender as AboutForm;

            // Runs when the about dialog appears. Each loader gets a progress monitor from that
            // dialog, or null if the sender is not an AboutForm.
            ApplicationUpdateChecker.Initialize(BetaTestingURL, Settings.Current.BetaTester);

            Thread updateLocalDatabase = Core.Utils.CreateGlobalThread(() =>
            {
                BatteryDB.Initialize(about?.ProfileProgressMonitor());
            }, "Loading battery parameters");

            Thread initDevices = Core.Utils.CreateGlobalThread(() =>
            {
                InitializeDevices(about?.DeviceProgressMonitor());
            }, "Loading devices");

            Thread initStorages = Core.Utils.CreateGlobalThread(() =>
            {
                StorageDB.Initialize(about?.StorageProgressMonitor());
            }, "Load cloud storage providers");

            Thread initProfiles = Core.Utils.CreateGlobalThread(() =>
            {
                ProfileDB.Initialize(about?.ProfileUpdateMonitor());
            }, "Load the new battery profiles");

            Thread updateResults = Core.Utils.CreateGlobalThread(() =>
            {
                MeasurementFileDB.Init(about?.ResultsProgressMonitor());
            }, "Update measurement database");

            // All five threads are created first and then started one after another, so the
            // loaders run in parallel and may finish in any order.
            updateLocalDatabase.Start();
            initDevices.Start();
            initStorages.Start();
            initProfiles.Start();
            updateResults.Start();
        }

        private void aboutForm_Closed(object sender, EventArgs args)
        {
            // Runs after the about dialog closes. It starts the release info, registers the
            // update-change callback and loads any plugins not yet loaded.
            ReleaseInfo.Initialize(ReceivedNewStabilitieInfo);
            GlobalEventManager.RegisterCallback(ActionEvents.UpdateChanged, _updateApplicationUpdateChecker);
            PluginManager.LoadUnloadedPlugins();
        }

        private void ReceivedNewStabilitieInfo(IReleaseInformation releaseInformation)
        {

        }

        #endregion

        #endregion

        #region GlobalMessages

        private void UserInteraction_GlobalMessages(MessageType type, string message, string title, bool addFooter)
        {
            // Messages are posted asynchronously to the UI thread and dropped once the form is
            // disposed.
            if (!IsDisposed)
                BeginInvoke(new Action<MessageType, string, string, bool>(syncUserInteraction_GlobalMessages), type, message, title, addFooter);
        }

        private void syncUserInteraction_GlobalMessages(MessageType type, string message, string title, bool addFooter)
        {
            string errorUrl = SystemSettings.QuestionsAndAnswersUrl.TranslatedOrDefault(Settings.Current.Language);

            // With a footer, the localized footer text containing the help URL is appended after a
            // blank line.
            if (addFooter)
                message += "\n\n" + Core.Utils.Format(Strings.ErrorDialogFooter, errorUrl);

            // The box is owned by the most recently opened form, falling back to this form, and
            // gets no owner when this form is disposed.
            IWin32Window parent = !IsDisposed ? Application.OpenForms.Cast<IWin32Window>().LastOrDefault() ?? this : null;

            if (addFooter)
                MessageBox.Show(parent, message, title, MessageBoxButtons.OK, type.GetIcon(), MessageBoxDefaultButton.Button1, 0, errorUrl);
            else MessageBox.Show(parent, message, title, MessageBoxButtons.OK, type.GetIcon(), MessageBoxDefaultButton.Button1);
        }

        #endregion

        #region Devices

        private void InitializeDevices(IProgressMonitor monitor)
        {
            // This runs on a loader thread. The events are attached before Initialize, so devices
            // connected during initialization are also reported.
            DeviceManager.OverrideMessageCatcher = StartMessageParsing;

            MeasurementSlotManager.DeviceConnected += DeviceConnected;
            MeasurementSlotManager.DeviceDisconnected += DeviceDisconnected;

            MeasurementSlotManager.Initialize(monitor, Program.IsDemoOnlyMode);

        }

        private void StartMessageParsing(IMessageParser parser)
        {
            // Accessing Handle has to happen on the UI thread, so calls from other threads are
            // passed there synchronously with Invoke. Once registered, the parser sees every
            // message in WndProc.
            if (!InvokeRequired)
            {
                _messageParser = parser;
                _messageParser.RegisterHandle(Handle);
            }
            else
            {
                Invoke(new Action<IMessageParser>(StartMessageParsing), parser);
            }
        }
        #endregion

        private static void _updateApplicationUpdateChecker(object sender, EventArgs args)
        {
            // Re-applies the beta-testing URL whenever an UpdateChanged event is raised, using the
            // current BetaTester setting.
            ApplicationUpdateChecker.SetOverwriteURL(BetaTestingURL, Settings.Current.BetaTester);
        }

        #endregion

        #region WndProc

        /// <summary>
        /// Override of the WndProc funtion for the form
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            // The parser sees every message first, including ones that the steps below consume.
            _messageParser?.ParseMessages(ref message);

            if (HandleSystemMenu(ref message))
                return;

            // A show-window broadcast from the single-instance check brings this window to the
            // front and is not passed on.
            if (SingleInstance.IsShowWindowBroadcast(ref message))
            {
                ShowWindow();
                return;
            }

            // Messages that the shutdown manager blocks never reach the base handler.
            if (!ShutdownManager.MustBlockMessage(ref message))
                base.WndProc(ref message);
        }

        private void ShowWindow()
        {
            NativeMethods.ShowToFront(Handle);
        }

        #endregion

        #region ListView Events

        private bool TryGetSelectedMeasurmentSlot(out MeasurementSlotListItem item)
        {
            item = null;

            try
            {
                if (listViewDevices.SelectedItems.Count <= 0)
                    return false;

                // item is null when the first selected entry is not a MeasurementSlotListItem.
                item = listViewDevices.SelectedItems[0] as MeasurementSlotListItem;
            }
            catch (InvalidOperationException)
            {

            }

            return true;
        }
        #endregion

        #region Menu Events

        private void deviceBindingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TryOpenGroupSetupForm();
        }

        private void printToolStripMenuEntry_Click(object sender, EventArgs e)
        {
            // The menu entry and the toolbar button both call BeginPrintReport with the sender and
            // no event arguments.
            BeginPrintReport(sender, null);
        }

        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            BeginPrintReport(sender, null);
        }

        private void manualToolStripButton_Click(object sender, EventArgs e)
        {
            documentationToolStripMenuItem_Click(sender, e);
        }

        private void faqToolStripButton_Click(object sender, EventArgs e)
        {
            faqToolStripMenuItem_Click(sender, e);
        }

        private void faqToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string url = SystemSettings.QuestionsAndAnswersUrl.TranslatedOrDefault(Settings.Current.Language);
            // The help target is opened only when the translated setting names an existing file.
            if (File.Exists(url))
                Process.Start(url);
        }

        private void aboutBatteryAnalyserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the parameterless AboutForm constructor, unlike the startup dialog in OnShown,
            // which passes true.
            new AboutForm().ShowDialog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close goes through OnFormClosing, so the usual checks for busy measurements apply.
            Close();
        }

        private void restoreApplicationDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        #endregion

        #region ListView Splitter Event
        private void splitContainerDevices_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // The splitter cannot move left of the action panel's width; the clamped distance is
            // stored in memory and written to disk by SaveWindowSettings.
            int minimum = actionPanel.Width;
            if (splitContainerDevices.SplitterDistance < minimum)
            {
                splitContainerDevices.SplitterDistance = minimum;
                DotNetSettings.Default.WindowSplitterDistanceStatus = splitContainerDevices.SplitterDistance;
            }
        }

        #endregion
        private void listViewDevices_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Each width goes into its own setting right away, and other columns are ignored.
            // Nothing is written to disk until SaveWindowSettings runs.
            if (e.ColumnIndex == columnHeaderStatus.Index)
            {
                DotNetSettings.Default.ListViewStatusWidth = columnHeaderStatus.Width;
            }
            else if (e.ColumnIndex == columnHeaderName.Index)
            {
                DotNetSettings.Default.ListViewNameWidth = columnHeaderName.Width;
            }
            else if (e.ColumnIndex == columnHeaderBattery.Index)
            {
                DotNetSettings.Default.ListViewBatteryWidth = columnHeaderBattery.Width;
            }
        }

        private void toolStripMenuItemPreferences_Click(object sender, EventArgs e)
        {
            // The language is captured before the dialog opens. On close, the rights mode is
            // reapplied and the program restarts if the language changed. Exceptions from the
            // dialog are logged, not shown.
            Languages oldLanguage = Settings.Current.Language;
            _preferencesForm = new ApplicationPreferences();

            try
            {
                _preferencesForm.FormClosed += (s, args) =>
                {
                    Program.ChangeUserRightsMode(Settings.Current.AdministratorMode);
                    if (oldLanguage != Settings.Current.Language)
                        Program.Restart();
                };
                _preferencesForm.ShowDialog();
            }
            catch (Exception exp)
            {
                Logger.Log(Source.Global, exp);
            }

        }

        private void profileLicenseManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProfileLicenseManager profileManager = new ProfileLicenseManager();
            // The license manager opens modally, owned by this form.
            profileManager.ShowDialog(this);
        }
    }
}
