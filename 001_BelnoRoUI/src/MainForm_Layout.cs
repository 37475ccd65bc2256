using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Logic.StateMachine.BlockingActions;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Measurements;
using BelnoRo.UI.Devices;
using BelnoRo.Text;

namespace BelnoRo.UI
{
    internal partial class MainForm : Form
    {
        private readonly AtomicBool _closingApplication = new AtomicBool();
        private readonly ConcurrentDictionary<string, AnalysisResultTabPage> _tabPages = new ConcurrentDictionary<string, AnalysisResultTabPage>();
        private readonly object _selectedIndexChangedLock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
        {
            // This must run before InitializeComponent so that the DPI handling covers the
            // designer layout.
            this.BeginIgnoreDPI();
            // First needed to make all buttons etc appear.
            InitializeComponent();

            InitializeFormTitle();

            SetCustomDeviceListStyle();

            // Tab pages are released when they are removed from the control, not when they are
            // closed.
            tabControl.ControlRemoved += (sender, args) =>
            {
                var tabPage = args.Control as AnalysisResultTabPage;
                if (tabPage == null)
                {
                    return;
                }

                // We cannot call SaveAllEntries() from the TabClosed event as the control is not removed yet
                tabPage.InsideControl.DestroyListener();

                try
                {
                    // Errors during dispose are swallowed so that a faulty page cannot break tab
                    // removal.
                    tabPage.Dispose();
                    tabPage = null;
                }
                catch (Exception)
                {
                }
            };

            InitializeFileManagement();

            // Applies the current user mode once, then keeps it in step through the global event.
            UserModeChanged(null, EventArgs.Empty);
            GlobalEventManager.RegisterCallback(ActionEvents.UpdateUserPermissions, UserModeChanged);

            InitializeDeviceList();

            // Secrets start hidden away from the home network. At home, the toggle shows them.
            ToggleSecretToolbarButtons(!NetworkDetector.RunningAtHome);

            // The flag must be set before the page loads, so PageLoadCompleted selects the web
            // tab.
            _userRequestedWebPage = true;
            InitializeWebControl();

            InitializeDeviceManagement();

            InitializeDeviceUpdateSupport();
            InitializeExceptionMonitor();

            ShowDebugMenu();

            // This forces the chart button to appear.
            tabControl.SpecialImageOffset = 16;
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Column widths are not scaled automatically, so they are scaled here. For example,
            // 100 px at a factor of 1.5 becomes 150 px.
            ScaleListViewColumns(listViewDevices, factor);
        }

        private static void ScaleListViewColumns(ListView listview, SizeF factor)
        {
            foreach (ColumnHeader column in listview.Columns)
            {
                column.Width = (int)(Math.Round(column.Width * factor.Width));
            }
        }

