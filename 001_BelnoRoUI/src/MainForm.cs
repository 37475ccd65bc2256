using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using BelnoRo.Logic.StateMachine;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Measurements;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.UI.Preferences;
using BelnoRo.Logic.StateMachine.BlockingActions;
using BelnoRo.UI.Profiles;
using BelnoRo.UI.Devices;
using BelnoRo.Logic.Data;
using BelnoRo.Utils;
using BelnoRo.Core.Devices;
using BelnoRo.UI.Measurements.BlockingActionUI;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic;
using BelnoRo.Core.Windows;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Logging;
using BelnoRo.Text;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic.Helpers;

namespace BelnoRo.UI
{
    /// <inheritdoc />
    internal partial class MainForm : Form
    {
        /// <summary>
        /// The measurement slot that will be started
        /// </summary>
        private MeasurementSlotListItem _slotTryingToStart;

        /// <summary>
        /// Password to hidden display debug menu. Type this password while focus is on main form to show debug menu.
        /// </summary>
        private const string DebugMenuPassword = "bctdebugqwerty";

        /// <summary>
        /// Helpers to listen for password to enable debug menu
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112, MF_STRING = 0x0, MF_SEPERATOR = 0x800, _EnableDebugMenu = 0x3;

        /// <summary>
        /// Window that shows all debug info in real-time
        /// </summary>
        private LogWindow _logWindow;
        
        /// <summary>
        /// Listview key for displaying disconnected devices. The setting is stored per user.
        /// </summary>
        private const string PV_DISPLAY_DEVICES = "UI_DisplayDevices";

        /// <summary>
        /// Key used to store/read the recent measurment files opened
        /// </summary>
        private const string RecentOpenedMeasurementFiles = "RecentOpenedMeasurementFiles";

        /// <summary>
        /// The JALMETEC beta testing download site url
        /// </summary>
        private const string BetaTestingURL = "http://beta.analyser-vendor.example/beta_application.aiu";

        /// <summary>
        /// The JALMETEC faq German
        /// </summary>
        private const string FaqUrlDe = "https://www.analyser-vendor.example/de/questions-and-answers/";

        /// <summary>
        /// The JALMETEC faq Dutch
        /// </summary>
        private const string FaqUrlNl = "https://www.analyser-vendor.example/nl/questions-and-answers/";
        
        /// <summary>
        /// The amount of days before showing the user a message that a update is available. The user can 'temp' ignore this update.
        /// </summary>
        private const int OptionalUpdateAfterDays = 15;

        /// <summary>
        /// The amount of months before forcing a user to check for a new update
        /// </summary>
        private const int ForceUpdateAfterMonths = 1;

        /// <summary>
        /// The preferences form
        /// </summary>
        private ApplicationPreferences _preferencesForm;

        /// <summary>
        /// Measurement start form, one instance of this form is created per device. This means multiple instances will exist.
        /// </summary>
        private IMeasurementStartForm _startForm;

        /// <summary>
        /// Blocking action form, shown while performing blocking actions, like upgrading the BMS.
        /// </summary>
        private Measurements.BlockingActionUI.BlockingActionUI _blockingActionForm;

        /// <summary>
        /// The event log reader form.
        /// </summary>
        private EventLogReaderFormUI _eventLogReaderForm;

        /// <summary>
        /// Form to update the firmware
        /// </summary>
        private FirmwareUpdateUI _bmsUpdateFirmware;

        /// <summary>
        /// The battery profiles form
        /// </summary>
        private ManageProfiles _manageProfilesForm;

        /// <summary>
        /// Temporary used to create a new measurement from a example battery profile
        /// </summary>
        private EditProfile _editForm;

        /// <summary>
        /// List with recent opened measurmenet files.
        /// </summary>
        private RecentFileList _recentMeasurmentFiles;

        /// <summary>
        /// The tab with the MOL discharge warning list
        /// </summary>
        private WebTabPage _browseTabPage;

        /// <summary>
        /// A tabpage listing all the measurements
        /// </summary>
        private MeasurementFileListTapPage _measurementFileListTapPage;