        /// <summary>
        /// Reuses the existing web tab if it is still open. Otherwise it builds a new one, which
        /// adds itself when loading finishes.
        /// </summary>
        private void InitializeWebControl()
        {
            if (_browseTabPage != null)
            {
                // The web page was loaded at least once, so we edit that one
                try
                {
                    tabControl.SelectTab(_browseTabPage); // Throws ArgumentOutOfRangeException if already closed.
                    _browseTabPage.WebRefresh();
                }
                catch (ArgumentOutOfRangeException)
                {
                    try
                    {
                        // The handler is removed before disposing so it does not null the field
                        // twice.
                        _browseTabPage.Disposed -= _browseTabPage_Disposed;
                        _browseTabPage.Dispose();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    _browseTabPage = null;
                }
            }

            if (_browseTabPage == null)
            {
                // The page is not added to the tab control here. PageLoadCompleted adds it once
                // loading completes.
                _browseTabPage = new WebTabPage(PageLoadCompleted);
                _browseTabPage.Disposed += _browseTabPage_Disposed;
            }
        }

        /// <summary>
        /// Creates or selects the tabpage with the trace files
        /// </summary>
        private void InitializeFileListTabPage()
        {
            if (_measurementFileListTapPage == null)
            {
                _measurementFileListTapPage = new MeasurementFileListTapPage();
                _measurementFileListTapPage.Disposed += _measurementFileListTapPage_Disposed;
                _measurementFileListTapPage.OnOpenFileClick = OnFileOpenClickMeasurementDB;

                tabControl.TabPages.Add(_measurementFileListTapPage);
                tabControl.SelectTab(_measurementFileListTapPage);
            }
            else
            {
                tabControl.SelectTab(_measurementFileListTapPage);
                _measurementFileListTapPage.RefreshFileList();
            }
        }

        private void OnFileOpenClickMeasurementDB(string[] filePath)
        {
            // Missing files are reported, dropped from the database and left out. An empty result
            // still reaches OpenFiles.
            filePath = filePath.Select(f =>
            {
                if (File.Exists(f))
                {
                    return f;
                }

                MessageBox.Show(this, Core.Utils.Format(Strings.FileNotFound, Path.GetFileName(f)),
                    Strings.InvalidMeasurementFileTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // Cleanup
                MeasurementFileDB.RemoveFile(f);
                return null;
            }).Where(f => f != null).ToArray();

            OpenFiles(filePath.ToArray());
        }

        private void _measurementFileListTapPage_Disposed(object sender, EventArgs e)
        {
            _measurementFileListTapPage = null;
        }

        private void _browseTabPage_Disposed(object sender, EventArgs args)
        {
            _browseTabPage = null;
        }

        /// <summary>
        /// Callback function for when the web page is done loading.
        /// </summary>
        private void PageLoadCompleted(object sender, EventArgs args)
        {
            tabControl.TabPages.Add(sender as TabPageEx);
            // The web tab is selected only if nothing else is selected or the user asked for it,
            // so a background load does not steal focus.
            if (tabControl.SelectedTab == null || _userRequestedWebPage)
            {
                tabControl.SelectedTab = sender as TabPageEx;
            }

            // The request applies to one load only.
            _userRequestedWebPage = false;
        }

        #region Misc Initialization

        private void InitializeExceptionMonitor()
        {
            // We need to hook the logger as we cannot trust the exceptions to be caught.
            // The most stupid, fatal OutOfMemory exception is just what you expect in the foreign support code.
            Logger.ExceptionHook += Logger_ExceptionHook;
        }

        private void Logger_ExceptionHook(Exception exception, string stackTrace, string message)
        {
            // The hook can fire on any thread, so it reposts itself to the GUI thread before
            // touching any UI.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Exception, string, string>(Logger_ExceptionHook), exception, stackTrace, message);
                return;
            }

            if (exception is OutOfMemoryException)
            {
                // Just in case someone is in a measurement
                MeasurementSlotManager.StopAllMeasurements(StateExitCode.Failed, null);
                MessageBox.Show(this, Strings.OutOfMemory, exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SetFormToLowerRightCorner()
        {
            // Properly place the form in the bottom right corner above the taskbar
            Screen currentScreen = Screen.FromControl(this);
            int x = currentScreen.WorkingArea.Right - Width;
            int y = currentScreen.WorkingArea.Bottom - Height;
            this.Location = new Point(x, y);
        }

        private void InitializeDeviceList()
        {
            bool displayDevices;
            // If the value is missing or not a valid bool, displayDevices stays false.
            bool.TryParse(PersistentVariableHandler.GetValue(Core.Utils.GetAssemblyGuid(), PV_DISPLAY_DEVICES), out displayDevices);
            ShowDeviceList(true, displayDevices);
        }

        private void InitializeFormTitle()
        {
            _originalFormTitle = this.Text;
            SetFormTitle();
        }

        private void SetFormTitle()
        {
            if (InvokeRequired == false)
            {
                // For example, a title "Analyser" becomes "Analyser - <version>". The original
                // title is kept so a second call does not append twice.
                Text = Core.Utils.Format("{0} - {1}", _originalFormTitle, LogicRelease.CompleteVersion);
                return;
            }

            BeginInvoke(new Action(SetFormTitle));
        }

        private void SetCustomDeviceListStyle()
        {
            // This needs the handle, so calling it creates the list view handle early.
            ListViewStyles.SetDoubleBuffered(listViewDevices.Handle);
        }
        #endregion

        #region UI Delegates
        private void UserModeChanged(object sender, EventArgs args)
        {
            // One assignment chain keeps all the admin-only items in step with AdministratorMode.
            administratorModeToolStripMenuItem.Checked = toolStripMenuItem1.Enabled = manageBatteryProfilesToolStripMenuItem
                .Enabled = toolStripBtnMngProfiles.Enabled = Program.AdministratorMode;
        }

        /// <summary>
        /// Shows a messagebox on the GUI thread and returns the result. 
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="header">The caption of the messagebox.</param>
        /// <param name="buttons">The buttons to display to the user.</param>
        /// <param name="icon">The icon to display to the user.</param>
        /// <param name="callback">This function is called on the GUI thread.</param>
        public void ShowMessageWindow(string message, string header, MessageBoxButtons buttons, MessageBoxIcon icon, Action<DialogResult> callback)
        {

            // This always posts, even from the GUI thread, so it never blocks the caller. The
            // callback runs on the GUI thread.
            BeginInvoke(new Action(() =>
            {

                var result = MessageBox.Show(message, header, buttons, icon);
                if (callback != null)
                {
                    callback(result);
                }
            }));
        }

        public void ShowAppDialog(Form dialog, bool invoke, Action<DialogResult> callback)
        {
            // The non-short-circuit "|" and invoke=true both force a post. The reposted call
            // passes false, so it cannot loop.
            if (InvokeRequired | invoke)
            {
                BeginInvoke(new Action<Form, bool, Action<DialogResult>>(ShowAppDialog), dialog, false, callback);
            }
            else
            {
                // A dialog that was disposed while the call was queued is skipped, and its
                // callback never runs.
                if ((dialog.Disposing || dialog.IsDisposed))
                {
                    return;
                }

                DialogResult result = dialog.ShowDialog(this);

                callback?.Invoke(result);
            }
        }
        #endregion

        #region UI Secrets (when running at home or world)
        public static bool SecretsEnabled { get; private set; }

        /// <summary>
        /// With forceOff, everything is hidden. Otherwise each item flips its current visibility,
        /// so items that start out of step stay out of step.
        /// </summary>
        private void ToggleSecretToolbarButtons(bool forceOff)
        {
            miBMSScanner.Visible = !forceOff && !miBMSScanner.Visible;
            toolStripMenuItem4.Visible = !forceOff && !toolStripMenuItem4.Visible;
            toolStripMenuItem5.Visible = !forceOff && !toolStripMenuItem5.Visible;
            tsbShowCurrentProfile.Visible = !forceOff && !tsbShowCurrentProfile.Visible;
            toggleToolStripMenuItem.Checked = !forceOff && !toggleToolStripMenuItem.Checked;

            // ToggleSecretToolbarButtons should be called once per keypress, so we are fine toggling the debug menu items aswell
            bMSScannerToolStripMenuItem.Visible = !forceOff && !bMSScannerToolStripMenuItem.Visible;
            showDebugWindowToolStripMenuItem.Visible = !forceOff && !showDebugWindowToolStripMenuItem.Visible;
            showDebugWindowToolStripMenuItem1.Visible = !forceOff && !showDebugWindowToolStripMenuItem1.Visible;
            configureLoggerToolStripMenuItem.Visible = !forceOff && !configureLoggerToolStripMenuItem.Visible;
            configureLoggerToolStripMenuItem1.Visible = !forceOff && !configureLoggerToolStripMenuItem1.Visible;

            var previous = SecretsEnabled;

            // The event fires only on a real change, so repeated forced-off calls stay silent.
            SecretsEnabled = !forceOff && !SecretsEnabled;

            if (SecretsEnabled != previous)
            {
                SecretsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Printing
        /// <summary>
        /// Makes a PDF document
        /// </summary>
        private void BeginPrintReport(object sender, CancelEventArgs e)
        {
            if (TryGetSelectedAnalysisTab(out AnalysisResultsInsideTab ui))
            {
                IOutputPrinter[] printers = PluginManager.GetOutputPrinters();
                if (printers.Length > 0)
                {
                    // Only the first registered printer is used. With no printers, nothing happens
                    // and nothing is cancelled.
                    printers[0].Print(this, ui.BatterySlot, ui.Parameters, ui.Results, false, Settings.Current.GetNewSettingsHandler());
                }
            }
            else
            {
                if (e == null)
                {
                    return;
                }

                // Cancels the print when no analysis tab is selected. A null event is tolerated
                // for direct calls.
                e.Cancel = true;
            }
        }

        #endregion

        private void TryOpenGroupSetupForm()
        {
        }
        #region TabPage management functions

        /// <summary>
        /// Will add a tabpage if it does not exists
        /// </summary>
        /// <param name="id">The unique tabpage identifier</param>
        /// <param name="item">The item belonging to the tab</param>
        private void OpenTabPage(string id, MeasurementSlotListItem item)
        {
            // The id is the key, so opening the same id again reselects the existing tab instead
            // of creating a duplicate.
            if (_tabPages.TryGetValue(id, out var tabPage) == false)
            {
                tabPage = CreateTabPage(id, item);
            }

            SelectTabPage(tabPage);
        }

        /// <summary>
        /// Will add a tabpage if it does not exists
        /// </summary>
        /// <param name="id">The unique tabpage identifier</param>
        /// <param name="slot">The battery slot belonging to the tab</param>
        /// <param name="fileName">The measurement file</param>
        private void OpenTabPage(string id, IBatterySlot slot, string fileName)
        {
            if (_tabPages.TryGetValue(id, out var tabPage) == false)
            {
                tabPage = CreateTabPage(id, slot, fileName);
            }

            SelectTabPage(tabPage);
        }

        /// <summary>
        /// Will close a tabpage if it does exist
        /// </summary>
        private void TryCloseTabPage(string uniqueIdentifier)
        {
            if (_tabPages.TryGetValue(uniqueIdentifier, out var tabPage))
            {
                // Does nothing for an unknown id. Closing is left to the page itself.
                tabPage.TryClose();
            }
        }

        #endregion

        #region AnalysisResultsTabPage Managing
        private AnalysisResultTabPage CreateTabPage(string id, MeasurementSlotListItem item)
        {
            var analysisResultTabPage = new AnalysisResultTabPage(id, item);
            InitializeTabPage(analysisResultTabPage);
            return analysisResultTabPage;
        }

        /// <summary>
        /// Creates a Analysistab from a file
        /// </summary>
        public AnalysisResultTabPage CreateTabPage(string id, IBatterySlot slot, string fileName)
        {
            var analysisResultTabPage = new AnalysisResultTabPage(id, slot, fileName);
            InitializeTabPage(analysisResultTabPage);
            return analysisResultTabPage;
        }

        #endregion
    }
}