        /// <summary>
        /// The original form title., holds the appication title + version
        /// </summary>
        private string _originalFormTitle;

        /// <summary>
        /// Indicates it the user requested the web page
        /// </summary>
        private bool _userRequestedWebPage;

        /// <summary>
        /// Prevents the application from closing, when <see langword="true"/> the application will not close!, remains <see langword="false"/> by default.
        /// </summary>
        private bool _forceCloseApplication;

        /// <summary>
        /// Flag indicating that the main form already is in the process of closing this can happen when application gets
        /// a shutdown signal
        /// </summary>
        private bool _forcingClose;

        /// <summary>
        /// Flag indicating that the form has been shown. Is used to determine if the main form should be close at once
        /// if application got shutdown signal or that posting close to next message loop, event CancelEventArgs.Cancel was set to true.
        /// </summary>
        private bool _formShown;

        /// <summary>
        /// We don't what other forms should be able to close the main form when they close them self.
        /// This is done by creating a protective thread that forces the main thread to reopen again.
        /// </summary>
        private Thread _mainFormProtector;

        /// <summary>
        /// Gets the battery slot that was selected before an new drag drop result file operation
        /// was issued.
        /// </summary>
        private MeasurementSlotListItem _slotSelected;

        /// <summary>
        /// Internal message parser used to read and filter windows message.
        /// </summary>
        private IMessageParser _messageParser;

        /// <summary>
        /// The last tab.
        /// </summary>
        private AnalysisResultTabPage lastTab;

        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem fileToolStripMenuItem1;
        private ToolStripMenuItem newAnalysisToolStripMenuItem1;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem openExamplesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparatorFile1;
        private ToolStripMenuItem recentFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparatorFile4;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem1;
        private ToolStripMenuItem toolbarToolStripMenuItem;
        private MenuStrip menuStrip;
        private ToolStrip toolStrip;
        private ToolStripButton newAnalysisToolStripButton;
        private ToolStripButton openToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripButton printToolStripButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton manualToolStripButton;
        private TabCtlEx tabControl;
        private ToolStripMenuItem overviewToolStripMenuItem;
        private SplitContainer splitContainerDevices;
        private ListView listViewDevices;
        private ColumnHeader columnHeaderStatus;
        private ColumnHeader columnHeaderBattery;
        private ColumnHeader columnHeaderName;
        private ContextMenuStrip contextMenuStripDevices;
        private ToolStripMenuItem miStartAnalysis;
        private ToolStripMenuItem miStopAnalysis;
        private ToolStripMenuItem devicesToolStripMenuItem;
        private OpenFileDialog openResultDialog;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItemPreferences;
        private SaveFileDialog saveResultFileDialog;
        private OpenFileDialog openExampleDialog;
        private ToolStripMenuItem crashAppToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem manageBatteryProfilesToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutBatteryAnalyserToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem updateToolStripMenuItem;
        private ToolStripMenuItem configureUpdateToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolTip toolTip1;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem resultsToolStripMenuItem;
        private ToolStripMenuItem profilesToolStripMenuItem;
        private ToolStripMenuItem makePDFToolStripMenuItem;
        private ToolStripButton savePDFToolStripButton;
        private ToolStripMenuItem documentationToolStripMenuItem;
        private ToolStripButton toolStripBtnMngProfiles;
        private ToolStripButton toolStripBtnPreferences;
        private ToolStripMenuItem administratorModeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripButton tsbToggleDevicePanel;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem hideDisconnectedDevicesToolStripMenuItem;
        private ToolStripButton tsbShowCurrentProfile;
        private ToolStripMenuItem miRecoverBattery;
        private ToolStripMenuItem miBMSScanner;
        private SaveFileDialog savePDFFileDialog;
        private ToolStripMenuItem miBMSReader;
        private ToolStripMenuItem plugInsToolStripMenuItem;
        private ToolStripMenuItem internalWebPageToolStripMenuItem;
        private ToolStripMenuItem debugToolStripMenuItem;
        private ToolStripMenuItem logWindowToolStripMenuItem;
        private ToolStripMenuItem toggleToolStripMenuItem;
        private ToolStripMenuItem debugAllDevicesToolStripMenuItem;
        private ToolStripMenuItem sendErrorToolStripMenuItem;
        private ToolStripMenuItem sendStateDoneToolStripMenuItem;
        private ToolStripMenuItem generateTestExceptionToolStripMenuItem;
        private ToolStripMenuItem forceStateTimeoutToolStripMenuItem;
        private ToolStripMenuItem configureLoggerToolStripMenuItem;
        private ToolStripMenuItem profileLicenseManagerToolStripMenuItem;
        private ImageList progressImageList;
        private ImageList tabProgressList;
        private ToolStripMenuItem actionsToolStripMenuItem;
        private ToolStripMenuItem startMeasurementToolStripMenuItem;
        private ToolStripMenuItem stopMeasurementToolStripMenuItem;
        private ToolStripMenuItem chargeBatteryToolStripMenuItem;
        private ToolStripMenuItem readBMSToolStripMenuItem;
        private ActionPanel actionPanel;
        private ToolStripMenuItem bMSScannerToolStripMenuItem;
        private ToolStripMenuItem clearWarningToolStripMenuItem;
        private ToolStripMenuItem showDebugWindowToolStripMenuItem;
        private ToolStripMenuItem showDebugWindowToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem clearWarningToolStripMenuItem1;
        private ToolStripMenuItem configureLoggerToolStripMenuItem1;
        private ToolStripMenuItem printReportToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem supportToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripButton welcomsPageToolStripButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem quickTestToolStripMenuItem;
        private ToolStripMenuItem quickTestToolStripMenuItem1;
        private ToolStripMenuItem chargeDoneToolStripMenuItem;
        private ToolStripMenuItem readBMSEventLogToolStripMenuItem;
        private ToolStripMenuItem readBMSEventLogToolStripMenuItem1;
        private ToolStripMenuItem updateBMSFirmwareToolStripMenuItem1;
        private ToolStripMenuItem updateBMSFirmwareToolStripMenuItem;
        private ToolStripMenuItem companyLogoToolStripMenuItem;
        private ToolStripButton tsbUploadToServer;
        private ToolStripMenuItem allMeasurementsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem uploadToManufacturerToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripButton tsbAllMeasurements;
        private TableLayoutPanel tableLayoutPanel1;
        private ToolStripMenuItem updateBatteryProfiles;
        private ToolStripButton toolStripButton1;
        private ToolStripMenuItem questionsAndAnswersToolStripMenuItem;
        private ToolStripMenuItem resetSlotStateToolStripMenuItem;
        private ToolStripMenuItem updateConverterFirmwareToolStripMenuItem1;
        private ToolStripMenuItem updateConverterFirmwareToolStripMenuItem;
        private ToolStripMenuItem cableUnlockFormToolStripMenuItem1;
        private ToolStripMenuItem cableUnlockFormToolStripMenuItem;
        private ToolStripMenuItem resetSlotStateToolStripMenuItem1;

        /// <summary>
        /// Manages the list view showing the devices
        /// </summary>
        private DeviceListViewManager _deviceListViewManager;

        /// <summary>
        /// Manages the device context menu
        /// </summary>
        private DeviceMenuManager _deviceMenuManager;

        /// <summary>
        /// Sets up support for allowing plug-in devices to update the firmware
        /// </summary>
        private void InitializeDeviceUpdateSupport()
        {
            // Add device update, require USER interaction. Will be invoked for each plug-in device.
            DeviceUpdateManager.RegisterQuestionHandler(DeviceUpdateManager_QuestionHandler);

            // Add device update, show/create progress window. Will be invoked for each plug-in device.
            DeviceUpdateManager.RegisterProgressHandler(DeviceUpdateManager_ProgressHandler);
        }

        /// <summary>
        /// Device update managers may call this from a worker thread. Off the UI thread the prompt
        /// is queued with BeginInvoke, so this returns at once and the answer arrives later through
        /// the callback, not as a return value.
        /// </summary>
        private void DeviceUpdateManager_QuestionHandler(IDevice device, Version newVersion, Action<bool> callback)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait for the prompt to close, so the calling thread is
                // never blocked while the user decides.
                BeginInvoke(new Action<IDevice, Version, Action<bool>>(CreateDeviceUpdateRequestWindow), device, newVersion, callback);
            }
            else
            {
                // Already on the UI thread, so the prompt is shown directly and this call blocks
                // until it closes.
                CreateDeviceUpdateRequestWindow(device, newVersion, callback);
            }
        }

        private void CreateDeviceUpdateRequestWindow(IDevice device, Version newVersion, Action<bool> callback)
        {
            // The prompt receives the callback and is expected to report the user's yes or no
            // through it.
            var frm = new DeviceUpgradePrompt(device, newVersion, callback);
            // Modal and owned by the main form, so the user can't start other actions in the main
            // window while the question is open.
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Same threading rule as the question handler: it may be called from any thread, and the
        /// window is always created on the UI thread.
        /// </summary>
        private void DeviceUpdateManager_ProgressHandler(IDevice device, Action<IProgressMonitor> callback, Action closed)
        {
            if (InvokeRequired)
            {
                // BeginInvoke returns immediately, so the caller gets no sign that the window is
                // open. It learns through the callback, which the monitor passes its
                // IProgressMonitor.
                BeginInvoke(new Action<IDevice, Action<IProgressMonitor>, Action>(CreateDeviceUpdateProgressWindow), device, callback, closed);
            }
            else
            {
                CreateDeviceUpdateProgressWindow(device, callback, closed);
            }
        }

        private void CreateDeviceUpdateProgressWindow(IDevice device, Action<IProgressMonitor> callback, Action closed)
        {
            // The monitor expects an event-style handler with two arguments. The lambda drops them
            // so the caller's parameterless closed action runs when the monitor closes.
            var frm = new DeviceUpgradeMonitor(device, callback, (o, a) => closed());
            // Modal, so the main window is blocked for the whole device update.
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Handles the Click event of the start button
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void btStartPause_Click(object sender, EventArgs e)
        {
            // None means "use the user's preferred profile selection type", which
            // StartPauseMeasurement resolves from the settings.
            StartPauseMeasurement(StartAction.None);
        }

        private void startMeasurementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same entry point as the start button, so menu and button behave identically.
            StartPauseMeasurement(StartAction.None);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; startAnalysis menu item, is locked to basic.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void startAnalysisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes None like the other start entry points, so the actual mode still comes from
            // the settings.
            StartPauseMeasurement(StartAction.None);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; startAnalysis from toolbar, is locked to basic.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void newToolStripButton_Click(object sender, EventArgs args)
        {
            // Passes None like the other start entry points, so the actual mode still comes from
            // the settings.
            StartPauseMeasurement(StartAction.None);
        }

        /// <summary>
        /// Starts the pause measurement.
        /// </summary>
        /// <param name="startAction">The start action.</param>
        private void StartPauseMeasurement(StartAction startAction = StartAction.None)
        {
            // Resolve the profile type to use.
            if (startAction == StartAction.None)
            {
                // Only None is mapped. Explicit actions passed by ScanCompleted or QuickTest_Click
                // skip this, so a scan dialog can switch mode without the setting overriding it.
                switch (Settings.Current.ProfileSelectionType)
                {
                    case ProfileSelectionType.ByVoltageAndCapacity:
                        // Automatic selection generates the parameters instead of asking for a
                        // stored profile.
                        startAction = StartAction.GenerateParameters;
                        break;
                    case ProfileSelectionType.StandardTest:
                        startAction = StartAction.Basic;
                        break;
                    case ProfileSelectionType.BySerialOrBarcode:
                        startAction = StartAction.Advanced;
                        break;
                    default:
                        // A new ProfileSelectionType value added without a case here throws on
                        // every start that passes None.
                        throw new ArgumentOutOfRangeException(string.Format("The start action: '{0}' is not handled", startAction));
                }
            }

            // We've don't wan't to references to both forms, but if any of them is active
            // we simple ignore the request.
            if (_editForm != null || _startForm != null)
                return;

            // The out parameter writes straight into the field, so on failure the field holds
            // whatever the method assigned. The field is later used to unsubscribe and to log
            // against the slot.
            if (!TryGetSelectedMeasurmentSlot(out _slotTryingToStart))
                return;

            // Can we proceed? Check the slot state
            if (_slotTryingToStart.CanStartAnalysis)
            {
                // Any() over all stored profiles. With none left, every mode except
                // GenerateParameters would have nothing to pick from, so the start falls back to
                // generating parameters.
                if ((BatteryDB.GetAll().Any() == false) && (startAction != StartAction.GenerateParameters))
                {
                    // The user deleted all the battery profiles...
                    MessageBox.Show(this, Strings.NoBatteryProfilesFound, Strings.NoBatteryProfilesTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The fallback applies to this start only, after the message has told the user
                    // why. The setting itself is unchanged.
                    startAction = StartAction.GenerateParameters;
                }

                // Remove the command watch: Prevents any UI thread race condition
                _slotTryingToStart.PossibleCommandsChanged -= _slotTryingToStart_PossibleCommandsChanged;

                // Get a reference to the selected battery slot.
                IBatterySlot slot = _slotTryingToStart.BatterySlot;
                // Locking the discharger belongs only to the quick test selection. ScanCompleted
                // unlocks it again when the form returns SelectQuickTest.
                if (startAction == StartAction.SelectQuickTest)
                {
                    // If the form returns any other action, this lock is not released in
                    // ScanCompleted.
                    _slotTryingToStart.BatterySlot.DischargerLocked = true;
                }

                // Depending on the checked option, start the corresponding analysis.
                if (startAction == StartAction.Advanced)
                {
                    // Create the start form but do not Show it if discharge is locked
                    _startForm = new ScanDialog(slot);
                }
                else if (startAction == StartAction.AdvancedScan)
                {
                    // Create the start form but do not Show it if discharge is locked
                    _startForm = new ScanDialog(slot, SearchOperation.BarCode);
                }
                else if (startAction == StartAction.AdvancedParameters)
                {
                    // Create the start form but do not Show it if discharge is locked
                    _startForm = new ScanDialog(slot, SearchOperation.Parameters);
                }
                else if (startAction == StartAction.GenerateParameters)
                {
                    // Create the start form but do not Show it if discharge is locked
                    _startForm = new GenerateMeasurementProfile(slot);
                }
                else if (startAction == StartAction.Basic || startAction == StartAction.SelectQuickTest)
                {
                    // Create the start form but do not Show it if discharge is locked
                    _startForm = new BasicMeasurement(slot, startAction);
                }
                // ScanCompleted runs when the start form closes for any reason, including a close
                // forced by TryCloseStartForm. It is the single place where _startForm is
                // released.
                _startForm.FormClosed += (sndr, args) => this.ScanCompleted();
                // Subscribed only after _startForm exists, so the handler always has a form to
                // close when the slot can no longer start an analysis.
                _slotTryingToStart.PossibleCommandsChanged += _slotTryingToStart_PossibleCommandsChanged;

                // Showing the dialog is deferred so this method returns first. Nested calls from
                // ScanCompleted then don't stack one modal dialog inside another's close handler.
                this.RunOnGuiAsync(() =>
                {
                    // Exceptions here would otherwise escape on the message loop, so they are
                    // logged instead of shown.
                    try
                    {
                        // Runs before the dialog shows, so the slot is prepared before its close
                        // handler (ScanCompleted) starts the analysis. It also runs when the form
                        // was disposed and is never shown.
                        (slot as BatterySlot)?.PrepareForAnalysis();
                        // The start form might have been closed by other means inside its constructor
                        if (!_startForm.IsDisposed)
                            _startForm.ShowDialog(this);
                    }
                    catch (Exception e)
                    {
                        // Only logged, with no message to the user. A failed start then shows
                        // nothing in the UI.
                        Logger.Log(Source.GUI, e, "StartPauseMeasurement async invoke");
                    }
                });
            }
            else
            {
                // Clear target slot, can possibly not start due to hardware not being available anymore
                _slotTryingToStart = null;
            }
        }

        /// <summary>
        /// Logic executed when scan/query form has been closed
        /// </summary>
        private void ScanCompleted()
        {
            try
            {
                // StartAction here is the choice made inside the dialog, not the one passed to
                // StartPauseMeasurement.
                switch (_startForm.StartAction)
                {
                    case StartAction.Start:
                        // Null parameters mean the dialog closed without a usable measurement, so
                        // nothing is started but the form is still released.
                        if (_startForm.AnalysisParameters != null)
                        {
                            // Start the analysis
                            StartAnalysis(_startForm);
                        }
                        // Clearing the field is required because StartPauseMeasurement ignores all
                        // requests while _startForm is non-null.
                        _startForm = null;
                        break;
                    case StartAction.StartQuickTest:
                        // Null parameters mean the dialog closed without a usable measurement, so
                        // no quick test is started but the form is still released.
                        if (_startForm.AnalysisParameters != null)
                        {
                            // Start the analysis
                            StartQuickTest(_startForm);
                        }
                        // Cleared for the same reason as above, so the next start request is not
                        // ignored.
                        _startForm = null;
                        break;
                    case StartAction.SelectQuickTest:
                        // Releases the discharger lock taken when StartPauseMeasurement was called
                        // with SelectQuickTest.
                        _startForm.BatterySlot.DischargerLocked = false;
                        _startForm = null;
                        break;
                    // The user asked to review the profile first, so an edit form replaces the
                    // start form instead of starting the analysis.
                    case StartAction.View:
                        if (_startForm.AnalysisParameters != null)
                        {
                            // Create the editor form
                            _editForm = new EditProfile(_startForm.AnalysisParameters, _startForm.BatterySlot);

                            // Create a watch in case the battery profile editing form is closed
                            _editForm.FormClosed += (sender, args) => MeasurementProfileDone();

                            // Become updated to any changes in the scan form, like barcode and AppMac changes
                            _editForm.ApplyModification(_startForm);
                        }
                        else
                        {
                            // With no parameters there is nothing to edit, and a null _editForm
                            // keeps start requests possible.
                            _editForm = null;
                        }

                        // Cleared before the edit form is shown. From here on only _editForm
                        // blocks new start requests.
                        _startForm = null;

                        // Show the edit form
                        if (_editForm != null)
                            BeginInvoke(new Func<IWin32Window, DialogResult>(_editForm.ShowDialog), this);
                        // The edit form is shown with BeginInvoke so this close handler finishes
                        // first, and the edit dialog is not opened from inside another form's
                        // closing.
                        break;
                    // The dialog asked to switch to barcode scanning. The field is cleared first,
                    // or the restart below would be ignored by the guard.
                    case StartAction.AdvancedScan:
                        _startForm = null;
                        StartPauseMeasurement(StartAction.AdvancedScan);
                        break;
                    // Switch to parameter search. Clear first for the same reason.
                    case StartAction.AdvancedParameters:
                        _startForm = null;
                        StartPauseMeasurement(StartAction.AdvancedParameters);
                        break;
                    // Switch to the basic start form. Clear first for the same reason.
                    case StartAction.Basic:
                        _startForm = null;
                        StartPauseMeasurement(StartAction.Basic);
                        break;
                    // Switch to generated parameters. Clear first for the same reason.
                    case StartAction.GenerateParameters:
                        _startForm = null;
                        StartPauseMeasurement(StartAction.GenerateParameters);
                        break;
                    default:
                        // Unknown or cancelled actions just release the form so a new start is
                        // possible.
                        _startForm = null;
                        break;
                }

                // Remove the command watch
                _slotTryingToStart.PossibleCommandsChanged -= _slotTryingToStart_PossibleCommandsChanged;
            }
            catch (Exception e)
            {
                // The exception may come after _startForm was already cleared, hence the
                // null-conditional. Without a slot, the general logger is used.
                if (_startForm?.BatterySlot != null)
                {
                    _startForm.BatterySlot.Log(Source.GUI, e);
                }
                else
                {
                    Logger.Log(Source.GUI, e);
                }

                // Always cleared on failure so start requests are not blocked from then on.
                _startForm = null;
            }
        }

        /// <summary>
        /// Starts the analysis.
        /// </summary>
        /// <param name="startForm">the dialog with the new measurment info.</param>
        private void StartAnalysis(IMeasurementStartForm startForm)
        {
            try
            {
                // Read once, so the user changes below and the start act on the same parameters
                // object.
                var analysisParameters = startForm.AnalysisParameters;

                // Apply user changes
                startForm.ChangeMeasurementParameters(analysisParameters.Measurement);

                // Start the analysis.
                startForm.BatterySlot.StartAnalysis(analysisParameters);
            }
            catch (Exception e)
            {
                // Full exception details only when RunningAtHome. Otherwise just the message is
                // shown.
                MessageBox.Show(this, NetworkDetector.RunningAtHome ? Logger.FormatException(e) : e.Message, Strings.CannotStartMeasurment, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts the quick test analysis
        /// </summary>
        /// <param name="startForm">The form containing the analysis parameters</param>
        private void StartQuickTest(IMeasurementStartForm startForm)
        {
            try
            {
                // The parameters object from the form is changed in place, not copied.
                var analysisParameters = startForm.AnalysisParameters;
                // Clearing the BMS chip means the quick test runs without BMS handling.
                analysisParameters.Battery.BMSChip = null;
                // A quick test is discharge only: pre-charge and re-charge are switched off and
                // discharge is forced on, whatever the profile said.
                analysisParameters.Measurement.MustPreCharge = analysisParameters.Measurement.MustReCharge = false;
                analysisParameters.Measurement.MustDischarge = true;
                // A rejected start surfaces here as an exception and is reported in the message
                // box below.
                startForm.BatterySlot.StartAnalysis(analysisParameters);
            }
            catch (Exception e)
            {
                // Unlike StartAnalysis, the full formatted exception is always shown here.
                MessageBox.Show(this, Logger.FormatException(e), Strings.CannotStartMeasurment, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the PossibleCommandsChanged event of the _slotTryingToStart control.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="args">The <see cref="FsmCommandUpdatedEventArgs"/> instance containing the event data</param>
        private void _slotTryingToStart_PossibleCommandsChanged(object sender, FsmCommandUpdatedEventArgs args)
        {
            // We might be showing the form, so if that is the case close it. The release the form.
            if (InvokeRequired)
            {
                // The slot raises this from its own thread. It is re-posted with the same
                // arguments, and the form is only touched on the UI thread.
                BeginInvoke(new EventHandler<FsmCommandUpdatedEventArgs>(_slotTryingToStart_PossibleCommandsChanged), sender, args);
            }
            else
            {
                // Only a loss of the start permission closes the form. Other command changes leave
                // the open dialog alone.
                if (!args.AllowedCommands.CanStartAnalysis)
                {
                    // Closing raises FormClosed, which runs ScanCompleted and releases _startForm.
                    TryCloseStartForm();
                }
            }
        }

        /// <summary>
        /// Tries to close the start form, if some exception happens, because of race condition with the view
        /// we simply catch it and log it, if not any other problems happens, but we do log it.
        /// </summary>
        private void TryCloseStartForm()
        {
            try
            {
                // No start form open is a normal case, so the null-conditional makes this a no-op.
                _startForm?.Close();
            }
            catch (Exception exp)
            {
                // Logged against the slot when it is known, so the error shows in that slot's log.
                if (_slotTryingToStart != null)
                {
                    _slotTryingToStart.BatterySlot.Log(Source.GUI, exp, "Failed to close startForm");
                }
                else
                {
                    // No slot is known, so the general logger is used.
                    Logger.Log(Source.GUI, exp, "Failed to close startForm");
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the <see cref="btStop"/> control.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void btStop_Click(object sender, EventArgs e)
        {
            // Same path as the menu items, so the confirmation rules are identical.
            StopMeasurement();
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; stopAnalysis menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void stopMeasurementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same path as the stop button, so the confirmation rules are identical.
            StopMeasurement();
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; stopAnalysis menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void stopAnalysisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same path as the stop button, so the confirmation rules are identical.
            StopMeasurement();
        }

        /// <summary>
        /// Stops the measurement.
        /// </summary>
        private void StopMeasurement()
        {
            MeasurementSlotListItem item;
            // Nothing selected means nothing happens, with no message to the user.
            if (!TryGetSelectedMeasurmentSlot(out item))
                return;

            // A stop that resets the slot always asks, and only Yes stops, so No and Cancel both
            // keep it running. Otherwise an idle slot is stopped without a question, and a busy
            // one asks with No as the default button.
            if (item.BatterySlot.IsStopSlotReset)
            {
                // If slot will reset BMS
                if (MessageBox.Show(Strings.OnStopSlotWillReset,
                    Strings.Confirmation, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error) == DialogResult.Yes)
                    item.BatterySlot.StopAnalysis(StateExitCode.UserStopped);
            }
            else if (!item.BatterySlot.IsBusy || MessageBox.Show(
                Core.Utils.Format(Strings.StopMeasurementQuestion, item.AnalysisName),
                Strings.Confirmation,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                item.BatterySlot.StopAnalysis(StateExitCode.UserStopped);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; BatteryChargeToolStripMenu
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void miRecoverBattery_Click(object sender, EventArgs e)
        {
            MeasurementSlotListItem item;
            // Nothing selected means nothing happens, with no message to the user.
            if (!TryGetSelectedMeasurmentSlot(out item)) return;

            // Recovery starts with no confirmation. Whether the slot accepts it is left to the
            // slot.
            item.BatterySlot.StartRecovery();
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; BatteryChargeToolStripMenu
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void chargeBatteryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The charge menu item starts recovery, the same action as miRecoverBattery.
            this.miRecoverBattery_Click(sender, e);
        }

        /// <summary>
        /// Quick test using manual discharger
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void QuickTest_Click(object sender, EventArgs e)
        {
            MeasurementSlotListItem item;
            // Returns early without a selection. StartPauseMeasurement checks the selection again
            // itself.
            if (!TryGetSelectedMeasurmentSlot(out item)) return;

            // Start by select discharger, yes, it can be done, if discharger has gone away, but it is manual...
            this.StartPauseMeasurement(StartAction.SelectQuickTest);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; bms scanner menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void miBMSScanner_Click(object sender, EventArgs e)
        {
            // A new logic instance for every click, so no state is carried over from an earlier
            // scan.
            StartBlockingAction(new BMSScanLogic());
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> reading BMS for tool strip
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void bMSScannerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The toolbar entry shares the scanner path, so both create a fresh BMSScanLogic.
            this.miBMSScanner_Click(sender, e);
        }

        /// <summary>
        /// Reads the BMS.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void readBMSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Actions menu entry shares the reader path with the context menu.
            miSBSBMSReader_Click(sender, e);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; bms reader menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void miSBSBMSReader_Click(object sender, EventArgs e)
        {
            // A new logic instance for every click, so no state is carried over from an earlier
            // read.
            StartBlockingAction(new BMSReadLogic());
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; bms log menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void readBMSEventLogToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The context menu entry delegates to the Actions menu handler, so both behave the
            // same.
            this.readBMSEventLogToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Handles the Click event of the <see cref="MainForm"/> control.; bms firmware update menu item.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data</param>
        private void updateBMSFirmwareToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The context menu entry delegates to the Actions menu handler, so both update the
            // same target.
            this.updateBMSFirmwareToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Handles the firmware update event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void updateBMSFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // BootloadDevice.BMS selects the battery management chip as the target. The converter
            // uses the same handler with another value.
            this.updateFirmwareToolStrip_Click(BootloadDevice.BMS);
        }

        /// <summary>
        /// Handles the firmware update event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void updateConverterFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same update path as the BMS, with only the BootloadDevice target changed.
            this.updateFirmwareToolStrip_Click(BootloadDevice.Cable);
        }
    }
}
