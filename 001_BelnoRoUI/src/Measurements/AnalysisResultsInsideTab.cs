/*
 * Shows one battery slot's analysis inside a result tab page. The view holds a real-time header
 * and action panel, a progress view with a colored message log, three ZedGraph charts (discharge
 * over time, discharge over capacity, charge over time), numeric result tables and a
 * measurement-data browser, plus statistics and debug pages while MainForm.SecretsEnabled is set.
 * The constructor builds the controls, then HookBatterySlot binds the slot, replays its stored
 * results through PopulateAnalysis and wires per-device statistics managers. Afterwards the slot's
 * logic calls the internal methods with live events such as data points, log messages, state
 * changes, finish and abort, and these update the tables, header and graphs. Graph drawing keeps
 * state between calls (whether the previous point was stored, plus the last stored time and
 * capacity), and an overlay-panel counter disables the children while any overlay panel is open.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance.GUI;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Logic.StateMachine.BlockingActions;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Measurements.BlockingActionUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Strings = BelnoRo.Text.Strings;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Besides showing results, it implements IImageProvider so the slot can ask for bitmaps of the
    /// three graphs, which are rendered on the GUI thread.
    /// </summary>
    internal class AnalysisResultsInsideTab : UserControl, IImageProvider
    {
        /// <summary>
        /// The order matters: TabPage must be set first because BatterySlot, Results and Parameters
        /// are all read through it. InitializeComponentCustom also reads BatterySlot.Device and
        /// IsDemoSlot while building graphs and channel lists.
        /// </summary>
        public AnalysisResultsInsideTab(AnalysisResultTabPage parent)
        {
            TabPage = parent;

            // Drawing stays suspended for the whole build and is resumed at the end of the
            // constructor; HookBatterySlot nests its own suspend/resume pair inside this one.
            NativeMethods.SuspendDrawing(this);
            InitializeComponent();
            InitializeComponentCustom();

            // This runs after InitializeComponent has wired cbCurrentMode_SelectedIndexChanged, so
            // selecting index 0 here already writes the first CurrentMode value into
            // BatterySlot.DebugSettings.DischargeOptions.
            LoadCurrentModes();
            // NewAnalysis is not RestoreType.Measurement, so the hook wipes the display to its
            // initial state and replays everything Results already holds.
            HookBatterySlot(BatterySlot, RestoreType.NewAnalysis);
            // Called after the hook so that the replayed results cannot leave the charge view
            // selected; the control always opens on discharge over time with current and impedance
            // curves enabled.
            SetInitialGraphSettings();
            NativeMethods.ResumeDrawing(this);

            // The subscription is removed in Dispose(bool); without that, the event on MainForm
            // would keep this control reachable after it is closed.
            MainForm.SecretsChanged += MainFormOnSecretsChanged;
        }

        /// <summary>
        /// These four events have no storage of their own. Each add or remove is passed straight to
        /// actionPanel, so handlers are attached to the action panel's buttons.
        /// </summary>
        public event EventHandler StartClicked
        {
            add { actionPanel.StartClicked += value; }
            remove { actionPanel.StartClicked -= value; }
        }

        public event EventHandler StopClicked
        {
            add { actionPanel.StopClicked += value; }
            remove { actionPanel.StopClicked -= value; }
        }

        public event EventHandler ChargeBatteryClicked
        {
            add { actionPanel.ChargeBatteryClicked += value; }
            remove { actionPanel.ChargeBatteryClicked -= value; }
        }

        public event EventHandler QuickTestClicked
        {
            add { actionPanel.QuickTestClicked += value; }
            remove { actionPanel.QuickTestClicked -= value; }
        }

        /// <summary>
        /// The items are the boxed CurrentMode enum values themselves, which lets
        /// cbCurrentMode_SelectedIndexChanged cast SelectedItem straight back to CurrentMode.
        /// BeginUpdate and EndUpdate keep the combo from repainting once per item.
        /// </summary>
        private void LoadCurrentModes()
        {
            cbCurrentMode.BeginUpdate();
            cbCurrentMode.Items.Clear();
            cbCurrentMode.Items.AddRange(Enum.GetValues(typeof(CurrentMode)).Cast<object>().ToArray());
            cbCurrentMode.SelectedIndex = 0;
            cbCurrentMode.EndUpdate();
        }

        /// <summary>
        /// Binds the view to a slot. Except for RestoreType.Measurement it clears and repopulates
        /// the view from Results. It shows stored error solutions when the slot is idle, creates
        /// statistics managers and the VRef binding when a device exists, and then rebuilds the
        /// statistics and debug pages according to the secrets setting.
        /// </summary>
        internal void HookBatterySlot(IBatterySlot slot, RestoreType restoreType)
        {
            NativeMethods.SuspendDrawing(this);
            // After this call the slot can request graph images through the IImageProvider members
            // below.
            slot.SetImageProvider(this);
            // For RestoreType.Measurement the current graphs, tables and log are kept as they are;
            // every other restore type rebuilds them from Results.
            if(restoreType != RestoreType.Measurement)
            {
                // InitialState also resets the general table, the log text, the dynamic curves,
                // the header identifications and the progress view, which ResultsCleared leaves
                // alone for other reset events.
                ResultsCleared(new ResetEventArgs(ResetEvent.InitialState));
                PopulateAnalysis();
            }
            //restore previously shown errorsolutions
            if(!BatterySlot.IsBusy)
            {
                // ShowErrorSolutions returns at once when the slot is disconnected or has no
                // solutions, so this only reopens a panel that still applies.
                ShowErrorSolutions();
            }
            // Passes false, the same value OverlayPanelClosed uses once no overlay panel remains
            // open.
            TabPage.UpdateBatterySlotState(slot, false);

            // Each statistics view gets a manager bound to this slot's device. Without a device
            // the views keep the null Manager set in InitializeComponent, and
            // UpdateStatisticsVisibility then never adds the pages that host them.
            if(slot.Device != null)
            {
                localUsbStats.Manager = new StreamStatisticsListViewManager(slot.Device.LocalUsbStatistics);
                devUsbStats.Manager = new UsbStatsListViewManager(slot.Device.BaseDevice);
                bmsStatsDevice.Manager = new DeviceBmsStatisticsListViewManager(slot.Device.BaseDevice);
                analogStatistics.Manager = new DeviceAnalogStatsListViewManager(new[] {slot.Channel});
                analogPacketStats.Manager = new OrderedObjectQueueStatisticsListViewManager(slot.Device.BaseDevice.DataPacketStatistics);
                irqStats.Manager = new DeviceIrqStatisticsListViewManager(slot.Device.BaseDevice);

                inverterStats.Manager = new TransactionManagerListViewManager<BaseInverterTransaction>(slot.Device.LastInverterCommStatistics);
                invStatus.Manager = BatterySlot.Device.BaseDevice.InverterStatisticsManager;
				// When the slot has no BMS channel, the ?. operator yields null and the manager
				// receives null statistics.
				bmsStats.Manager = new TransactionManagerListViewManager<BMSTransaction>(BatterySlot.BMSChannel ?.LastBmsCommStatistics);

                cableCanStats.Manager = new BelnoRo.CableUnlocker.Performance.CanStatsListViewManager(BatterySlot.CableUnlocker);
                cableHsiStats.Manager = new BelnoRo.CableUnlocker.Performance.CableHsiStatsListViewManager(BatterySlot.CableUnlocker);
            }

            // The control's own ValueChanged handler is detached while the device value is copied
            // in, so loading the value does not write it straight back to the device. The device's
            // change event is subscribed afterwards to keep the control in step.
            if (BatterySlot.Device != null)
            {
                numVrefCorrection.ValueChanged -= numVrefCorrection_ValueChanged;
                numVrefCorrection.Value = (decimal) BatterySlot.Device.VRefCorrection;
                numVrefCorrection.ValueChanged += numVrefCorrection_ValueChanged;

                BatterySlot.Device.VRefCorrectionChanged += DeviceOnVRefCorrectionChanged;
            }

            // Both pages are removed here so that UpdateStatisticsVisibility can add them back
            // without ever inserting a page twice. When added back they come after the
            // measurements page.
            TabControl.TabPages.Remove(statisticsTabPage);
            TabControl.TabPages.Remove(debugTabPage);
            UpdateStatisticsVisibility();
            NativeMethods.ResumeDrawing(this);
        }

        /// <summary>
        /// Shows or hides the statistics and debug pages and the debug-messages row of the message
        /// area to match MainForm.SecretsEnabled. Without a device it changes nothing, so the pages
        /// stay removed.
        /// </summary>
        private void UpdateStatisticsVisibility()
        {
            if (BatterySlot.Device == null)
            {
                return;
            }

            if(MainForm.SecretsEnabled)
            {
                // Row 0 of tableLayoutMessages holds flowLayoutPanel2 with cbShowDebugMessages; a
                // height of 30 shows it and 0 hides it.
                tableLayoutMessages.RowStyles[0].Height = 30;
                TabControl.TabPages.Add(statisticsTabPage);
                TabControl.TabPages.Add(debugTabPage);

                // Index 4 selects the 1000 ms polling interval.
                cbUpdateInterval.SelectedIndex = 4;
                // The handler is called directly because assigning an index that is already
                // selected raises no SelectedIndexChanged; this way the timer is started even on a
                // repeated call.
                cbUpdateInterval_SelectedIndexChanged(cbUpdateInterval, EventArgs.Empty);
            }
            else
            {
                tableLayoutMessages.RowStyles[0].Height = 0;
                // The timer is stopped so the hidden statistics views are no longer polled every
                // tick.
                timerDebugStats.Enabled = false;
                TabControl.TabPages.Remove(statisticsTabPage);
                TabControl.TabPages.Remove(debugTabPage);
            }
        }

        /// <summary>
        /// Work is queued to the GUI thread because the event may be raised elsewhere. The log is
        /// rebuilt because MessageLogUpdated drops debug messages unless secrets are enabled, so
        /// switching the setting changes which lines are shown.
        /// </summary>
        private void MainFormOnSecretsChanged(object sender, EventArgs eventArgs)
        {
            this.RunOnGuiAsync(delegate
            {
                UpdateStatisticsVisibility();
                
                richTextBoxMessages.Clear();
                PopulateMessageLog();
            });
        }

        /// <summary>
        /// Builds everything the designer does not: the bold log font, graphs, result tables,
        /// header wiring and progress view. With a device present it also fills the raw-sample
        /// channel pickers with the device's channels and preselects VbatA and VbatB.
        /// </summary>
        private void InitializeComponentCustom()
        {
            // _boldFont is derived from the log box font and used by SetTextColorByLevel for
            // message types whose numeric value is negative.
            _boldFont = new Font(richTextBoxMessages.Font, FontStyle.Bold);

            BackColor = SystemColors.Control;

            InitializeInnerTabControl();
            InitializeGraphs();
            InitializeDataGrid();
            InitializeRealTimeHeader();
            // Passing true sets realTimeSplitContainer.Panel1Collapsed, which hides the action
            // panel that sits in Panel1.
            UpdatePossibleActions(true);
            InitializeProgressRepresentation();

            if (BatterySlot.Device != null)
            {
                IDevice device = BatterySlot.Device.BaseDevice;
                cbChannelA.Items.AddRange(device.Channels.Cast<object>().ToArray());
                // Assigning a SelectedItem that is not in the list leaves the combo without a
                // selection.
                cbChannelA.SelectedItem = AdcChannel.VbatA;
                cbChannelB.Items.AddRange(device.Channels.Cast<object>().ToArray());
                cbChannelB.SelectedItem = AdcChannel.VbatB;
            }
        }

        /// <summary>
        /// Indices 0 to 5 point at the "Selected" images keyed in InitializeComponent; the matching
        /// "Deselected" images follow at 6 to 11, six places later.
        /// </summary>
        private void InitializeInnerTabControl()
        {
            progressTabPage.ImageIndex = 0;
            graphTabPage.ImageIndex = 1;
            numericTabPage.ImageIndex = 2;
            measurementsTabPage.ImageIndex = 3;
            statisticsTabPage.ImageIndex = 4;
            debugTabPage.ImageIndex = 5;
        }

        /// <summary>
        /// Rebuilds the whole view from Results in a fixed order. Providers must be registered
        /// before dynamic points so their curves exist, and ReChargeStarted resets chargerGraph
        /// before PopulateChargeGraph draws into it. Each phase also ticks a radio button, and the
        /// last one wins: recharge started shows the charge view, otherwise discharge data shows
        /// discharge over time, and otherwise the pre-charge step shows the charge view.
        /// </summary>
        private void PopulateAnalysis()
        {
            // Make sure the tables are 'empty' to begin with
            ResultsCleared(new ResetEventArgs(ResetEvent.InitialState));
            // update label values.
            UpdateGeneralTablesValues();
            // Add datacolumns
            PopulateDynamicDataDescriptions();
            // add data to prechargingtable
            PopulatePreChargingData();
            // Add data to dischargingtable
            PopulateDischargerData();
            // Add data to rechargingtable
            PopulateReChargingData();
            // Add data to chargegraph
            PopulateChargeGraph();
            // Add all dynamic datapoints (voltage curves)
            PopulateDynamicDataPoints();
            // Add measurement contents
            PopulateMeasurementDataPoints();
            // Add log to log textbox
            PopulateMessageLog();
            // The header and progress view are refreshed last, once the tables and log already
            // reflect the replayed data.
            realTimePanel.SetIdentifications(Parameters, true);
            progressRepresentation.SetAnalysisParameters(Parameters, Results);
        }

        /// <summary>
        /// Results is passed as the provider itself, so its dynamic channels become curves on the
        /// time-discharge and charger graphs.
        /// </summary>
        private void PopulateDynamicDataDescriptions()
        {
            DynamicDataProviderAdded(Results);
        }

        /// <summary>
        /// PreChargeStarted is skipped only when a last pre-charge point exists and its TimeMS is
        /// exactly 0. A null point or one at, say, 4200 ms switches to the charge view, and the
        /// tables are filled only when a point exists.
        /// </summary>
        private void PopulatePreChargingData()
        {
            IChargerData chargerPoint = Results.LastPreChargeDataPoint;
            if(chargerPoint == null || chargerPoint.TimeMS != 0)
            {
                PreChargeStarted();
            }
            if(chargerPoint != null)
            {
                UpdatePreChargeTableValues(chargerPoint);
            }
        }

        /// <summary>
        /// Replays all stored discharge points into both discharge graphs, then updates scales and
        /// the table from the last point and, when the discharge already finished, its summary.
        /// Layout is suspended here and resumed by FinishedPopulatingGraph.
        /// </summary>
        private void PopulateDischargerData()
        {
            List<IDischargerData> list = Results.GetDischargerData();

            if(list.Count > 0)
            {
                DischargeStarted();
            }

            timeDischargeGraph.SuspendLayout();
            capacityDischargeGraph.SuspendLayout();
            // This runs even for an empty list, so the graphs still pass through
            // FinishedPopulatingGraph and get their layout resumed.
            PopulateDischargeGraphs(list);
            if(list.Count > 0)
            {
                IDischargerData lastPoint = list[list.Count - 1];
                timeDischargeGraph.UpdateGraphScales();
                capacityDischargeGraph.UpdateGraphScales();
                UpdateDischargeTableValues(lastPoint);

                if(Results.FinishedDischarge)
                {
                    DischargeFinished();
                }
            }
            FinishedPopulatingGraph(timeDischargeGraph, ActiveGraph == GraphView.DischargeOverTime);
            FinishedPopulatingGraph(capacityDischargeGraph, ActiveGraph == GraphView.DischargeOverCapacity);
            // The list goes back to ObjectPool only after drawing and the table update, so this
            // call has to stay last.
            ObjectPool.ClearList(list);
        }

        /// <summary>
        /// Every replayed point is drawn as stored, so none of them is later removed as a
        /// provisional point and the smoothing rule applies between them.
        /// </summary>
        private void PopulateDischargeGraphs(List<IDischargerData> list)
        {
            foreach(IDischargerData data in list)
            {
                DrawTimeDischargeGraph(data, true);
                DrawCapacityDischargeGraph(data, true);
            }
        }

        /// <summary>
        /// AxisChange recomputes the axes from the new points. The finally block invalidates the
        /// graph only when the tab has focus and this graph is the one selected, so hidden graphs
        /// are not repainted.
        /// </summary>
        private void FinishedPopulatingGraph(ZedGraph.ZedGraphControl graph, bool active)
        {
            try
            {
                graph.AxisChange();
                graph.ResumeLayout();
            }
            finally
            {
                if(_hasFocus & active)
                {
                    // ensures the graph is refreshed (because of the timervariable failsafe check)
                    graph.Invalidate();
                }
            }
        }

        /// <summary>
        /// This only clears the charger graph and selects the charge view; the recharge points
        /// themselves are drawn by PopulateChargeGraph, which runs afterwards.
        /// </summary>
        private void PopulateReChargingData()
        {
            if(Results.StartedReCharge)
            {
                ReChargeStarted();
            }
        }

        /// <summary>
        /// Pre-charge and recharge points share one list and are drawn on the same graph. The
        /// recharge table takes the last point only when the recharge finished; the pre-charge
        /// table is filled by PopulatePreChargingData.
        /// </summary>
        private void PopulateChargeGraph()
        {
            List<IChargerData> list = Results.GetChargerData();

            chargerGraph.SuspendLayout();

            foreach(IChargerData d in list)
            {
                DrawChargeData(d, true);
            }

            if(list.Count > 0)
            {
                IChargerData point = list[list.Count - 1];

                if(Results.FinishedReCharge)
                {
                    UpdateReChargeTableValues(point);
                }

                chargerGraph.UpdateGraphScales();
            }

            FinishedPopulatingGraph(chargerGraph, ActiveGraph == GraphView.ChargeOverTime);
            ObjectPool.ClearList(list);
        }

        /// <summary>
        /// Populates the generel tabel (Labels).
        /// </summary>
        private void UpdateGeneralTablesValues()
        {
            // All general values come from one call that receives both the parameters and the
            // results.
            _analysisResults.SetAnalysis(Parameters, Results);
        }

        /// <summary>
        /// Replays the slot's whole message log with populating set to true, so individual messages
        /// do not scroll, and scrolls once at the end. On OutOfMemoryException the box is emptied.
        /// Drawing of the box is suspended for the replay and resumed afterwards.
        /// </summary>
        private void PopulateMessageLog()
        {
            NativeMethods.SuspendDrawing(richTextBoxMessages);
            try
            {
                // Count is read on every pass, so the loop works on the log as it is while it
                // runs.
                for(int i = 0; i < Results.SlotMessageLog.Count; ++i)
                {
                    LogMessage log = Results.SlotMessageLog[i];
                    AddLogMessageToRealTimeInfo(log);
                    MessageLogUpdated(log, true);
                }
                richTextBoxMessages.ScrollToCaret();
            }
            //If the result is too large
            catch(OutOfMemoryException)
            {
                richTextBoxMessages.Clear();
            }

            NativeMethods.ResumeDrawing(richTextBoxMessages);
        }

        /// <summary>
        /// Forwards the message to the header; when the header returns true, the splitter is
        /// recomputed from the header's height.
        /// </summary>
        private void AddLogMessageToRealTimeInfo(LogMessage logEntry)
        {
            if(realTimePanel.ReceivedLogMessage(logEntry))
            {
                updateSplitContainerHeight();
            }
        }

        /// <summary>
        /// Places the splitter at the header height plus SplitDistanceSpacing; a header 80 pixels
        /// tall gives 90. An InvalidOperationException from the assignment is ignored and the old
        /// distance stays.
        /// </summary>
        private void updateSplitContainerHeight()
        {
            try
            {
                splitContainerInsideTab.SplitterDistance = GetRequiredSplitterDistance();
            }
            catch(InvalidOperationException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// The points are copied to an array for the restore, and Release is called on each of them
        /// once the graphs have been fed.
        /// </summary>
        private void PopulateDynamicDataPoints()
        {
            List<IDynamicData> dataPoints = Results.GetDynamicData();
            RestoreDynamicData(Results, dataPoints.ToArray());
            dataPoints.ForEach(value => value.Release());
        }

        /// <summary>
        /// The measurements page is enabled only when there is data. Each row carries
        /// Results.StartTime so the item can show times relative to the analysis start.
        /// </summary>
        private void PopulateMeasurementDataPoints()
        {
            var measurementData = Results.GetMeasurementData();

            measurementsTabPage.Enabled = measurementData.Any();
            lvMeasurements.Items.AddRange(
                measurementData
                    .Select(s => new MeasurementDataListViewItem(s, Results.StartTime))
                    .Cast<ListViewItem>().ToArray());
        }

        /// <summary>
        /// ShowCurrent(true) re-applies visibility on every call. ShowImpedance returns early while
        /// IsShowingImpedance is already true, so here it only acts after impedance was hidden.
        /// Checking rbDischargeTime selects the same view again through its handler when the radio
        /// was not already checked.
        /// </summary>
        private void SetInitialGraphSettings()
        {
            ShowCurrent(true);
            ShowImpedance(true);
            SelectGraphView(GraphView.DischargeOverTime);
            rbDischargeTime.Checked = true;
        }

        /// <summary>
        /// Triggered when the analysis results are cleared.
        /// </summary>
        internal void ResultsCleared(ResetEventArgs reset)
        {
            try
            {
                if(reset.Event == ResetEvent.InitialState)
                {
                    ResetAnalysisSettings();
                }
                ResetAnalysisLog();
                ResetChargeData();
                ResetDischargeData(reset);
                ResetMeasurementData();

                _errorSolutionsPanel?.Close();
                // The field is cleared so that the next ShowErrorSolutions creates a new panel
                // instead of touching the closed one.
                _errorSolutionsPanel = null;
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
        }

        /// <summary>
        /// Resets what stays fixed for one analysis: the general table, log text, tab color,
        /// dynamic curves on the two time graphs, header identifications and progress view.
        /// </summary>
        private void ResetAnalysisSettings()
        {
            _analysisResults.ResetData();
            richTextBoxMessages.Clear();
            TabPage.ResetColor();
            timeDischargeGraph.RemoveAllDynamicCurves();
            capacityDischargeGraph.RemoveAllDynamicCurves();
            chargerGraph.RemoveAllDynamicCurves();
            realTimePanel.SetIdentifications(null, false);
            progressRepresentation.Reset();
            // The header has just been reset and may have a different height, so the splitter is
            // recomputed.
            updateSplitContainerHeight();
        }

        private void ResetAnalysisLog()
        {
            richTextBoxMessages.Clear();
        }

        /// <summary>
        /// Clearing _previousChargeStored makes the next DrawChargeData call start with
        /// RemoveLastPoints. _lastChargeTime is not reset here, which matters for the smoothing
        /// rule described at DrawChargeData.
        /// </summary>
        private void ResetChargeData()
        {
            _previousChargeStored = false;
            chargerGraph.ResetAll();
            _chargeResults.ResetData();
            _preChargeResults.ResetData();
            _reChargeResults.ResetData();
        }

        /// <summary>
        /// Resets the discharge state. The graphs get SetPreviousCycle only when more than one
        /// analysis ran and this is a NextCycle reset; for example AnalysisCount 2 with NextCycle
        /// keeps the previous-cycle handling, while InitialState or a first analysis calls
        /// ResetAll.
        /// </summary>
        private void ResetDischargeData(ResetEventArgs args)
        {
            _previousTimeDischargeStored = false;
            _previousCapacityDischargeStored = false;
            _dischargeResults.ResetData();

            // How the graph should be reset
            if(Results.AnalysisCount > 1 && args.Event == ResetEvent.NextCycle)
            {
                timeDischargeGraph.SetPreviousCycle();
                capacityDischargeGraph.SetPreviousCycle();
            }
            else
            {
                timeDischargeGraph.ResetAll();
                capacityDischargeGraph.ResetAll();
            }
        }

        /// <summary>
        /// The pooled measurement objects are collected before the items are cleared and released
        /// only after the list is empty, so no visible row refers to released data. The register
        /// list is cleared as well because it shows details of the selected measurement.
        /// </summary>
        private void ResetMeasurementData()
        {
            measurementsTabPage.Enabled = false;
            var data =
                lvMeasurements.Items.Cast<MeasurementDataListViewItem>()
                    .Select(l => l.MeasurementData)
                    .ToList();
            lvMeasurements.BeginUpdate();
            lvMeasurements.Items.Clear();
            lvMeasurements.EndUpdate();
            lviewRegisters.BeginUpdate();
            lviewRegisters.Items.Clear();
            lviewRegisters.EndUpdate();

            data.ForEach(l => l.Release());
        }

        /// <summary>
        /// Only clears _hasFocus, which stops the graph invalidations that depend on it until
        /// GainFocus sets it again.
        /// </summary>
        public void DestroyListener()
        {
            _hasFocus = false;
        }

        /// <summary>
        /// Runs on the GUI thread. It returns early when neither the allowed commands nor the panel
        /// state has changed; the state is compared with the value that would be written to
        /// Panel1Collapsed. Missing commands are stored as JalmetecFsmCommands.None.
        /// </summary>
        internal void UpdatePossibleActions(bool displayPanel)
        {
            // RunOnGui runs the lambda on the GUI thread; the null checks throw
            // NullReferenceException before any state is compared.
            this.RunOnGui(() =>
            {
                // HACK
                if(BatterySlot == null)
                {
                    throw new NullReferenceException(nameof(BatterySlot));
                }
                if(realTimeSplitContainer == null)
                {
                    throw new NullReferenceException(nameof(realTimeSplitContainer));
                }
                if(actionPanel == null)
                {
                    throw new NullReferenceException(nameof(actionPanel));
                }
                // End HACK
                
                if(BatterySlot.AllowedCommands?.AllowedCommands == _possibleCommands &&
                   displayPanel == realTimeSplitContainer.Panel1Collapsed)
                {
                    return;
                }

                _possibleCommands = BatterySlot.AllowedCommands?.AllowedCommands ?? JalmetecFsmCommands.None;
                // A NullReferenceException is swallowed after _possibleCommands was already
                // stored, so a repeat call with the same commands and panel state returns early.
                try
                {
                    realTimeSplitContainer.Panel1Collapsed = displayPanel;
                    actionPanel.UpdatePossibleActions(BatterySlot, true);
                    UpdateLastWarningState();
                }
                catch(NullReferenceException)
                {
                    // STUPID .Net framework.
                    // Not interested in this exception.
                }
            });
        }

        /// <summary>
        /// Idle data only shows a voltage; the other five header values are passed as NaN. The
        /// voltage is kept because AnalysisFinished compares it with the device's minimum voltage.
        /// </summary>
        internal void IdleDataAdded(IIdleData data)
        {
            try
            {
                realTimePanel.SetRealTimeHeader(data.VBat, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

                _lastBatteryVoltage = data.VBat;
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, nameof(IdleDataAdded));
            }
        }

        /// <summary>
        /// Updates only the header and the last voltage; no graph or table is touched for this
        /// data.
        /// </summary>
        internal void UpdatePrimeChargeData(IChargerData data)
        {
            try
            {
                realTimePanel.SetRealTimeHeader(data.VBat, double.NaN, data.ChargeCurrent, double.NaN, data.Capacity_Ah, data.Energy_Wh);

                _lastBatteryVoltage = data.VBat;
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
        }

        /// <summary>
        /// A repeated state is ignored. On Disconnected the header's Disconnected call comes before
        /// the new state text is set.
        /// </summary>
        internal void BatterySlotStateChanged(GuiBatteryState state)
        {
            if (_currentState == state)
            {
                return;
            }

            _currentState = state;
            if(state == GuiBatteryState.Disconnected)
            {
                realTimePanel.Disconnected();
            }
            realTimePanel.SetStateText(StateTextTranslator.ToName(state));
            progressRepresentation.SetGUIStateName(state);
        }

        /// <summary>
        /// Applies new parameters to the header, progress view and general table, switches back to
        /// the default graph view and notifies the tab page. Any exception is logged and not
        /// rethrown.
        /// </summary>
        internal void AnalysisStarted(IAnalysisParameters parameters)
        {
            try
            {
                realTimePanel.SetIdentifications(parameters, true);
                progressRepresentation.SetAnalysisParameters(parameters, Results);
                UpdateGeneralTablesValues();
                SetInitialGraphSettings();

                TabPage.AnalysisStarted();
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
        }

        internal void DurationUpdated(TimeSpan duration)
        {
            try
            {
                _analysisResults.SetDuration(duration);
                realTimePanel.SetDuration(duration);
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
        }

        /// <summary>
        /// Take pairs with the Release in ResetMeasurementData for rows added while the analysis
        /// runs.
        /// </summary>
        internal void MeasurementDataAdded(IMeasurementData data)
        {
            measurementsTabPage.Enabled = true;

            MeasurementDataListViewItem listViewItem = new MeasurementDataListViewItem(data, Results.StartTime);
            lvMeasurements.Items.Add(listViewItem);

            data.Take(); // restored from pool
        }

        /// <summary>
        /// Checking the radio button switches ActiveGraph through rbChargeTime_CheckedChanged.
        /// </summary>
        internal void PreChargeStarted()
        {
            rbChargeTime.Checked = true;
        }

        /// <summary>
        /// The tables take every point, stored or not; the stored flag only affects how the graph
        /// keeps or replaces the point.
        /// </summary>
        internal void PreChargeDataAdded(IChargerData data, bool stored)
        {
            UpdatePreChargeTableValues(data);
            UpdateChargeGraph(data, stored);
        }

        /// <summary>
        /// chargerGraph is invalidated in finally, so it is repainted even when the table update
        /// throws.
        /// </summary>
        internal void PreChargeFinished()
        {
            try
            {
                IChargerData lastPoint = Results.LastPreChargeDataPoint;
                UpdatePreChargeTableValues(lastPoint);
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }

            finally
            {
                chargerGraph.Invalidate();
            }
        }

        /// <summary>
        /// Zeroing the baselines makes the first stored point of a cycle draw an extra capacity
        /// point at 0 Ah, and also an extra time point at 0 ms when it arrives within
        /// SmoothGraphMinimumTimeMS. From the second analysis on, both discharge graphs are
        /// cleared.
        /// </summary>
        internal void DischargeStarted()
        {
            _lastDischargeTime = 0;
            _lastDischargeCapacity = 0;

            if(Results.AnalysisCount > 1)
            {
                timeDischargeGraph.ResetAll();
                capacityDischargeGraph.ResetAll();
            }

            rbDischargeTime.Checked = true;
        }

        /// <summary>
        /// Shows the loaded and unloaded voltage, current, impedance, capacity and energy in the
        /// header, then updates the table and both graphs. In finally a stored point still advances
        /// _lastDischargeCapacity even when drawing threw before DrawCapacityDischargeGraph could
        /// set it.
        /// </summary>
        internal void DischargeDataAdded(IDischargerData data, bool stored)
        {
            try
            {
                realTimePanel.SetRealTimeHeader(
                    data.VBatLoad,
                    data.VBatUnLoad,
                    data.DischargeCurrent,
                    data.Impedance,
                    data.Capacity_Ah,
                    data.Energy_Wh);

                UpdateDischargeTableValues(data);
                UpdateTimeDischargeGraph(data, stored);
                UpdateCapacityDischargeGraph(data, stored);

                timeDischargeGraph.UpdateGraphScales();
                capacityDischargeGraph.UpdateGraphScales();
                _lastBatteryVoltage = data.VBatLoad;
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, nameof(DischargeDataAdded));
            }
            finally
            {
                if(stored)
                {
                    _lastDischargeCapacity = data.Capacity_Ah;
                }
            }
        }

        /// <summary>
        /// ResumeLayout runs in finally so that every SuspendLayout here is matched even when
        /// drawing fails.
        /// </summary>
        private void UpdateTimeDischargeGraph(IDischargerData data, bool stored)
        {
            try
            {
                timeDischargeGraph.SuspendLayout();
                DrawTimeDischargeGraph(data, stored);
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
            finally
            {
                timeDischargeGraph.ResumeLayout(); // does an internal Matrix creation and should be executed everytime
                if(_hasFocus && ActiveGraph == GraphView.DischargeOverTime)
                {
                    // ensures the graph is refreshed (because of the timervariable failsafe check)
                    timeDischargeGraph.Invalidate();
                }
            }
        }

        /// <summary>
        /// A point that is not stored is provisional: it is drawn, and the next call removes it
        /// with RemoveLastPoints. A stored point arriving less than SmoothGraphMinimumTimeMS after
        /// the last stored one first repeats its values at the old time, which gives a step instead
        /// of a slope. For example, last stored at 10000 ms and new stored at 10400 ms: the
        /// difference 400 is below 1000, so points are added at 10000 and 10400.
        /// </summary>
        private void DrawTimeDischargeGraph(IDischargerData data, bool stored)
        {
            if(!_previousTimeDischargeStored)
            {
                timeDischargeGraph.RemoveLastPoints();
            }

            // The subtraction is on ulong. If the new time is earlier than the last stored one,
            // for example 200 after 5000, it wraps to a huge value and no extra point is added.
            // The & operator evaluates both operands.
            if((data.TimeMS - _lastDischargeTime < SmoothGraphMinimumTimeMS) & stored)
            {
                AddTimedDischargePoints(_lastDischargeTime, data);
            }

            AddTimedDischargePoints(data.TimeMS, data);

            if(stored)
            {
                _previousTimeDischargeStored = true;
                _lastDischargeTime = data.TimeMS;
            }
            else
            {
                _previousTimeDischargeStored = false;
            }
        }

        /// <summary>
        /// The value arrays must match the curve order built in CreateTimeDischargeGraph: four base
        /// values, plus steer current, Vdda, DAC voltage and inverter temperature when
        /// NetworkDetector.RunningAtHome adds those four curves.
        /// </summary>
        private void AddTimedDischargePoints(ulong timeMS, IDischargerData data)
        {
            if (NetworkDetector.RunningAtHome)
            {
                timeDischargeGraph.AddPoint(
                    GetDoubleTimeFromMS(timeMS),
                    BatterySlot.IsDemoSlot,
                    new[]
                    {
                    data.VBatLoad,
                    data.VBatUnLoad,
                    data.DischargeCurrent,
                    data.Impedance,
                    data.SteerCurrent,
                    data.Vdda,
                    data.DacOutputVoltage,
                    data.InverterTemperature
                    }
                    );
            }
            else
            {
                timeDischargeGraph.AddPoint(
                 GetDoubleTimeFromMS(timeMS),
                 BatterySlot.IsDemoSlot,
                 new[]
                 {
                    data.VBatLoad,
                    data.VBatUnLoad,
                    data.DischargeCurrent,
                    data.Impedance
                 }
                 );
            }
        }

        /// <summary>
        /// Same pattern as UpdateTimeDischargeGraph, for the capacity graph.
        /// </summary>
        private void UpdateCapacityDischargeGraph(IDischargerData data, bool stored)
        {
            try
            {
                capacityDischargeGraph.SuspendLayout();
                DrawCapacityDischargeGraph(data, stored);
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
            finally
            {
                capacityDischargeGraph.ResumeLayout(); // does an internal Matrix creation and should be executed everytime
                if(_hasFocus && ActiveGraph == GraphView.DischargeOverCapacity)
                {
                    // ensures the graph is refreshed (because of the timervariable failsafe check)
                    capacityDischargeGraph.Invalidate();
                }
            }
        }

        /// <summary>
        /// Every stored point first repeats its values at the previous stored capacity and then at
        /// its own capacity. For example, last 1.20 Ah and new 1.25 Ah give points at 1.20 and 1.25
        /// carrying the new values. Points that are not stored are drawn once and removed on the
        /// next call.
        /// </summary>
        private void DrawCapacityDischargeGraph(IDischargerData data, bool stored)
        {
            if(!_previousCapacityDischargeStored)
            {
                capacityDischargeGraph.RemoveLastPoints();
            }
            
            if(stored)
            {
                AddCapacityDischargePoints(_lastDischargeCapacity, data);
            }

            AddCapacityDischargePoints(data.Capacity_Ah, data);

            if(stored)
            {
                _lastDischargeCapacity = data.Capacity_Ah;
                _previousCapacityDischargeStored = true;
            }
            else
            {
                _previousCapacityDischargeStored = false;
            }
        }

        /// <summary>
        /// The four values line up with the four curves of CreateCapacityDischargeGraph; this graph
        /// has no extra curves for RunningAtHome.
        /// </summary>
        private void AddCapacityDischargePoints(double capacity, IDischargerData data)
        {
            capacityDischargeGraph.AddPoint(
                capacity,
                BatterySlot.IsDemoSlot,
                new[]
                {
                    data.VBatLoad,
                    data.VBatUnLoad,
                    data.DischargeCurrent,
                    data.Impedance
                }
                );
        }

        /// <summary>
        /// Both discharge graphs are invalidated in finally, so they repaint even when the summary
        /// table throws.
        /// </summary>
        internal void DischargeFinished()
        {
            try
            {
                _dischargeResults.DischargeFinished(Results, Parameters);
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
            finally
            {
                timeDischargeGraph.Invalidate();
                capacityDischargeGraph.Invalidate();
            }
        }

        /// <summary>
        /// Only the voltage and charge current are known at this stage; the other header fields get
        /// NaN.
        /// </summary>
        internal void DelayForChargeData(IChargerData data)
        {
            realTimePanel.SetRealTimeHeader(data.VBat, double.NaN, data.ChargeCurrent, double.NaN, double.NaN, double.NaN);
        }

        /// <summary>
        /// Clearing chargerGraph means the pre-charge curve disappears once the recharge starts.
        /// </summary>
        internal void ReChargeStarted()
        {
            chargerGraph.ResetAll();
            rbChargeTime.Checked = true;
        }

        internal void ReChargeDataAdded(IChargerData data, bool stored)
        {
            UpdateReChargeTableValues(data);
            UpdateChargeGraph(data, stored);
        }

        /// <summary>
        /// Reads the final point from Results instead of taking it as an argument.
        /// </summary>
        internal void ReChargeFinished()
        {
            IChargerData lastPoint = Results.LastReChargeDataPoint;
            UpdateReChargeTableValues(lastPoint);
        }

        /// <summary>
        /// Live messages use populating set to false, so each one scrolls the log to the caret.
        /// </summary>
        internal void MessageLogUpdated(LogMessage message)
        {
            MessageLogUpdated(message, false);
        }

        /// <summary>
        /// Debug messages are shown only when both cbShowDebugMessages is checked and secrets are
        /// enabled. A separator line goes before a message whose State differs from the previous
        /// one, but not before the very first message. Warnings and higher, and debug messages, are
        /// colored. The header is then told about the message, and exceptions from a full or
        /// disposed box are absorbed.
        /// </summary>
        private void MessageLogUpdated(LogMessage message, bool populating)
        {
            if(message.Type == MessageType.Debug)
            {
                if(!cbShowDebugMessages.Checked || !MainForm.SecretsEnabled)
                {
                    return;
                }
            }

            try
            {
                if (_lastLogState != message.State && _lastLogState != null)
                {
                    richTextBoxMessages.AppendText("---------------------------------------------------------------------------------------------------------------------------------------------------------\r\n");
                }
                _lastLogState = message.State;
                // The lengths before and after the append delimit exactly this message's text for
                // coloring.
                int start = richTextBoxMessages.TextLength;
                richTextBoxMessages.AppendText(message.ToString());
                int end = richTextBoxMessages.TextLength;

                if((int) message.Type >= (int) MessageType.Warning || message.Type == MessageType.Debug)
                {
                    SetTextColorByLevel(start, end, message.Type);
                }

                if(!populating)
                {
                    richTextBoxMessages.ScrollToCaret();
                }
                
                // this function will handle if the message should be visible
                AddLogMessageToRealTimeInfo(message);
            }
            //If the message log is too large
            catch(OutOfMemoryException)
            {
                richTextBoxMessages.Clear();
            }
            // Desposed when the slot is closed.
            // HACK
            catch(ObjectDisposedException)
            {
                // nothing to do.
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e);
            }
        }

        /// <summary>
        /// Scrolls again after a resize so the newest log line stays in view.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            richTextBoxMessages.ScrollToCaret();
        }

        /// <summary>
        /// The back and fore colors come from MessageType extension methods and apply to the
        /// selected range. The font choice is bold for types whose numeric value is below zero and
        /// the normal font otherwise.
        /// </summary>
        private void SetTextColorByLevel(int start, int end, MessageType type)
        {
            richTextBoxMessages.Select(start, end - start);
            richTextBoxMessages.SelectionBackColor = type.GetBackColor();
            richTextBoxMessages.SelectionColor = type.GetForeColor();
            richTextBoxMessages.SelectionLength = 0;
            richTextBoxMessages.SelectionFont = (int) type < 0 ? _boldFont : richTextBoxMessages.Font;
        }

        /// <summary>
        /// Resets the duration, notifies the tab page, shows the quick-test dialog for quick tests,
        /// may open the result file, and finally shows error solutions if the slot has any.
        /// </summary>
        internal void AnalysisFinished()
        {
            realTimePanel.ResetDuration();
            TabPage.AnalysisFinished();

            if(Parameters.IsQuickTest)
            {
                Program.ShowDialog(new QuickTestResult(BatterySlot, TabPage));
            }

            // All six conditions must hold: no MustCharge, not a quick test, last voltage at or
            // below the device minimum, a result path exists, no pending operator actions and
            // auto-close not blocked. For example, with a 10.5 V minimum, a last voltage of 10.4 V
            // opens the result tab.
            if (!Parameters.MeasurementParams.MustCharge && !Parameters.IsQuickTest
                && _lastBatteryVoltage <= BatterySlot.DeviceRatings.MinimumVoltage && TabPage.ResultFilePath != null
                && !BatterySlot.HaveOperatorActionsPending && !BatterySlot.BlockAutoCloseOnFinish)
            {
                Program.OpenResultTab(TabPage.ResultFilePath);
            }

            ShowErrorSolutions();
        }

        internal void AnalysisAborted()
        {
            realTimePanel.ResetDuration();
            TabPage.AnalysisAborted();

            // if the device was disconnected while running any occured errors should be shown
            if(NetworkDetector.RunningAtHome)
            {
                ShowErrorSolutions();
            }
        }

        /// <summary>
        /// Returns early when the slot is disconnected or has no solutions. Otherwise the panel
        /// text is the last log message of Error level or above, or Strings.MeasurementError when
        /// there is none. MustPreCharge is passed as false when Parameters is null, and the overlay
        /// counter is raised before the panel appears and lowered when it closes.
        /// </summary>
        private void ShowErrorSolutions()
        {
            var solutions = BatterySlot.ErrorSolutions;
            if(!BatterySlot.IsConnected || solutions == null || !solutions.Any())
            {
                return;
            }

            LogMessage errorCode = Results.SlotMessageLog.LastOrDefault(log => (int)log.Type >= (int)MessageType.Error);
            string text = errorCode != null ? errorCode.Message : Strings.MeasurementError;
            OverlayPanelOpened();
            _errorSolutionsPanel = ErrorSolutionsOverlayPanel.ShowPanelDialog(this, solutions, text, Parameters?.MeasurementParams.MustPreCharge ?? false, PanelOnChoiceMade);
            _errorSolutionsPanel.PanelClosed += (sender, args) => OverlayPanelClosed();
        }

        /// <summary>
        /// Number of overlay panels currently open; the control's children are disabled on the step
        /// from 0 to 1 and enabled again on the step back to 0.
        /// </summary>
        private int _openedOverlayPanels;

        /// <summary>
        /// Only the first panel disables the children; later panels just refresh the tab state.
        /// </summary>
        private void OverlayPanelOpened()
        {
            if (++_openedOverlayPanels > 1)
            {
                //update the state before opening another panel because
                //it could be that the GUI is still in calibration state
                //while we want the offline state in the tab icon
                TabPage.UpdateBatterySlotState(BatterySlot, true);
                return;
            }

            TabPage.UpdateBatterySlotState(BatterySlot, true);
            foreach(Control control in Controls)
            {
                control.Enabled = false;
            }
        }

        /// <summary>
        /// With two panels open, closing one leaves the count at 1, so only the state is refreshed
        /// and the children stay disabled until the last panel closes.
        /// </summary>
        private void OverlayPanelClosed()
        {
            if (--_openedOverlayPanels >= 1)
            {
                //update the state because the slot state could have switched (for example from charging to demo discharge gui state)
                TabPage.UpdateBatterySlotState(BatterySlot, false);
                return;
            }

            //enable all controls and update the state because the last panel is closed
            foreach (Control control in Controls)
            {
                control.Enabled = true;
            }
            TabPage.UpdateBatterySlotState(BatterySlot, false);
        }

        /// <summary>
        /// The close handler is attached before the panel is shown, so the counter is lowered when
        /// the firmware update panel closes.
        /// </summary>
        internal void ShowFirmwareUpdateGUI(BootloadDevice bootDevice)
        {
            FirmwareUpdateOverlayPanel overlayPanel = new FirmwareUpdateOverlayPanel();
            overlayPanel.SetSlotAction(BatterySlot, new FirmwareUpdateAction(bootDevice));
            overlayPanel.PanelClosed += (sender, args) => OverlayPanelClosed();
            OverlayPanelOpened();
            overlayPanel.ShowPanel(this);
        }

        /// <summary>
        /// Adds a new dynamic data provider (devicechannel) to the dataseries.
        /// </summary>
        /// <param name="provider">Specific device for a dynamic datatype series.</param>
        internal void DynamicDataProviderAdded(IDynamicDataProvider provider)
        {
            try
            {
                timeDischargeGraph.AddDynamicDataProvider(provider, Colors);
                chargerGraph.AddDynamicDataProvider(provider, Colors);
            }
            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, "WTF is deze?!?!");
            }
        }

        /// <summary>
        /// Maps a data type to the axis location value used for its curve. Capacity and Energy
        /// share the amperes location, for example Voltage gives 0.9, and Frequency, Time and other
        /// types throw NotSupportedException.
        /// </summary>
        internal static double GetDynamicTypeOffset(DynamicDataTypes type)
        {
            switch(type)
            {
            case DynamicDataTypes.Voltage:
                return LocationVoltage;
            case DynamicDataTypes.Current:
                return LocationAmperes;
            case DynamicDataTypes.Resistance:
                return LocationImpedance;
            case DynamicDataTypes.Temperature:
                return LocationTemperature;
            case DynamicDataTypes.Capacity:
            case DynamicDataTypes.Energy:
                return LocationAmperes;
            case DynamicDataTypes.Percentage:
                return LocationPercentage;
            default:
                throw new NotSupportedException(Core.Utils.Format("Can't handle DynamicdDataType.{0}", type));
            }
        }

        /// <summary>
        /// Percentage may start at 0; the other supported types use MinimumAllowedYValue, 0.5. Any
        /// other type throws.
        /// </summary>
        internal static double GetDynamicTypeMinimumValue(DynamicDataTypes type)
        {
            switch(type)
            {
            case DynamicDataTypes.Voltage:
            case DynamicDataTypes.Current:
            case DynamicDataTypes.Resistance:
            case DynamicDataTypes.Temperature:
            case DynamicDataTypes.Capacity:
            case DynamicDataTypes.Energy:
                return MinimumAllowedYValue;
            case DynamicDataTypes.Percentage:
                return 0;
            default:
                throw new NotSupportedException(Core.Utils.Format("Can't handle DynamicdDataType.{0}", type));
            }
        }

        /// <summary>
        /// Frequency and Time are accepted here but not by the other two lookups.
        /// </summary>
        internal static double GetDynamicTypeStepSize(DynamicDataTypes type)
        {
            // Frequency shares the amperes step, and Capacity and Energy use MinimumAllowedYValue,
            // 0.5, as their step.
            switch(type)
            {
            case DynamicDataTypes.Frequency:
            case DynamicDataTypes.Current:
                return StepSizeAmperesScale;
            case DynamicDataTypes.Voltage:
                return StepSizeVoltageScale;
            case DynamicDataTypes.Resistance:
                return StepSizeImpedanceScale;
            case DynamicDataTypes.Time:
                return StepSizeTimeScale;
            case DynamicDataTypes.Percentage:
                return StepSizePercentageScale;
            case DynamicDataTypes.Temperature:
                return StepSizeTemperature;
            case DynamicDataTypes.Capacity:
            case DynamicDataTypes.Energy:
                return MinimumAllowedYValue;
            default:
                throw new NotSupportedException(Core.Utils.Format("Can't handle DynamicdDataType.{0}", type));
            }
        }

        /// <summary>
        /// Sends values in batches that share one RawXValue, as DynamicDataAdded expects. Only
        /// neighboring values are grouped: x values 100, 100, 200, 100 make three batches. Layout
        /// is suspended on both time graphs and resumed after the scales are updated.
        /// </summary>
        private void RestoreDynamicData(IDynamicDataProvider provider, IDynamicData[] values)
        {
            if(values.Length == 0)
            {
                return;
            }

            List<IDynamicData> bulkValues = new List<IDynamicData>();
            double lastValue = values.First().RawXValue;

            timeDischargeGraph.SuspendLayout();
            chargerGraph.SuspendLayout();
            foreach(IDynamicData value in values)
            {
                if(value.RawXValue != lastValue)
                {
                    DynamicDataAdded(provider, bulkValues.ToArray());
                    bulkValues.Clear();
                    lastValue = value.RawXValue;
                }

                bulkValues.Add(value);
            }

            if(bulkValues.Count > 0)
            {
                DynamicDataAdded(provider, bulkValues.ToArray());
            }

            timeDischargeGraph.UpdateGraphScales();
            chargerGraph.UpdateGraphScales();
            timeDischargeGraph.ResumeLayout();
            chargerGraph.ResumeLayout();
            bulkValues.Clear();
        }

        /// <summary>
        /// Routes one batch to a graph by its time, with x measured from the start of its phase.
        /// Before discharge with pre-charge started and no recharge it goes to the charger graph;
        /// between discharge and recharge start to the discharge graph; after recharge start to the
        /// charger graph. For example, discharge start 10 min and value at 30 min gives x = 20 min.
        /// Times exactly equal to a start time match no branch and are dropped without a log entry.
        /// </summary>
        internal void DynamicDataAdded(IDynamicDataProvider provider, IDynamicData[] values)
        {
            // Nothing todo when we don't have any points
            if(values.Length == 0)
            {
                return;
            }
            // All values within this array has got the same X-value
            TimeSpan time = new TimeSpan((long) values[0].RawXValue * TimeSpan.TicksPerMillisecond);

            // First determine if the values is used in the bottom chart, ChargerGraph
            if(time < Results.DischargeStartTime && !Results.StartedReCharge && Results.StartedPreCharge)
            {
                // GetDoubleTimeFromMS takes a double here; the fraction of a millisecond is cut
                // off by its ulong cast.
                double doubleTime = GetDoubleTimeFromMS(time.Subtract(Results.PreChargeStartTime).TotalMilliseconds);
                chargerGraph.AddDynamicData(doubleTime, provider, values);
            }

            // Second, determine if the values is used in the top voltageChart, DischargeGraph
            else if(time > Results.DischargeStartTime && time < Results.ReChargeStartTime)
            {
                double doubleTime = GetDoubleTimeFromMS(time.Subtract(Results.DischargeStartTime).TotalMilliseconds);
                timeDischargeGraph.AddDynamicData(doubleTime, provider, values);
            }

            // Third, determine if the values is used in the bottom chart, ChargerGraph
            else if(time > Results.ReChargeStartTime)
            {
                double doubleTime = GetDoubleTimeFromMS(time.Subtract(Results.ReChargeStartTime).TotalMilliseconds);
                chargerGraph.AddDynamicData(doubleTime, provider, values);
            }

            // If non of the checks above matches the value, log it and move on
            else if(time < Results.DischargeStartTime && !Results.StartedReCharge)
            {
                BatterySlot.LogError(Source.GUI, "Failed to add dynamic data at time: {0}", time);
            }
        }

        /// <summary>
        /// The counter is tied to PanelShown, not to creation, so a monitor that is never shown
        /// leaves the children enabled.
        /// </summary>
        internal IProgressMonitor CreateProgressMonitor(string title)
        {
            var progressMonitor = new ProgressMonitor()
            {
                Title = title, ParentControl = this
            };
            progressMonitor.PanelShown += (sender, args) => OverlayPanelOpened();
            progressMonitor.PanelClosed += (sender, args) => OverlayPanelClosed();
            return progressMonitor;
        }
 
        /// <summary>
        /// The panel is shown at once and returned so the caller can keep a handle to the open
        /// question.
        /// </summary>
        internal IOperatorQuestion AskOperatorQuestion(string title, string message, MessageBoxButtons buttons, Action<object, DialogResult> callback)
        {
            OperatorQuestionOverlayPanel panel = new OperatorQuestionOverlayPanel(title, message, buttons, callback);
            panel.PanelShown += (sender, args) => OverlayPanelOpened();
            panel.PanelClosed += (sender, args) => OverlayPanelClosed();
            panel.ShowPanel(this);
            return panel;
        }

        internal void DeviceDisconnected()
        {
        }

        Bitmap IImageProvider.GetChargeGraph(Rectangle docSize)
        {
            // RunOnGui renders on the GUI thread and hands the bitmap back to the caller.
            return this.RunOnGui(() => CreateBitmapFromGraph(chargerGraph, docSize));
        }

        Bitmap IImageProvider.GetDischargeTimeGraph(Rectangle docSize)
        {
            return this.RunOnGui(() => CreateBitmapFromGraph(timeDischargeGraph, docSize));
        }

        Bitmap IImageProvider.GetDischargeCapacityGraph(Rectangle docSize)
        {
            return this.RunOnGui(() => CreateBitmapFromGraph(capacityDischargeGraph, docSize));
        }

        /// <summary>
        /// UpdateCurrentShownGraph runs after the render so the visibility of the three graphs
        /// matches ActiveGraph again.
        /// </summary>
        private Bitmap CreateBitmapFromGraph(JalmetecZedGraphControl graph, Rectangle docSize)
        {
            Bitmap bmp = graph.CreateBitmapFromGraph(docSize);
            
            UpdateCurrentShownGraph();
            return bmp;
        }

        /// <summary>
        /// Updates the visibility of the current shown graph.
        /// </summary>
        private void UpdateCurrentShownGraph()
        {
            // ZedGraph makes each graph's window in its constructor, before the page has its own. Windows
            // moves them all into the page when the page's window is made; Mono moves only those visible
            // when the page is first shown, so all stay visible until then (the page's VisibleChanged).
            if(!graphTabPage.Created)
            {
                return;
            }
            // Exactly one graph is visible, and the undo-zoom button follows the zoom state of
            // that graph.
            chargerGraph.Visible = ActiveGraph == GraphView.ChargeOverTime;
            capacityDischargeGraph.Visible = ActiveGraph == GraphView.DischargeOverCapacity;
            timeDischargeGraph.Visible = ActiveGraph == GraphView.DischargeOverTime;
            btUndoZoom.Enabled = IsZoomed;
        }

        /// <summary>
        /// The VisibleChanged hook applies the graph visibility once the page becomes visible,
        /// which UpdateCurrentShownGraph skips until the page is created.
        /// </summary>
        private void InitializeGraphs()
        {
            graphTabPage.VisibleChanged += (sender, args) => UpdateCurrentShownGraph();
            CreateTimeDischargeGraph();
            CreateCapacityDischargeGraph();
            CreateChargeGraph();
        }

        /// <summary>
        /// The curve order here must match the value arrays in AddTimedDischargePoints. On demo
        /// slots the graph is switched to demo mode before InitializeGraph, and zoom events update
        /// the undo button.
        /// </summary>
        private void CreateTimeDischargeGraph()
        {
            List<JalmetecZedGraphCurve> curves = new List<JalmetecZedGraphCurve>
            {
                // CURRENT CURVES
                new JalmetecZedGraphCurve(Strings.GeneralLoadVoltageWithUnit,
                    Strings.GeneralVoltageWithUnit, Color.Red,
                    StepSizeVoltageScale, LocationVoltage, LocationAmperes),
                // OCV CURVE
                new JalmetecZedGraphCurve(Strings.GeneralOpenVoltageWithUnit,
                    Color.LightGray, 0),
                // CURRENT CURVE
                new JalmetecZedGraphCurve(Strings.GeneralCurrentWithUnit,
                    Strings.GeneralCurrentWithUnit,JalmetecColors.Blue, StepSizeAmperesScale, LocationAmperes, LocationAmperes),
                // IMPEDANCE CURVE
                new JalmetecZedGraphCurve(Strings.GeneralImpedanceWithUnit,
                    Strings.GeneralImpedanceWithUnit, Color.Green, StepSizeImpedanceScale,
                    LocationImpedance, LocationAmperes)
            };

            // These four extra curves correspond to the last four of the eight values
            // AddTimedDischargePoints sends when RunningAtHome is true.
            if(NetworkDetector.RunningAtHome)
            {
                curves.AddRange(new[]
                {
                    //STEER CURRENT CURVE
                    new JalmetecZedGraphCurve(Strings.SetCurrentWithUnit, Color.LightSalmon, 2),
                    // VDDA CURVE
                    new JalmetecZedGraphCurve(Strings.VddaUnit,
                        Color.Pink, 0),
                    // VDAC CURVE
                    new JalmetecZedGraphCurve(Strings.VdacUnit,
                        Color.DarkMagenta, 0),
                    // INVERTER TEMP CURVE
                    new JalmetecZedGraphCurve(Strings.InverterTemperatureWithUnit,
                        Strings.GeneralTemperatureWithUnit, Color.RosyBrown, StepSizePercentageScale, LocationPercentage, LocationAmperes)
                });
            }

            if(BatterySlot.IsDemoSlot)
            {
                timeDischargeGraph.SetDemoDeviceGraph();
            }

            timeDischargeGraph.InitializeGraph(Strings.GeneralTimeResults, GetJalmetecZedGraphTimeCurve(), curves.ToArray());
            timeDischargeGraph.ZoomEvent += graphZoomEventHandler;
        }

        /// <summary>
        /// Uses the same four curves as the time graph. The X descriptor is a one-minute step like
        /// the time axis, and MakeCapacityGraph then runs after InitializeGraph so its linear
        /// capacity axis settings are the ones that remain.
        /// </summary>
        private void CreateCapacityDischargeGraph()
        {
            JalmetecZedGraphCurve[] curves = {
                // CURRENT CURVES
                new JalmetecZedGraphCurve(Strings.GeneralLoadVoltageWithUnit,
                    Strings.GeneralVoltageWithUnit, Color.Red, StepSizeVoltageScale,
                    LocationVoltage, LocationAmperes),
                // OCV CURVE
                new JalmetecZedGraphCurve(Strings.GeneralOpenVoltageWithUnit,
                    Color.LightGray, 0),
                // CURRENT CURVE
                new JalmetecZedGraphCurve(Strings.GeneralCurrentWithUnit,
                    Strings.GeneralCurrentWithUnit, JalmetecColors.Blue, StepSizeAmperesScale, LocationAmperes, LocationAmperes),
                // IMPEDANCE CURVE
                new JalmetecZedGraphCurve(Strings.GeneralImpedanceWithUnit,
                    Strings.GeneralImpedanceWithUnit, Color.Green, StepSizeImpedanceScale, LocationImpedance, LocationAmperes)
            };

            JalmetecZedGraphCurve capacity =
                new JalmetecZedGraphCurve(
                    Strings.GeneralCapacityWithUnit, Strings.GeneralCapacityWithUnit,
                    Color.Black, GetDoubleTimeFromMinutes(1), 0, LocationAmperes);

            capacityDischargeGraph.InitializeGraph(Strings.GeneralCapacityResults,
                capacity, curves);

            if (BatterySlot.IsDemoSlot)
            {
                capacityDischargeGraph.SetDemoDeviceGraph();
            }
            MakeCapacityGraph(capacityDischargeGraph);
            capacityDischargeGraph.ZoomEvent += graphZoomEventHandler;
        }

        /// <summary>
        /// Turns the X axis into a linear capacity axis with the capacity title.
        /// </summary>
        private static void MakeCapacityGraph(ZedGraph.ZedGraphControl graph)
        {
            graph.GraphPane.XAxis.Title.Text = Strings.GeneralCapacityWithUnit;
            graph.GraphPane.XAxis.Type = ZedGraph.AxisType.Linear;
            graph.GraphPane.XAxis.Scale.FormatAuto = true;
            graph.GraphPane.XAxis.Scale.Format = "f1";
        }

        /// <summary>
        /// Voltage and current, the current curve with MinimumChargeCurrentVisible (0.05), plus
        /// Vdda when RunningAtHome. AddChargePoint sends two or three values in the same order.
        /// </summary>
        private void CreateChargeGraph()
        {
            List<JalmetecZedGraphCurve> curves = new List<JalmetecZedGraphCurve>
            {
                //The pre and recharge time (X)
                //The Voltage curve
                new JalmetecZedGraphCurve(Strings.GeneralVoltageWithUnit,
                    Strings.GeneralVoltageWithUnit, Color.Red, StepSizeVoltageScale,
                    LocationVoltage, LocationAmperes),
                //The Current curve
                new JalmetecZedGraphCurve(Strings.GeneralCurrentWithUnit,
                    Strings.GeneralCurrentWithUnit, JalmetecColors.Blue, StepSizeAmperesScale,
                    LocationAmperes, LocationAmperes, MinimumChargeCurrentVisible)
            };

            if(NetworkDetector.RunningAtHome)
            {
                curves.AddRange(new[]
                {
                    // VDDA CURVE
                    new JalmetecZedGraphCurve(Strings.VddaUnit,
                        Color.Pink, 0)
                });
            }

            chargerGraph.InitializeGraph(Strings.GeneralChargerResults, GetJalmetecZedGraphTimeCurve(), curves.ToArray());
            chargerGraph.ZoomEvent += graphZoomEventHandler;

            if(BatterySlot.IsDemoSlot)
            {
                chargerGraph.SetDemoDeviceGraph();
            }
        }

        /// <summary>
        /// X-axis descriptor in time units with a step of GetDoubleTimeFromMinutes(1).
        /// </summary>
        private JalmetecZedGraphCurve GetJalmetecZedGraphTimeCurve()
        {
            return new JalmetecZedGraphCurve(
                Strings.GeneralTimeWithUnit, Strings.GeneralTimeWithUnit,
                Color.Black, GetDoubleTimeFromMinutes(1), 0, LocationAmperes);
        }

        /// <summary>
        /// Zoom changes on hidden graphs are ignored, so the button always follows the visible
        /// graph.
        /// </summary>
        private void graphZoomEventHandler(ZedGraph.ZedGraphControl sender, ZedGraph.ZoomState oldState, ZedGraph.ZoomState newState)
        {
            // only update if the current graph is scrolled

            if(GetCurrentGraph() == sender)
            {
                btUndoZoom.Enabled = IsZoomed;
            }
        }

        /// <summary>
        /// A single XDate is reused by every conversion and set back to 0 before each one.
        /// </summary>
        private ZedGraph.XDate _date = new ZedGraph.XDate(0.0);
        /// <summary>
        /// Minutes are turned into milliseconds by Core.Utils.MillisecFromMinutes and then into the
        /// day-based XDate value.
        /// </summary>
        private double GetDoubleTimeFromMinutes(int timeMinutes)
        {
            return GetDoubleTimeFromMS((ulong)Core.Utils.MillisecFromMinutes(timeMinutes));
        }
        /// <summary>
        /// The cast to ulong drops the fraction, so 1500.9 ms becomes 1500 ms.
        /// </summary>
        private double GetDoubleTimeFromMS(double timeMS)
        {
            return GetDoubleTimeFromMS((ulong)timeMS);
        }
        /// <summary>
        /// Starting from XDate 0 and adding milliseconds gives the time as a fraction of a day, for
        /// example 60000 ms gives 60000 / 86400000, about 0.000694.
        /// </summary>
        private double GetDoubleTimeFromMS(ulong timeMS)
        {
            _date.XLDate = 0;
            _date.AddMilliseconds(timeMS);
            return _date.XLDate;
        }

        /// <summary>
        /// Initializes the datagrid (resultTable)
        /// </summary>
        private void InitializeDataGrid()
        {
            // Each table object wraps the grid it fills; the widths are aligned across all five
            // grids at the end.
            _analysisResults = new AnalysisResultTable(dataGridViewResultsAnalysis);
            _preChargeResults = new PreChargeResultTable(dataGridViewResultsBatteryPreCharging);
            _chargeResults = new ChargeResultTable(dataGridViewResultsCharger);
            _dischargeResults = new DischargeResultTable(dataGridViewResultsBatteryDischarge);
            _reChargeResults = new ReChargeResultTable(dataGridViewResultsBatteryReCharging);

            SetAppropriateTableSize();
        }

        /// <summary>
        /// Sets the tablesize according to the width of the label width within the tables
        /// </summary>
        private void SetAppropriateTableSize()
        {
            // All five tables get the largest label width found among them, for example widths
            // 120, 95 and 140 set every table to 140.
            IResultDataTable[] tables = { _dischargeResults, _preChargeResults, _reChargeResults, _chargeResults, _analysisResults };

            int maxSize = GetBiggestColumnSize(tables);
            SetColumnSize(tables, maxSize);
        }

        /// <summary>
        /// Gets the biggest size of all labels
        /// </summary>
        /// <param name="tables">datagridviews</param>
        /// <returns></returns>
        private static int GetBiggestColumnSize(IEnumerable<IResultDataTable> tables)
        {
            // The extra 0 makes Max work on an empty sequence and keeps the result at 0 or above.
            return tables.Select(table => table.GetBiggestColumnSize()).Concat(new[] { 0 }).Max();
        }

        /// <summary>
        /// Sets the size of the datagridview colomns, according to the size of the biggest label width found
        /// </summary>
        /// <param name="tables">dataSource datagridview</param>
        /// <param name="width"></param>
        private static void SetColumnSize(IEnumerable<IResultDataTable> tables, int width)
        {
            foreach(IResultDataTable dataTable in tables)
            {
                dataTable.SetAppropriateSize(width);
            }
        }

        /// <summary>
        /// Updates the header, draws the point, rescales and resumes layout, and invalidates only
        /// when the tab has focus and the charge view is active. Exceptions are logged at Error
        /// level.
        /// </summary>
        private void UpdateChargeGraph(IChargerData data, bool stored)
        {
            try
            {
                chargerGraph.SuspendLayout();

                realTimePanel.SetRealTimeHeader(data.VBat, double.NaN, data.ChargeCurrent, double.NaN, data.Capacity_Ah, data.Energy_Wh);

                DrawChargeData(data, stored);

                chargerGraph.UpdateGraphScales();
                chargerGraph.ResumeLayout(); // does an internal Matrix creation and should be executed everytime

                if(_hasFocus && ActiveGraph == GraphView.ChargeOverTime)
                {
                    chargerGraph.Invalidate();
                }
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, "AnalysisResultTab->UpdateChargeGraph", Level.Error);
            }
        }

        /// <summary>
        /// Same scheme as DrawTimeDischargeGraph, using _lastChargeTime. A point that is not stored
        /// is replaced on the next call, and a stored point within SmoothGraphMinimumTimeMS of the
        /// last stored one repeats its values at the old time first, giving a step.
        /// </summary>
        private void DrawChargeData(IChargerData data, bool stored)
        {
            if(!_previousChargeStored)
            {
                chargerGraph.RemoveLastPoints();
            }

            // The ulong subtraction wraps when the new time is earlier than _lastChargeTime, which
            // is not reset between charges; for example 300 after 60000 wraps, so no extra point
            // is added.
            if((data.TimeMS - _lastChargeTime < SmoothGraphMinimumTimeMS) & stored)
            {
                AddChargePoint(_lastChargeTime, data);
            }

            AddChargePoint(data.TimeMS, data);

            if(stored)
            {
                _previousChargeStored = true;
                _lastChargeTime = data.TimeMS;
            }
            else
            {
                _previousChargeStored = false;
            }
        }

        /// <summary>
        /// The arrays follow the curve order of CreateChargeGraph: voltage and current, plus Vdda
        /// when RunningAtHome. Unlike the discharge graphs, no demo flag is passed.
        /// </summary>
        private void AddChargePoint(ulong timeMS, IChargerData data)
        {
            if (NetworkDetector.RunningAtHome)
            {
                chargerGraph.AddPoint(
                    GetDoubleTimeFromMS(timeMS),
                    new[]
                    {
                data.VBat,
                data.ChargeCurrent,
                data.Vdda
                    }
                    );
            }
            else
            {
                chargerGraph.AddPoint(
                  GetDoubleTimeFromMS(timeMS),
                  new[]
                  {
                    data.VBat,
                    data.ChargeCurrent
                  }
                  );
            }
           
        }

        /// <summary>
        /// ActiveGraph is set before the visibility update, which reads it.
        /// </summary>
        private void SelectGraphView(GraphView mode)
        {
            ActiveGraph = mode;
            UpdateCurrentShownGraph();
        }

        /// <summary>
        /// Shows the current of graphs.
        /// </summary>
        /// <param name="show">If set to <c>true</c> shows current.</param>
        public void ShowCurrent(bool show)
        {
            // When called off the GUI thread the update is queued with BeginInvoke and the method
            // returns before it runs.
            if(InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SyncShowCurrent), new object[] { show });
            }
            else
            {
                SyncShowCurrent(show);
            }
        }
        /// <summary>
        /// There is no early return on an unchanged value here, so visibility is reapplied to all
        /// three graphs on every call. Only the active graph is invalidated, and only while the tab
        /// has focus.
        /// </summary>
        private void SyncShowCurrent(bool show)
        {
            IsShowingCurrent = show;
            try
            {
                timeDischargeGraph.ChangeVisibility(Strings.GeneralCurrentWithUnit, show);
                capacityDischargeGraph.ChangeVisibility(Strings.GeneralCurrentWithUnit, show);
                chargerGraph.ChangeVisibility(Strings.GeneralCurrentWithUnit, show);

                if(!_hasFocus)
                {
                    return;
                }

                // ensures the graph is refreshed (because of the timervariable failsafe check)
                switch(ActiveGraph)
                {
                    case GraphView.DischargeOverTime:
                        timeDischargeGraph.Invalidate();
                        break;
                    case GraphView.DischargeOverCapacity:
                        capacityDischargeGraph.Invalidate();
                        break;
                    case GraphView.ChargeOverTime:
                        chargerGraph.Invalidate();
                        break;
                }
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, "AnalysisResultTab->ShowCurrent", Level.Error);
            }
        }

        /// <summary>
        /// Shows the impedance of graphs.
        /// </summary>
        /// <param name="show">If set to <c>true</c> shows impedance.</param>
        public void ShowImpedance(bool show)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SyncShowImpedance), new object[] { show });
            }
            else
            {
                SyncShowImpedance(show);
            }
        }
        /// <summary>
        /// The charger graph has no impedance curve, so only the two discharge graphs are changed,
        /// and nothing is repainted while the charge view is active.
        /// </summary>
        private void SyncShowImpedance(bool show)
        {
            if(IsShowingImpedance == show)
            {
                return;
            }
            IsShowingImpedance = show;
            try
            {
                timeDischargeGraph.ChangeVisibility(Strings.GeneralImpedanceWithUnit, show);
                capacityDischargeGraph.ChangeVisibility(Strings.GeneralImpedanceWithUnit, show);

                if(!_hasFocus || (ActiveGraph == GraphView.ChargeOverTime))
                {
                    return;
                }

                // ensures the graph is refreshed (because of the timervariable failsafe check)
                timeDischargeGraph.Invalidate();
                capacityDischargeGraph.Invalidate();
            }

            catch(Exception e)
            {
                BatterySlot.Log(Source.GUI, e, "AnalysisResultTab->ShowImpedance", Level.Error);
            }
        }

        /// <summary>
        /// Updates the discharge table values.
        /// </summary>
        /// <param name="lastPoint">The last point.</param>
        private void UpdateDischargeTableValues(IDischargerData lastPoint)
        {
            _dischargeResults.SetPoint(lastPoint, Results);
        }

        /// <summary>
        /// Updates the pre charge table values.
        /// </summary>
        /// <param name="lastPoint">The last point.</param>
        private void UpdatePreChargeTableValues(IChargerData lastPoint)
        {
            // The combined charge table is refreshed from Results for pre-charge points as well as
            // for recharge points.
            _chargeResults.SetPoint(Results);
            _preChargeResults.SetPoint(lastPoint, Results);
        }

        /// <summary>
        /// Updates the re charge table values.
        /// </summary>
        /// <param name="lastPoint">The last point.</param>
        private void UpdateReChargeTableValues(IChargerData lastPoint)
        {
            _chargeResults.SetPoint(Results);
            _reChargeResults.SetPoint(lastPoint, Results);
        }

        private void InitializeMeasurementControls()
        {
            realTimeSplitContainer.Panel1Collapsed = true;
        }

        /// <summary>
        /// Initializes the real time header.
        /// </summary>
        private void InitializeRealTimeHeader()
        {
            // Starts the header empty and routes its error events to this control.
            realTimePanel.ResetDuration();
            realTimePanel.ResetRealTimeHeader();
            realTimePanel.ErrorClicked += realTimePanel_ErrorClicked;
            realTimePanel.ErrorCleared += realTimePanel_ErrorCleared;
        }

        private void realTimePanel_ErrorClicked(object sender, EventArgs args)
        {
            // The progress page is shown because it holds the message log.
            TabControl.SelectedTab = progressTabPage;
        }

        private void realTimePanel_ErrorCleared(object sender, EventArgs args)
        {
            // Invalidate followed by Update forces an immediate repaint after the warning is
            // cleared.
            UpdateLastWarningState();
            Invalidate();
            Update();
        }

        internal void UpdateLastWarningState()
        {
            // The tab page may have no list view item, in which case only the header and the
            // splitter are reset.
            TabPage.ListViewItem?.ResetWarning();
            realTimePanel.ResetLastError();
            updateSplitContainerHeight();
        }
        
        private int GetRequiredSplitterDistance()
        {
            // The padding of SplitDistanceSpacing (10) is added to the header's reported height.
            return realTimePanel.GetHeight() + SplitDistanceSpacing;
        }

        private void InitializeProgressRepresentation()
        {
            // progressRepresentation sits in row 0 of tableLayout and receives that row's style.
            progressRepresentation.SetAnalysisParameters(Parameters, Results);
            progressRepresentation.RowStyle = tableLayout.RowStyles[0];
        }

        /// <summary>
        /// Declared with new, so this runs only when called through this class, as
        /// buttonClose_Click does; disposal through a base-class reference skips it. It closes
        /// error solutions, detaches the slot's display and then disposes the control.
        /// </summary>
        public new void Dispose()
        {
            // explicitly disposed by the user, so we don't need to show the error solutions anymore.
            ResultsCleared(new ResetEventArgs(ResetEvent.InitialState));
            BatterySlot.SetAnalysisDisplay(null);
            base.Dispose();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        public void Save(string path)
        {
            // Saving is left entirely to the slot.
            BatterySlot.SaveAs(path);
        }

        public string GeneratePDFReport()
        {
            if(PluginManager.GetOutputGenerators().Any())
            {
                
            }
            return null;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A new size can change the room the header needs, so the splitter is recomputed.
            updateSplitContainerHeight();
        }

        private void richTextBoxMessages_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Process.Start opens the link text through the shell; failures are logged and not
            // shown to the user.
            try
            {
                // Replace %20 with space - Fix for hyperlinks with space in its location
                Process.Start(e.LinkText.Replace("%20", " "));
            }
            catch(Exception ex)
            {
                Logger.Log(Source.GUI, ex, "Can't open link location", Level.Error);
            }
        }

        /// <summary>
        /// Marks the tab as focused and updates the splitter distance.
        /// </summary>
        internal void GainFocus()
        {
            // The flag turns on the focus-dependent invalidations in the graph update methods.
            _hasFocus = true;
            updateSplitContainerHeight();
        }
        
        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>The results.</value>
        public IResultData Results => BatterySlot.Results;

        /// <summary>
        /// Gets the attached device.
        /// </summary>
        /// <value>The device.</value>
        public IBatterySlot BatterySlot => TabPage.BatterySlot;

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IAnalysisParameters Parameters => BatterySlot.Parameters;

        /// <summary>
        /// Gets the active graph.
        /// </summary>
        /// <value>The active graph.</value>
        public GraphView ActiveGraph { get; private set; }

        /// <summary>
        /// Gets if the current graph is zoomed.
        /// </summary>
        /// <value>Return <value>true</value> if the current graph is zoomed. <value>Otherwise/false</value></value>
        public bool IsZoomed => GetCurrentGraph().IsZoomed;

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public AnalysisResultTabPage TabPage { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is visualizing current.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visualizing current; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowingCurrent { get; private set; } = true;

        /// <summary>
        /// Gets a value indicating whether this instance is visualizing impedance.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visualizing impedance; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowingImpedance { get; private set; } = true;

        /// <summary>
        /// Resets the zoom states for all graphs.
        /// </summary>
        public void ResetZoom()
        {
            // Only the graph selected by ActiveGraph is reset and repainted, and the undo button
            // is disabled to match.
            JalmetecZedGraphControl currentGraph = GetCurrentGraph();

            currentGraph.ResetZoom();

            currentGraph.Invalidate();

            btUndoZoom.Enabled = false;
        }

        /// <summary>
        /// Maps ActiveGraph to its control; any value outside the three views throws
        /// InvalidRequestException.
        /// </summary>
        private JalmetecZedGraphControl GetCurrentGraph()
        {
            switch(ActiveGraph)
            {
                case GraphView.ChargeOverTime:
                    return chargerGraph;
                case GraphView.DischargeOverCapacity:
                    return capacityDischargeGraph;
                case GraphView.DischargeOverTime:
                    return timeDischargeGraph;
                default:
                    throw new InvalidRequestException(Core.Utils.Format("The graph {0} isn't handled in GetCurrentGraph", ActiveGraph));
            }
        }

        private void progressRepresentation_SizeChanged(object sender, System.EventArgs e)
        {
        }

        private void cbShowImpedance_CheckedChanged(object sender, System.EventArgs e)
        {
            ShowImpedance(cbShowImpedance.Checked);
        }

        private void cbShowCurrent_CheckedChanged(object sender, System.EventArgs e)
        {
            ShowCurrent(cbShowCurrent.Checked);
        }

        private void rbChargeTime_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unchecking the previous radio button also raises CheckedChanged, so the view is
            // switched only by the button that became checked.
            if(rbChargeTime.Checked)
            {
                SelectGraphView(GraphView.ChargeOverTime);
            }
        }

        private void rbDischargeCapacity_CheckedChanged(object sender, System.EventArgs e)
        {
            if(rbDischargeCapacity.Checked)
            {
                SelectGraphView(GraphView.DischargeOverCapacity);
            }
        }

        private void rbDischargeTime_CheckedChanged(object sender, System.EventArgs e)
        {
            if(rbDischargeTime.Checked)
            {
                SelectGraphView(GraphView.DischargeOverTime);
            }
        }

        private void btClearZoom_Click(object sender, System.EventArgs e)
        {
            ResetZoom();
        }

        /// <summary>
        /// Every response except StopTest restarts the test: the analysis is stopped as
        /// user-requested and started again with the same parameters. A failing start is shown in a
        /// message box.
        /// </summary>
        private void PanelOnChoiceMade(object o, ErrorSolutionResponse errorSolutionResponse)
        {
            switch(errorSolutionResponse)
            {
            case ErrorSolutionResponse.StopTest: return;
            }
            // The parameters are read before StopAnalysis so the restart uses the settings of the
            // test that was stopped.
            IAnalysisParameters parameters = BatterySlot.Parameters;
            BatterySlot.StopAnalysis(StateExitCode.UserRequested);
            try
            {
                BatterySlot.StartAnalysis(parameters);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void enableDebugOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reuses the secrets handler to rebuild the pages and the log.
            MainFormOnSecretsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lists the registers of the single selected measurement. Dictify is called with
        /// ReadMode.All and a fresh cache, and any exception is shown as one row with its type and
        /// message instead of the values.
        /// </summary>
        private void lvMeasurements_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.lviewRegisters.BeginUpdate();
            lviewRegisters.Items.Clear();
            if(lvMeasurements.SelectedItems.Count == 1)
            {
                MeasurementDataListViewItem selected = (MeasurementDataListViewItem) lvMeasurements.SelectedItems[0];

                ListViewItem[] items;
                try
                {
                    items =
                        selected.MeasurementData
                            .Dictify(null, null, ReadMode.All, new DictifyCache())
                            .Select(kvp => new ListViewItem(new[] {kvp.Key, kvp.Value.Value})).ToArray();
                }
                catch (Exception exception)
                {
                    items = new[] { new ListViewItem(new []{"Exception: " + exception.GetType().Name, exception.Message })};
                }

                lviewRegisters.Items.AddRange(items);
            }
            this.lviewRegisters.EndUpdate();
        }

        private void btCopyAll_Click(object sender, EventArgs e)
        {
            // Each line pads the name to 40 characters, so "Voltage" is followed by 33 spaces and
            // then " : 12.3". The data stays on the clipboard after exit, and setting it is tried
            // up to 10 times 50 ms apart.
            Clipboard.SetDataObject(string.Join("\n", lviewRegisters.Items.Cast<ListViewItem>().Select(s => string.Format("{0,-40} : {1}", s.SubItems[0].Text, s.SubItems[1].Text))), true, 10, 50);
        }

        private void btDisableCablePoll_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state is written straight into the slot's debug settings.
            BatterySlot.DebugSettings.DisableCableAdapterPoll = btDisableCablePoll.Checked;
        }

        private void btEnableCharger_CheckedChanged(object sender, EventArgs e)
        {
            BatterySlot.DebugSettings.EnableCharger = btEnableCharger.Checked;
        }

        private void btResetStats_Click(object sender, EventArgs e)
        {
            // Resets all eleven statistics managers; they exist only when HookBatterySlot found a
            // device.
            localUsbStats.Manager.ResetStats();
            devUsbStats.Manager.ResetStats();
            bmsStatsDevice.Manager.ResetStats();
            analogStatistics.Manager.ResetStats();
            analogPacketStats.Manager.ResetStats();
            irqStats.Manager.ResetStats();

            inverterStats.Manager.ResetStats();
            invStatus.Manager.ResetStats();
            bmsStats.Manager.ResetStats();

            cableCanStats.Manager.ResetStats();
            cableHsiStats.Manager.ResetStats();
        }

        private void cbUpdateInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 stops polling; indices 1 to 5 set 100, 250, 500, 1000 or 2000 ms and start
            // the timer, so index 3 polls every 500 ms. Any other index keeps the current interval
            // and enables the timer.
            switch(cbUpdateInterval.SelectedIndex)
            {
                case 0:
                    timerDebugStats.Enabled = false;
                    return;
                case 1:
                    timerDebugStats.Interval = 100;
                    break;
                case 2:
                    timerDebugStats.Interval = 250;
                    break;
                case 3:
                    timerDebugStats.Interval = 500;
                    break;
                case 4:
                    timerDebugStats.Interval = 1000;
                    break;
                case 5:
                    timerDebugStats.Interval = 2000;
                    break;
            }
            timerDebugStats.Enabled = true;
        }

        /// <summary>
        /// Each tick refreshes every statistics view from the slot's current device, and does
        /// nothing when there is no device.
        /// </summary>
        private void timerDebugStats_Tick(object sender, EventArgs e)
        {
            if(BatterySlot.Device == null)
            {
                return;
            }

            localUsbStats.UpdateStats(BatterySlot.Device.LocalUsbStatistics);
            devUsbStats.UpdateStats();
            bmsStatsDevice.UpdateStats(BatterySlot.Device.BaseDevice);
            analogStatistics.UpdateStats(BatterySlot.Channel);
            analogPacketStats.UpdateStats(BatterySlot.Device.BaseDevice.DataPacketStatistics);
            irqStats.UpdateStats(BatterySlot.Device.BaseDevice);

            inverterStats.UpdateStats(BatterySlot.Device.LastInverterCommStatistics);
            invStatus.UpdateStats(BatterySlot.Device.BaseDevice);
            bmsStats.UpdateStats(BatterySlot.BMSChannel?.LastBmsCommStatistics);

            cableCanStats.UpdateStats();
            cableHsiStats.UpdateStats();
        }
        

        private void cbCurrentMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection the mode falls back to CurrentMode.Default.
            if(cbCurrentMode.SelectedIndex >= 0)
            {
                BatterySlot.DebugSettings.DischargeOptions.CurrentMode = (CurrentMode) cbCurrentMode.SelectedItem;
            }
            else
            {
                BatterySlot.DebugSettings.DischargeOptions.CurrentMode = CurrentMode.Default;
            }
        }

        private void numFrequency_ValueChanged(object sender, EventArgs e)
        {
            // The decimal control value is written as double; the designer limits it to 40 to 60
            // with one decimal place.
            BatterySlot.DebugSettings.DischargeOptions.Frequency = (double) numFrequency.Value;
        }

        /// <summary>
        /// The device handler is detached while writing, so the device's change event does not
        /// write the same value back into this control; this mirrors DeviceOnVRefCorrectionChanged.
        /// </summary>
        private void numVrefCorrection_ValueChanged(object sender, EventArgs e)
        {
            if (BatterySlot.Device == null)
            {
                return;
            }

            BatterySlot.Device.VRefCorrectionChanged -= DeviceOnVRefCorrectionChanged;
            BatterySlot.Device.VRefCorrection = (double)numVrefCorrection.Value;
            BatterySlot.Device.VRefCorrectionChanged += DeviceOnVRefCorrectionChanged;
        }

        /// <summary>
        /// The control's handler is detached while the value is set, so the update is not sent back
        /// to the device.
        /// </summary>
        private void DeviceOnVRefCorrectionChanged(double newVrefValue)
        {
            numVrefCorrection.ValueChanged -= numVrefCorrection_ValueChanged;
            numVrefCorrection.Value = (decimal) newVrefValue;
            numVrefCorrection.ValueChanged += numVrefCorrection_ValueChanged;
        }

        /// <summary>
        /// Checking starts a raw dump of the two selected ADC channels to a file named after the
        /// device type and the current UTC ticks; unchecking stops it. Each batch of samples is
        /// shown on the GUI thread, and the callback returns the checkbox state so the dump
        /// continues only while it is checked.
        /// </summary>
        private void cbSampleRawData_CheckedChanged(object sender, EventArgs e)
        {
            if(cbSampleRawData.Checked)
            {
                AdcChannel channelA = (AdcChannel)cbChannelA.SelectedItem;
                AdcChannel channelB = (AdcChannel)cbChannelB.SelectedItem;
                //this is just used as a delimiter we don't use it for precise sampling rate, only for performance reasons
                _updateDelimiter = 0;
                BatterySlot.Device.BaseDevice.StartRawSampleDump(channelA, channelB, $@"D:\analog_log_{BatterySlot.Device.BaseDevice.DeviceTypeName}_{DateTime.UtcNow.Ticks}", samples => 
                    this.RunOnGui(() =>
                    {
                        bool checkState = cbSampleRawData.Checked;
                        lvSamples.BeginUpdate();
                        //draw only a sample of all data because the gui is too slow if we do update every 50ms on it
                        if(--_updateDelimiter <= 0)
                        {
                            lvSamples.Items.Clear();
                            _updateDelimiter = 100;
                        }
                        lvSamples.Items.AddRange(samples.Select(s => new ListViewItem(new[] {s[0].ToString("F0"), s[1].ToString("F0")})).ToArray());
                        //let it run as long as the checkbox is checked
                        lvSamples.EndUpdate();
                        return checkState;
                    }));
            }
            else
            {
                BatterySlot.Device.BaseDevice.StopRawSampleDump();
            }
        }

        private void cbShowDebugMessages_CheckedChanged(object sender, EventArgs e)
        {
            // The log is rebuilt so the new debug-message filter also applies to earlier messages.
            richTextBoxMessages.Clear();
            PopulateMessageLog();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The style is added only on Windows version 6.0 or later; WS_EX_COMPOSITED paints
                // the control and its children together with double buffering, which reduces
                // flicker.
                if(Environment.OSVersion.Version >= new Version(6, 0))
                {
                    cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED
                }
                return cp;
            }
        }

        /// <summary>
        /// MainForm.SecretsChanged is reached through the type, so the handler is removed here;
        /// otherwise that event would keep this control alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                MainForm.SecretsChanged -= MainFormOnSecretsChanged;
            }
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree: splitContainerInsideTab holds realTimeSplitContainer (action
        /// panel and real-time header) above the tab control with six pages. Layout is suspended on
        /// all containers while it is assembled, and texts and sizes come from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AnalysisResultsInsideTab));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            splitContainerInsideTab = new SplitContainer();
            realTimeSplitContainer = new SplitContainer();
            actionPanel = new ActionPanel();
            realTimePanel = new RealTimeHeader();
            TabControl = new TabCtlEx();
            progressTabPage = new TabPageEx(components);
            tableLayout = new TableLayoutPanel();
            progressRepresentation = new ProgressRepresentation();
            tableLayoutMessages = new TableLayoutPanel();
            richTextBoxMessages = new RichTextBox();
            flowLayoutPanel2 = new FlowLayoutPanel();
            cbShowDebugMessages = new CheckBox();
            graphTabPage = new TabPageEx(components);
            btUndoZoom = new Button();
            gbEnabledCurves = new GroupBox();
            cbShowImpedance = new CheckBox();
            cbShowCurrent = new CheckBox();
            gbGraphSelection = new GroupBox();
            rbChargeTime = new RadioButton();
            rbDischargeCapacity = new RadioButton();
            rbDischargeTime = new RadioButton();
            timeDischargeGraph = new JalmetecZedGraphControl();
            chargerGraph = new JalmetecZedGraphControl();
            capacityDischargeGraph = new JalmetecZedGraphControl();
            numericTabPage = new TabPageEx(components);
            flowLayoutPanel1 = new FlowLayoutPanel();
            dataGridViewResultsAnalysis = new DataGridView();
            dataGridViewResultsCharger = new DataGridView();
            dataGridViewResultsBatteryPreCharging = new DataGridView();
            dataGridViewResultsBatteryDischarge = new DataGridView();
            dataGridViewResultsBatteryReCharging = new DataGridView();
            measurementsTabPage = new TabPageEx(components);
            measurementDataTableLayout = new TableLayoutPanel();
            lviewRegisters = new ListView();
            chName = new ColumnHeader();
            chValue = new ColumnHeader();
            lvMeasurements = new ListView();
            chTime = new ColumnHeader();
            chGenerator = new ColumnHeader();
            measurementButtonFlowLayout = new FlowLayoutPanel();
            btCopyAll = new Button();
            statisticsTabPage = new TabPageEx(components);
            tableStatistics = new TableLayoutPanel();
            panelBmsBStats = new FlowLayoutPanel();
            localUsbStats = new StatisticsListView();
            devUsbStats = new StatisticsListView();
            analogStatistics = new StatisticsListView();
            analogPacketStats = new StatisticsListView();
            bmsStats = new StatisticsListView();
            cableHsiStats = new StatisticsListView();
            cableCanStats = new StatisticsListView();
            inverterStats = new StatisticsListView();
            invStatus = new StatisticsListView();
            irqStats = new StatisticsListView();
            bmsStatsDevice = new StatisticsListView();
            flowStatisticsMenuBar = new FlowLayoutPanel();
            btResetStats = new Button();
            lbUpdateInterval = new Label();
            cbUpdateInterval = new ComboBox();
            debugTabPage = new TabPageEx(components);
            debugFlowLayout = new FlowLayoutPanel();
            gbBatterySlotSettings = new GroupBox();
            cbChannelA = new ComboBox();
            lbRawSourceB = new Label();
            cbChannelB = new ComboBox();
            lbRawSourceA = new Label();
            cbSampleRawData = new CheckBox();
            lbVrefCorrection = new Label();
            numVrefCorrection = new NumericUpDown();
            lbCurrentFrequency = new Label();
            numFrequency = new NumericUpDown();
            lbCurrentMode = new Label();
            cbCurrentMode = new ComboBox();
            btEnableCharger = new CheckBox();
            btDisableCablePoll = new CheckBox();
            lvSamples = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            tabControlImageList = new ImageList(components);
            timerDebugStats = new System.Windows.Forms.Timer(components);
            ((ISupportInitialize)splitContainerInsideTab).BeginInit();
            splitContainerInsideTab.Panel1.SuspendLayout();
            splitContainerInsideTab.Panel2.SuspendLayout();
            splitContainerInsideTab.SuspendLayout();
            ((ISupportInitialize)realTimeSplitContainer).BeginInit();
            realTimeSplitContainer.Panel1.SuspendLayout();
            realTimeSplitContainer.Panel2.SuspendLayout();
            realTimeSplitContainer.SuspendLayout();
            TabControl.SuspendLayout();
            progressTabPage.SuspendLayout();
            tableLayout.SuspendLayout();
            tableLayoutMessages.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            graphTabPage.SuspendLayout();
            gbEnabledCurves.SuspendLayout();
            gbGraphSelection.SuspendLayout();
            numericTabPage.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)dataGridViewResultsAnalysis).BeginInit();
            ((ISupportInitialize)dataGridViewResultsCharger).BeginInit();
            ((ISupportInitialize)dataGridViewResultsBatteryPreCharging).BeginInit();
            ((ISupportInitialize)dataGridViewResultsBatteryDischarge).BeginInit();
            ((ISupportInitialize)dataGridViewResultsBatteryReCharging).BeginInit();
            measurementsTabPage.SuspendLayout();
            measurementDataTableLayout.SuspendLayout();
            measurementButtonFlowLayout.SuspendLayout();
            statisticsTabPage.SuspendLayout();
            tableStatistics.SuspendLayout();
            panelBmsBStats.SuspendLayout();
            flowStatisticsMenuBar.SuspendLayout();
            debugTabPage.SuspendLayout();
            debugFlowLayout.SuspendLayout();
            gbBatterySlotSettings.SuspendLayout();
            ((ISupportInitialize)numVrefCorrection).BeginInit();
            ((ISupportInitialize)numFrequency).BeginInit();
            SuspendLayout();
            // 
            // splitContainerInsideTab
            // 
            resources.ApplyResources(splitContainerInsideTab, "splitContainerInsideTab");
            splitContainerInsideTab.FixedPanel = FixedPanel.Panel2;
            splitContainerInsideTab.Name = "splitContainerInsideTab";
            splitContainerInsideTab.Panel1.Controls.Add(realTimeSplitContainer);
            resources.ApplyResources(splitContainerInsideTab.Panel1, "splitContainerInsideTab.Panel1");
            resources.ApplyResources(splitContainerInsideTab.Panel2, "splitContainerInsideTab.Panel2");
            splitContainerInsideTab.Panel2.Controls.Add(TabControl);
            splitContainerInsideTab.TabStop = false;
            // 
            // realTimeSplitContainer
            // 
            resources.ApplyResources(realTimeSplitContainer, "realTimeSplitContainer");
            realTimeSplitContainer.FixedPanel = FixedPanel.Panel1;
            realTimeSplitContainer.Name = "realTimeSplitContainer";
            realTimeSplitContainer.Panel1.Controls.Add(actionPanel);
            resources.ApplyResources(realTimeSplitContainer.Panel1, "realTimeSplitContainer.Panel1");
            realTimeSplitContainer.Panel2.Controls.Add(realTimePanel);
            resources.ApplyResources(realTimeSplitContainer.Panel2, "realTimeSplitContainer.Panel2");
            // 
            // actionPanel
            // 
            resources.ApplyResources(actionPanel, "actionPanel");
            actionPanel.Name = "actionPanel";
            // 
            // realTimePanel
            // 
            resources.ApplyResources(realTimePanel, "realTimePanel");
            realTimePanel.Name = "realTimePanel";
            // 
            // TabControl
            // 
            TabControl.ConfirmOnClose = false;
            TabControl.Controls.Add(progressTabPage);
            TabControl.Controls.Add(graphTabPage);
            TabControl.Controls.Add(numericTabPage);
            TabControl.Controls.Add(measurementsTabPage);
            TabControl.Controls.Add(statisticsTabPage);
            TabControl.Controls.Add(debugTabPage);
            resources.ApplyResources(TabControl, "TabControl");
            TabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
            TabControl.ImageList = tabControlImageList;
            TabControl.Name = "TabControl";
            TabControl.SelectedIndex = 0;
            TabControl.SizeMode = TabSizeMode.Fixed;
            TabControl.SpecialImageOffset = 0;
            TabControl.TabStop = false;
            // 
            // progressTabPage
            // 
            progressTabPage.BackColor = SystemColors.Control;
            progressTabPage.Controls.Add(tableLayout);
            resources.ApplyResources(progressTabPage, "progressTabPage");
            progressTabPage.Menu = null;
            progressTabPage.Name = "progressTabPage";
            progressTabPage.ShowCloseButton = false;
            progressTabPage.ShowFadeImageWhenNotSelected = false;
            // 
            // tableLayout
            // 
            resources.ApplyResources(tableLayout, "tableLayout");
            tableLayout.Controls.Add(progressRepresentation, 0, 0);
            tableLayout.Controls.Add(tableLayoutMessages, 0, 1);
            tableLayout.Name = "tableLayout";
            // 
            // progressRepresentation
            // 
            progressRepresentation.CooldownDone = false;
            progressRepresentation.CooldownEnabled = false;
            progressRepresentation.DischargeDone = false;
            progressRepresentation.DischargeEnabled = false;
            resources.ApplyResources(progressRepresentation, "progressRepresentation");
            progressRepresentation.Name = "progressRepresentation";
            progressRepresentation.PreChargeDone = false;
            progressRepresentation.PreChargeEnabled = false;
            progressRepresentation.ReChargeDone = false;
            progressRepresentation.ReChargeEnabled = false;
            progressRepresentation.RowStyle = null;
            progressRepresentation.WaitingForDischargerDone = false;
            progressRepresentation.WaitingForDischargerEnabled = false;
            progressRepresentation.SizeChanged += progressRepresentation_SizeChanged;
            // 
            // tableLayoutMessages
            // 
            resources.ApplyResources(tableLayoutMessages, "tableLayoutMessages");
            tableLayoutMessages.Controls.Add(richTextBoxMessages, 0, 1);
            tableLayoutMessages.Controls.Add(flowLayoutPanel2, 0, 0);
            tableLayoutMessages.Name = "tableLayoutMessages";
            // 
            // richTextBoxMessages
            // 
            richTextBoxMessages.BackColor = SystemColors.Window;
            resources.ApplyResources(richTextBoxMessages, "richTextBoxMessages");
            richTextBoxMessages.ForeColor = SystemColors.WindowText;
            richTextBoxMessages.Name = "richTextBoxMessages";
            richTextBoxMessages.ReadOnly = true;
            richTextBoxMessages.LinkClicked += richTextBoxMessages_LinkClicked;
            // 
            // flowLayoutPanel2
            // 
            flowLayoutPanel2.Controls.Add(cbShowDebugMessages);
            resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // cbShowDebugMessages
            // 
            resources.ApplyResources(cbShowDebugMessages, "cbShowDebugMessages");
            cbShowDebugMessages.ForeColor = SystemColors.HotTrack;
            cbShowDebugMessages.Name = "cbShowDebugMessages";
            cbShowDebugMessages.UseVisualStyleBackColor = true;
            cbShowDebugMessages.CheckedChanged += cbShowDebugMessages_CheckedChanged;
            // 
            // graphTabPage
            // 
            graphTabPage.BackColor = SystemColors.Control;
            graphTabPage.Controls.Add(btUndoZoom);
            graphTabPage.Controls.Add(gbEnabledCurves);
            graphTabPage.Controls.Add(gbGraphSelection);
            graphTabPage.Controls.Add(timeDischargeGraph);
            graphTabPage.Controls.Add(chargerGraph);
            graphTabPage.Controls.Add(capacityDischargeGraph);
            resources.ApplyResources(graphTabPage, "graphTabPage");
            graphTabPage.Menu = null;
            graphTabPage.Name = "graphTabPage";
            graphTabPage.ShowCloseButton = false;
            graphTabPage.ShowFadeImageWhenNotSelected = false;
            // 
            // btUndoZoom
            // 
            resources.ApplyResources(btUndoZoom, "btUndoZoom");
            btUndoZoom.Name = "btUndoZoom";
            btUndoZoom.UseVisualStyleBackColor = true;
            btUndoZoom.Click += btClearZoom_Click;
            // 
            // gbEnabledCurves
            // 
            gbEnabledCurves.Controls.Add(cbShowImpedance);
            gbEnabledCurves.Controls.Add(cbShowCurrent);
            gbEnabledCurves.ForeColor = SystemColors.HotTrack;
            resources.ApplyResources(gbEnabledCurves, "gbEnabledCurves");
            gbEnabledCurves.Name = "gbEnabledCurves";
            gbEnabledCurves.TabStop = false;
            // 
            // cbShowImpedance
            // 
            resources.ApplyResources(cbShowImpedance, "cbShowImpedance");
            cbShowImpedance.Checked = true;
            cbShowImpedance.CheckState = CheckState.Checked;
            cbShowImpedance.Name = "cbShowImpedance";
            cbShowImpedance.UseVisualStyleBackColor = true;
            cbShowImpedance.CheckedChanged += cbShowImpedance_CheckedChanged;
            // 
            // cbShowCurrent
            // 
            resources.ApplyResources(cbShowCurrent, "cbShowCurrent");
            cbShowCurrent.Checked = true;
            cbShowCurrent.CheckState = CheckState.Checked;
            cbShowCurrent.Name = "cbShowCurrent";
            cbShowCurrent.UseVisualStyleBackColor = true;
            cbShowCurrent.CheckedChanged += cbShowCurrent_CheckedChanged;
            // 
            // gbGraphSelection
            // 
            gbGraphSelection.Controls.Add(rbChargeTime);
            gbGraphSelection.Controls.Add(rbDischargeCapacity);
            gbGraphSelection.Controls.Add(rbDischargeTime);
            gbGraphSelection.ForeColor = SystemColors.HotTrack;
            resources.ApplyResources(gbGraphSelection, "gbGraphSelection");
            gbGraphSelection.Name = "gbGraphSelection";
            gbGraphSelection.TabStop = false;
            // 
            // rbChargeTime
            // 
            resources.ApplyResources(rbChargeTime, "rbChargeTime");
            rbChargeTime.Name = "rbChargeTime";
            rbChargeTime.UseVisualStyleBackColor = true;
            rbChargeTime.CheckedChanged += rbChargeTime_CheckedChanged;
            // 
            // rbDischargeCapacity
            // 
            resources.ApplyResources(rbDischargeCapacity, "rbDischargeCapacity");
            rbDischargeCapacity.Name = "rbDischargeCapacity";
            rbDischargeCapacity.UseVisualStyleBackColor = true;
            rbDischargeCapacity.CheckedChanged += rbDischargeCapacity_CheckedChanged;
            // 
            // rbDischargeTime
            // 
            resources.ApplyResources(rbDischargeTime, "rbDischargeTime");
            rbDischargeTime.Checked = true;
            rbDischargeTime.Name = "rbDischargeTime";
            rbDischargeTime.TabStop = true;
            rbDischargeTime.UseVisualStyleBackColor = true;
            rbDischargeTime.CheckedChanged += rbDischargeTime_CheckedChanged;
            // 
            // timeDischargeGraph
            // 
            resources.ApplyResources(timeDischargeGraph, "timeDischargeGraph");
            timeDischargeGraph.IsShowPointValues = true;
            timeDischargeGraph.IsSynchronizeYAxes = true;
            timeDischargeGraph.IsZoomOnMouseCenter = true;
            timeDischargeGraph.Name = "timeDischargeGraph";
            timeDischargeGraph.PointDateFormat = "[hh]:[mm]:[ss]";
            timeDischargeGraph.PointValueFormat = "0.00";
            timeDischargeGraph.ScrollGrace = 0D;
            timeDischargeGraph.ScrollMaxX = 0D;
            timeDischargeGraph.ScrollMaxY = 0D;
            timeDischargeGraph.ScrollMaxY2 = 0D;
            timeDischargeGraph.ScrollMinX = 0D;
            timeDischargeGraph.ScrollMinY = 0D;
            timeDischargeGraph.ScrollMinY2 = 0D;
            timeDischargeGraph.ZoomStepFraction = 0.5D;
            timeDischargeGraph.ZoomModifierKeys = Keys.Control;
            // 
            // chargerGraph
            // 
            resources.ApplyResources(chargerGraph, "chargerGraph");
            chargerGraph.IsShowPointValues = true;
            chargerGraph.IsSynchronizeYAxes = true;
            chargerGraph.IsZoomOnMouseCenter = true;
            chargerGraph.Name = "chargerGraph";
            chargerGraph.PointDateFormat = "[hh]:[mm]:[ss]";
            chargerGraph.PointValueFormat = "0.00";
            chargerGraph.ScrollGrace = 0D;
            chargerGraph.ScrollMaxX = 0D;
            chargerGraph.ScrollMaxY = 0D;
            chargerGraph.ScrollMaxY2 = 0D;
            chargerGraph.ScrollMinX = 0D;
            chargerGraph.ScrollMinY = 0D;
            chargerGraph.ScrollMinY2 = 0D;
            chargerGraph.ZoomStepFraction = 0.5D;
            chargerGraph.ZoomModifierKeys = Keys.Control;
            // 
            // capacityDischargeGraph
            // 
            resources.ApplyResources(capacityDischargeGraph, "capacityDischargeGraph");
            capacityDischargeGraph.IsShowPointValues = true;
            capacityDischargeGraph.IsSynchronizeYAxes = true;
            capacityDischargeGraph.IsZoomOnMouseCenter = true;
            capacityDischargeGraph.Name = "capacityDischargeGraph";
            capacityDischargeGraph.PointDateFormat = "[hh]:[mm]:[ss]";
            capacityDischargeGraph.PointValueFormat = "0.00";
            capacityDischargeGraph.ScrollGrace = 0D;
            capacityDischargeGraph.ScrollMaxX = 0D;
            capacityDischargeGraph.ScrollMaxY = 0D;
            capacityDischargeGraph.ScrollMaxY2 = 0D;
            capacityDischargeGraph.ScrollMinX = 0D;
            capacityDischargeGraph.ScrollMinY = 0D;
            capacityDischargeGraph.ScrollMinY2 = 0D;
            capacityDischargeGraph.ZoomStepFraction = 0.5D;
            capacityDischargeGraph.ZoomModifierKeys = Keys.Control;
            // 
            // numericTabPage
            // 
            numericTabPage.BackColor = SystemColors.Control;
            numericTabPage.Controls.Add(flowLayoutPanel1);
            resources.ApplyResources(numericTabPage, "numericTabPage");
            numericTabPage.Menu = null;
            numericTabPage.Name = "numericTabPage";
            numericTabPage.ShowCloseButton = false;
            numericTabPage.ShowFadeImageWhenNotSelected = false;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Controls.Add(dataGridViewResultsAnalysis);
            flowLayoutPanel1.Controls.Add(dataGridViewResultsCharger);
            flowLayoutPanel1.Controls.Add(dataGridViewResultsBatteryPreCharging);
            flowLayoutPanel1.Controls.Add(dataGridViewResultsBatteryDischarge);
            flowLayoutPanel1.Controls.Add(dataGridViewResultsBatteryReCharging);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // dataGridViewResultsAnalysis
            // 
            dataGridViewResultsAnalysis.AllowUserToAddRows = false;
            dataGridViewResultsAnalysis.AllowUserToDeleteRows = false;
            dataGridViewResultsAnalysis.AllowUserToResizeColumns = false;
            dataGridViewResultsAnalysis.AllowUserToResizeRows = false;
            dataGridViewResultsAnalysis.BackgroundColor = SystemColors.ControlDark;
            dataGridViewResultsAnalysis.BorderStyle = BorderStyle.None;
            dataGridViewResultsAnalysis.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewResultsAnalysis.ColumnHeadersVisible = false;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.ControlLight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            dataGridViewResultsAnalysis.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(dataGridViewResultsAnalysis, "dataGridViewResultsAnalysis");
            dataGridViewResultsAnalysis.Name = "dataGridViewResultsAnalysis";
            dataGridViewResultsAnalysis.ReadOnly = true;
            dataGridViewResultsAnalysis.RowHeadersVisible = false;
            dataGridViewResultsAnalysis.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewResultsAnalysis.RowTemplate.Height = 24;
            dataGridViewResultsAnalysis.RowTemplate.ReadOnly = true;
            dataGridViewResultsAnalysis.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewResultsCharger
            // 
            dataGridViewResultsCharger.AllowUserToAddRows = false;
            dataGridViewResultsCharger.AllowUserToDeleteRows = false;
            dataGridViewResultsCharger.AllowUserToResizeColumns = false;
            dataGridViewResultsCharger.AllowUserToResizeRows = false;
            dataGridViewResultsCharger.BackgroundColor = SystemColors.ControlDark;
            dataGridViewResultsCharger.BorderStyle = BorderStyle.None;
            dataGridViewResultsCharger.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewResultsCharger.ColumnHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.ControlLight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dataGridViewResultsCharger.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(dataGridViewResultsCharger, "dataGridViewResultsCharger");
            dataGridViewResultsCharger.Name = "dataGridViewResultsCharger";
            dataGridViewResultsCharger.ReadOnly = true;
            dataGridViewResultsCharger.RowHeadersVisible = false;
            dataGridViewResultsCharger.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewResultsCharger.RowTemplate.Height = 24;
            dataGridViewResultsCharger.RowTemplate.ReadOnly = true;
            dataGridViewResultsCharger.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewResultsBatteryPreCharging
            // 
            dataGridViewResultsBatteryPreCharging.AllowUserToAddRows = false;
            dataGridViewResultsBatteryPreCharging.AllowUserToDeleteRows = false;
            dataGridViewResultsBatteryPreCharging.AllowUserToResizeColumns = false;
            dataGridViewResultsBatteryPreCharging.AllowUserToResizeRows = false;
            dataGridViewResultsBatteryPreCharging.BackgroundColor = SystemColors.ControlDark;
            dataGridViewResultsBatteryPreCharging.BorderStyle = BorderStyle.None;
            dataGridViewResultsBatteryPreCharging.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewResultsBatteryPreCharging.ColumnHeadersVisible = false;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.Window;
            dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.ControlLight;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            dataGridViewResultsBatteryPreCharging.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(dataGridViewResultsBatteryPreCharging, "dataGridViewResultsBatteryPreCharging");
            dataGridViewResultsBatteryPreCharging.Name = "dataGridViewResultsBatteryPreCharging";
            dataGridViewResultsBatteryPreCharging.ReadOnly = true;
            dataGridViewResultsBatteryPreCharging.RowHeadersVisible = false;
            dataGridViewResultsBatteryPreCharging.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewResultsBatteryPreCharging.RowTemplate.Height = 24;
            dataGridViewResultsBatteryPreCharging.RowTemplate.ReadOnly = true;
            dataGridViewResultsBatteryPreCharging.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewResultsBatteryDischarge
            // 
            dataGridViewResultsBatteryDischarge.AllowUserToAddRows = false;
            dataGridViewResultsBatteryDischarge.AllowUserToDeleteRows = false;
            dataGridViewResultsBatteryDischarge.AllowUserToResizeColumns = false;
            dataGridViewResultsBatteryDischarge.AllowUserToResizeRows = false;
            dataGridViewResultsBatteryDischarge.BackgroundColor = SystemColors.ControlDark;
            dataGridViewResultsBatteryDischarge.BorderStyle = BorderStyle.None;
            dataGridViewResultsBatteryDischarge.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewResultsBatteryDischarge.ColumnHeadersVisible = false;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = SystemColors.Window;
            dataGridViewCellStyle4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = SystemColors.ControlLight;
            dataGridViewCellStyle4.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
            dataGridViewResultsBatteryDischarge.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(dataGridViewResultsBatteryDischarge, "dataGridViewResultsBatteryDischarge");
            dataGridViewResultsBatteryDischarge.Name = "dataGridViewResultsBatteryDischarge";
            dataGridViewResultsBatteryDischarge.ReadOnly = true;
            dataGridViewResultsBatteryDischarge.RowHeadersVisible = false;
            dataGridViewResultsBatteryDischarge.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewResultsBatteryDischarge.RowTemplate.Height = 24;
            dataGridViewResultsBatteryDischarge.RowTemplate.ReadOnly = true;
            dataGridViewResultsBatteryDischarge.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewResultsBatteryReCharging
            // 
            dataGridViewResultsBatteryReCharging.AllowUserToAddRows = false;
            dataGridViewResultsBatteryReCharging.AllowUserToDeleteRows = false;
            dataGridViewResultsBatteryReCharging.AllowUserToResizeColumns = false;
            dataGridViewResultsBatteryReCharging.AllowUserToResizeRows = false;
            dataGridViewResultsBatteryReCharging.BackgroundColor = SystemColors.ControlDark;
            dataGridViewResultsBatteryReCharging.BorderStyle = BorderStyle.None;
            dataGridViewResultsBatteryReCharging.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewResultsBatteryReCharging.ColumnHeadersVisible = false;
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = SystemColors.Window;
            dataGridViewCellStyle5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = SystemColors.ControlLight;
            dataGridViewCellStyle5.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle5.WrapMode = DataGridViewTriState.False;
            dataGridViewResultsBatteryReCharging.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(dataGridViewResultsBatteryReCharging, "dataGridViewResultsBatteryReCharging");
            dataGridViewResultsBatteryReCharging.Name = "dataGridViewResultsBatteryReCharging";
            dataGridViewResultsBatteryReCharging.ReadOnly = true;
            dataGridViewResultsBatteryReCharging.RowHeadersVisible = false;
            dataGridViewResultsBatteryReCharging.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewResultsBatteryReCharging.RowTemplate.Height = 24;
            dataGridViewResultsBatteryReCharging.RowTemplate.ReadOnly = true;
            dataGridViewResultsBatteryReCharging.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // measurementsTabPage
            // 
            measurementsTabPage.BackColor = Color.Transparent;
            measurementsTabPage.Controls.Add(measurementDataTableLayout);
            resources.ApplyResources(measurementsTabPage, "measurementsTabPage");
            measurementsTabPage.Menu = null;
            measurementsTabPage.Name = "measurementsTabPage";
            measurementsTabPage.ShowCloseButton = false;
            measurementsTabPage.ShowFadeImageWhenNotSelected = false;
            measurementsTabPage.UseVisualStyleBackColor = true;
            // 
            // measurementDataTableLayout
            // 
            resources.ApplyResources(measurementDataTableLayout, "measurementDataTableLayout");
            measurementDataTableLayout.Controls.Add(lviewRegisters, 0, 0);
            measurementDataTableLayout.Controls.Add(lvMeasurements, 0, 0);
            measurementDataTableLayout.Controls.Add(measurementButtonFlowLayout, 1, 1);
            measurementDataTableLayout.Name = "measurementDataTableLayout";
            // 
            // lviewRegisters
            // 
            lviewRegisters.BorderStyle = BorderStyle.FixedSingle;
            lviewRegisters.Columns.AddRange(new ColumnHeader[] { chName, chValue });
            resources.ApplyResources(lviewRegisters, "lviewRegisters");
            lviewRegisters.FullRowSelect = true;
            lviewRegisters.GridLines = true;
            lviewRegisters.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lviewRegisters.Name = "lviewRegisters";
            lviewRegisters.Sorting = SortOrder.Ascending;
            lviewRegisters.UseCompatibleStateImageBehavior = false;
            lviewRegisters.View = View.Details;
            // 
            // chName
            // 
            resources.ApplyResources(chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(chValue, "chValue");
            // 
            // lvMeasurements
            // 
            lvMeasurements.BorderStyle = BorderStyle.FixedSingle;
            lvMeasurements.Columns.AddRange(new ColumnHeader[] { chTime, chGenerator });
            resources.ApplyResources(lvMeasurements, "lvMeasurements");
            lvMeasurements.FullRowSelect = true;
            lvMeasurements.GridLines = true;
            lvMeasurements.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvMeasurements.HideSelection = false;
            lvMeasurements.MultiSelect = false;
            lvMeasurements.Name = "lvMeasurements";
            measurementDataTableLayout.SetRowSpan(lvMeasurements, 2);
            lvMeasurements.Sorting = SortOrder.Ascending;
            lvMeasurements.UseCompatibleStateImageBehavior = false;
            lvMeasurements.View = View.Details;
            lvMeasurements.SelectedIndexChanged += lvMeasurements_SelectedIndexChanged;
            // 
            // chTime
            // 
            resources.ApplyResources(chTime, "chTime");
            // 
            // chGenerator
            // 
            resources.ApplyResources(chGenerator, "chGenerator");
            // 
            // measurementButtonFlowLayout
            // 
            measurementButtonFlowLayout.Controls.Add(btCopyAll);
            resources.ApplyResources(measurementButtonFlowLayout, "measurementButtonFlowLayout");
            measurementButtonFlowLayout.Name = "measurementButtonFlowLayout";
            // 
            // btCopyAll
            // 
            resources.ApplyResources(btCopyAll, "btCopyAll");
            btCopyAll.Name = "btCopyAll";
            btCopyAll.UseVisualStyleBackColor = true;
            btCopyAll.Click += btCopyAll_Click;
            // 
            // statisticsTabPage
            // 
            statisticsTabPage.Controls.Add(tableStatistics);
            resources.ApplyResources(statisticsTabPage, "statisticsTabPage");
            statisticsTabPage.Menu = null;
            statisticsTabPage.Name = "statisticsTabPage";
            statisticsTabPage.ShowCloseButton = false;
            statisticsTabPage.ShowFadeImageWhenNotSelected = false;
            statisticsTabPage.UseVisualStyleBackColor = true;
            // 
            // tableStatistics
            // 
            tableStatistics.BackColor = SystemColors.Control;
            resources.ApplyResources(tableStatistics, "tableStatistics");
            tableStatistics.Controls.Add(panelBmsBStats, 0, 1);
            tableStatistics.Controls.Add(flowStatisticsMenuBar, 0, 0);
            tableStatistics.Name = "tableStatistics";
            // 
            // panelBmsBStats
            // 
            resources.ApplyResources(panelBmsBStats, "panelBmsBStats");
            panelBmsBStats.BackColor = SystemColors.Control;
            panelBmsBStats.Controls.Add(localUsbStats);
            panelBmsBStats.Controls.Add(devUsbStats);
            panelBmsBStats.Controls.Add(analogStatistics);
            panelBmsBStats.Controls.Add(analogPacketStats);
            panelBmsBStats.Controls.Add(bmsStats);
            panelBmsBStats.Controls.Add(cableHsiStats);
            panelBmsBStats.Controls.Add(cableCanStats);
            panelBmsBStats.Controls.Add(inverterStats);
            panelBmsBStats.Controls.Add(invStatus);
            panelBmsBStats.Controls.Add(irqStats);
            panelBmsBStats.Controls.Add(bmsStatsDevice);
            panelBmsBStats.Name = "panelBmsBStats";
            // 
            // localUsbStats
            // 
            localUsbStats.HeaderTitle = "Local USB Stats";
            resources.ApplyResources(localUsbStats, "localUsbStats");
            localUsbStats.Manager = null;
            localUsbStats.Name = "localUsbStats";
            // 
            // devUsbStats
            // 
            devUsbStats.HeaderTitle = "Device USB Stats";
            resources.ApplyResources(devUsbStats, "devUsbStats");
            devUsbStats.Manager = null;
            devUsbStats.Name = "devUsbStats";
            // 
            // analogStatistics
            // 
            analogStatistics.HeaderTitle = "Analog Stats";
            resources.ApplyResources(analogStatistics, "analogStatistics");
            analogStatistics.Manager = null;
            analogStatistics.Name = "analogStatistics";
            // 
            // analogPacketStats
            // 
            analogPacketStats.HeaderTitle = "Data Queue";
            resources.ApplyResources(analogPacketStats, "analogPacketStats");
            analogPacketStats.Manager = null;
            analogPacketStats.Name = "analogPacketStats";
            // 
            // bmsStats
            // 
            bmsStats.HeaderTitle = "BMS Stats";
            resources.ApplyResources(bmsStats, "bmsStats");
            bmsStats.Manager = null;
            bmsStats.Name = "bmsStats";
            // 
            // cableHsiStats
            // 
            cableHsiStats.HeaderTitle = "Cable Clock Stats";
            resources.ApplyResources(cableHsiStats, "cableHsiStats");
            cableHsiStats.Manager = null;
            cableHsiStats.Name = "cableHsiStats";
            // 
            // cableCanStats
            // 
            cableCanStats.HeaderTitle = "Cable CAN Stats";
            resources.ApplyResources(cableCanStats, "cableCanStats");
            cableCanStats.Manager = null;
            cableCanStats.Name = "cableCanStats";
            // 
            // inverterStats
            // 
            inverterStats.HeaderTitle = "Discharger Stats";
            resources.ApplyResources(inverterStats, "inverterStats");
            inverterStats.Manager = null;
            inverterStats.Name = "inverterStats";
            // 
            // invStatus
            // 
            invStatus.HeaderTitle = "Discharger Status";
            resources.ApplyResources(invStatus, "invStatus");
            invStatus.Manager = null;
            invStatus.Name = "invStatus";
            // 
            // irqStats
            // 
            irqStats.HeaderTitle = "IRQ Stats";
            resources.ApplyResources(irqStats, "irqStats");
            irqStats.Manager = null;
            irqStats.Name = "irqStats";
            // 
            // bmsStatsDevice
            // 
            bmsStatsDevice.HeaderTitle = "BMS Stats";
            resources.ApplyResources(bmsStatsDevice, "bmsStatsDevice");
            bmsStatsDevice.Manager = null;
            bmsStatsDevice.Name = "bmsStatsDevice";
            // 
            // flowStatisticsMenuBar
            // 
            flowStatisticsMenuBar.Controls.Add(btResetStats);
            flowStatisticsMenuBar.Controls.Add(lbUpdateInterval);
            flowStatisticsMenuBar.Controls.Add(cbUpdateInterval);
            resources.ApplyResources(flowStatisticsMenuBar, "flowStatisticsMenuBar");
            flowStatisticsMenuBar.Name = "flowStatisticsMenuBar";
            // 
            // btResetStats
            // 
            resources.ApplyResources(btResetStats, "btResetStats");
            btResetStats.Name = "btResetStats";
            btResetStats.UseVisualStyleBackColor = true;
            btResetStats.Click += btResetStats_Click;
            // 
            // lbUpdateInterval
            // 
            resources.ApplyResources(lbUpdateInterval, "lbUpdateInterval");
            lbUpdateInterval.Name = "lbUpdateInterval";
            // 
            // cbUpdateInterval
            // 
            cbUpdateInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            cbUpdateInterval.FormattingEnabled = true;
            cbUpdateInterval.Items.AddRange(new object[] {
                resources.GetString("cbUpdateInterval.Items"),
                resources.GetString("cbUpdateInterval.Items1"),
                resources.GetString("cbUpdateInterval.Items2"),
                resources.GetString("cbUpdateInterval.Items3"),
                resources.GetString("cbUpdateInterval.Items4"),
                resources.GetString("cbUpdateInterval.Items5")});
            resources.ApplyResources(cbUpdateInterval, "cbUpdateInterval");
            cbUpdateInterval.Name = "cbUpdateInterval";
            cbUpdateInterval.SelectedIndexChanged += cbUpdateInterval_SelectedIndexChanged;
            // 
            // debugTabPage
            // 
            debugTabPage.BackColor = SystemColors.Control;
            debugTabPage.Controls.Add(debugFlowLayout);
            resources.ApplyResources(debugTabPage, "debugTabPage");
            debugTabPage.Menu = null;
            debugTabPage.Name = "debugTabPage";
            debugTabPage.ShowCloseButton = false;
            debugTabPage.ShowFadeImageWhenNotSelected = false;
            // 
            // debugFlowLayout
            // 
            debugFlowLayout.BackColor = Color.Transparent;
            debugFlowLayout.Controls.Add(gbBatterySlotSettings);
            debugFlowLayout.Controls.Add(lvSamples);
            resources.ApplyResources(debugFlowLayout, "debugFlowLayout");
            debugFlowLayout.Name = "debugFlowLayout";
            // 
            // gbBatterySlotSettings
            // 
            gbBatterySlotSettings.Controls.Add(cbChannelA);
            gbBatterySlotSettings.Controls.Add(lbRawSourceB);
            gbBatterySlotSettings.Controls.Add(cbChannelB);
            gbBatterySlotSettings.Controls.Add(lbRawSourceA);
            gbBatterySlotSettings.Controls.Add(cbSampleRawData);
            gbBatterySlotSettings.Controls.Add(lbVrefCorrection);
            gbBatterySlotSettings.Controls.Add(numVrefCorrection);
            gbBatterySlotSettings.Controls.Add(lbCurrentFrequency);
            gbBatterySlotSettings.Controls.Add(numFrequency);
            gbBatterySlotSettings.Controls.Add(lbCurrentMode);
            gbBatterySlotSettings.Controls.Add(cbCurrentMode);
            gbBatterySlotSettings.Controls.Add(btEnableCharger);
            gbBatterySlotSettings.Controls.Add(btDisableCablePoll);
            gbBatterySlotSettings.ForeColor = SystemColors.HotTrack;
            resources.ApplyResources(gbBatterySlotSettings, "gbBatterySlotSettings");
            gbBatterySlotSettings.Name = "gbBatterySlotSettings";
            gbBatterySlotSettings.TabStop = false;
            // 
            // cbChannelA
            // 
            cbChannelA.DropDownStyle = ComboBoxStyle.DropDownList;
            cbChannelA.FormattingEnabled = true;
            resources.ApplyResources(cbChannelA, "cbChannelA");
            cbChannelA.Name = "cbChannelA";
            // 
            // lbRawSourceB
            // 
            resources.ApplyResources(lbRawSourceB, "lbRawSourceB");
            lbRawSourceB.Name = "lbRawSourceB";
            // 
            // cbChannelB
            // 
            cbChannelB.DropDownStyle = ComboBoxStyle.DropDownList;
            cbChannelB.FormattingEnabled = true;
            resources.ApplyResources(cbChannelB, "cbChannelB");
            cbChannelB.Name = "cbChannelB";
            // 
            // lbRawSourceA
            // 
            resources.ApplyResources(lbRawSourceA, "lbRawSourceA");
            lbRawSourceA.Name = "lbRawSourceA";
            // 
            // cbSampleRawData
            // 
            resources.ApplyResources(cbSampleRawData, "cbSampleRawData");
            cbSampleRawData.Name = "cbSampleRawData";
            cbSampleRawData.UseVisualStyleBackColor = true;
            cbSampleRawData.CheckedChanged += cbSampleRawData_CheckedChanged;
            // 
            // lbVrefCorrection
            // 
            resources.ApplyResources(lbVrefCorrection, "lbVrefCorrection");
            lbVrefCorrection.Name = "lbVrefCorrection";
            // 
            // numVrefCorrection
            // 
            numVrefCorrection.DecimalPlaces = 6;
            numVrefCorrection.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
            resources.ApplyResources(numVrefCorrection, "numVrefCorrection");
            numVrefCorrection.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            numVrefCorrection.Name = "numVrefCorrection";
            numVrefCorrection.ValueChanged += numVrefCorrection_ValueChanged;
            // 
            // lbCurrentFrequency
            // 
            resources.ApplyResources(lbCurrentFrequency, "lbCurrentFrequency");
            lbCurrentFrequency.Name = "lbCurrentFrequency";
            // 
            // numFrequency
            // 
            numFrequency.DecimalPlaces = 1;
            resources.ApplyResources(numFrequency, "numFrequency");
            numFrequency.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            numFrequency.Minimum = new decimal(new int[] { 40, 0, 0, 0 });
            numFrequency.Name = "numFrequency";
            numFrequency.Value = new decimal(new int[] { 50, 0, 0, 0 });
            numFrequency.ValueChanged += numFrequency_ValueChanged;
            // 
            // lbCurrentMode
            // 
            resources.ApplyResources(lbCurrentMode, "lbCurrentMode");
            lbCurrentMode.Name = "lbCurrentMode";
            // 
            // cbCurrentMode
            // 
            cbCurrentMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cbCurrentMode.FormattingEnabled = true;
            resources.ApplyResources(cbCurrentMode, "cbCurrentMode");
            cbCurrentMode.Name = "cbCurrentMode";
            cbCurrentMode.SelectedIndexChanged += cbCurrentMode_SelectedIndexChanged;
            // 
            // btEnableCharger
            // 
            resources.ApplyResources(btEnableCharger, "btEnableCharger");
            btEnableCharger.Name = "btEnableCharger";
            btEnableCharger.UseVisualStyleBackColor = true;
            btEnableCharger.CheckedChanged += btEnableCharger_CheckedChanged;
            // 
            // btDisableCablePoll
            // 
            resources.ApplyResources(btDisableCablePoll, "btDisableCablePoll");
            btDisableCablePoll.Name = "btDisableCablePoll";
            btDisableCablePoll.UseVisualStyleBackColor = true;
            btDisableCablePoll.CheckedChanged += btDisableCablePoll_CheckedChanged;
            // 
            // lvSamples
            // 
            resources.ApplyResources(lvSamples, "lvSamples");
            lvSamples.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            lvSamples.GridLines = true;
            lvSamples.Name = "lvSamples";
            lvSamples.UseCompatibleStateImageBehavior = false;
            lvSamples.View = View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // tabControlImageList
            // 
            tabControlImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("tabControlImageList.ImageStream")));
            tabControlImageList.TransparentColor = Color.Transparent;
            tabControlImageList.Images.SetKeyName(0, "ProgressSelected.png");
            tabControlImageList.Images.SetKeyName(1, "GraphSelected.png");
            tabControlImageList.Images.SetKeyName(2, "ValuesSelected.png");
            tabControlImageList.Images.SetKeyName(3, "AllMeasurementDataSelected.png");
            tabControlImageList.Images.SetKeyName(4, "AllMeasurementDataSelected.png");
            tabControlImageList.Images.SetKeyName(5, "DebugSettingsSelected.png");
            tabControlImageList.Images.SetKeyName(6, "ProgressDeselected.png");
            tabControlImageList.Images.SetKeyName(7, "GraphDeselected.png");
            tabControlImageList.Images.SetKeyName(8, "ValuesDeselected.png");
            tabControlImageList.Images.SetKeyName(9, "AllMeasurementDataDeselected.png");
            tabControlImageList.Images.SetKeyName(10, "AllMeasurementDataDeselected.png");
            tabControlImageList.Images.SetKeyName(11, "DebugSettingsDeselected.png");
            // 
            // timerDebugStats
            // 
            timerDebugStats.Interval = 1000;
            timerDebugStats.Tick += timerDebugStats_Tick;
            // 
            // AnalysisResultsInsideTab
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainerInsideTab);
            Name = "AnalysisResultsInsideTab";
            splitContainerInsideTab.Panel1.ResumeLayout(false);
            splitContainerInsideTab.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainerInsideTab).EndInit();
            splitContainerInsideTab.ResumeLayout(false);
            realTimeSplitContainer.Panel1.ResumeLayout(false);
            realTimeSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)realTimeSplitContainer).EndInit();
            realTimeSplitContainer.ResumeLayout(false);
            TabControl.ResumeLayout(false);
            progressTabPage.ResumeLayout(false);
            tableLayout.ResumeLayout(false);
            tableLayoutMessages.ResumeLayout(false);
            flowLayoutPanel2.ResumeLayout(false);
            flowLayoutPanel2.PerformLayout();
            graphTabPage.ResumeLayout(false);
            gbEnabledCurves.ResumeLayout(false);
            gbEnabledCurves.PerformLayout();
            gbGraphSelection.ResumeLayout(false);
            gbGraphSelection.PerformLayout();
            numericTabPage.ResumeLayout(false);
            numericTabPage.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewResultsAnalysis).EndInit();
            ((ISupportInitialize)dataGridViewResultsCharger).EndInit();
            ((ISupportInitialize)dataGridViewResultsBatteryPreCharging).EndInit();
            ((ISupportInitialize)dataGridViewResultsBatteryDischarge).EndInit();
            ((ISupportInitialize)dataGridViewResultsBatteryReCharging).EndInit();
            measurementsTabPage.ResumeLayout(false);
            measurementDataTableLayout.ResumeLayout(false);
            measurementButtonFlowLayout.ResumeLayout(false);
            statisticsTabPage.ResumeLayout(false);
            tableStatistics.ResumeLayout(false);
            tableStatistics.PerformLayout();
            panelBmsBStats.ResumeLayout(false);
            flowStatisticsMenuBar.ResumeLayout(false);
            debugTabPage.ResumeLayout(false);
            debugFlowLayout.ResumeLayout(false);
            gbBatterySlotSettings.ResumeLayout(false);
            gbBatterySlotSettings.PerformLayout();
            ((ISupportInitialize)numVrefCorrection).EndInit();
            ((ISupportInitialize)numFrequency).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Axis step sizes passed to curve definitions and returned by GetDynamicTypeStepSize.
        /// </summary>
        private const double StepSizeVoltageScale = 5;
        private const double StepSizeAmperesScale = 1;
        private const double StepSizeImpedanceScale = 500;
        private const double StepSizePercentageScale = 10;
        private const double StepSizeCapacityScale = 0.5;
        private const double StepSizeTemperature = 5;
        private const int StepSizeTimeScale = 1;

        /// <summary>
        /// Axis location values passed to curves and returned by GetDynamicTypeOffset.
        /// </summary>
        private const double LocationAmperes = 0.5;
        private const double LocationVoltage = 0.9;
        private const double LocationImpedance = 0.3;
        private const double LocationTemperature = 0.6;
        private const double LocationCapacity = 0.5;
        private const double LocationPercentage = 0.95;

        /// <summary>
        /// Lowest Y value for every non-percentage dynamic type, and also the step returned for
        /// Capacity and Energy.
        /// </summary>
        private const double MinimumAllowedYValue = 0.5;
        /// <summary>
        /// Passed to the charge current curve in CreateChargeGraph.
        /// </summary>
        private const double MinimumChargeCurrentVisible = 0.05;

        // The smallest interval in ms to plot with it's own interpolation, interval smaller than
        // this value will use last point X value to smooth the graph and avoid zigzag.
        private const ulong SmoothGraphMinimumTimeMS = 1000;

        /// <summary>
        /// Pixels added below the real-time header's height when placing the splitter.
        /// </summary>
        private const int SplitDistanceSpacing = 10;

        /// <summary>
        /// Ten colors handed to both time graphs for dynamic-data curves.
        /// </summary>
        private static readonly Color[] Colors =
        {
            Color.FromArgb(127, 255, 0),
            Color.FromArgb(0, 255, 255),
            Color.FromArgb(127, 0, 255),
            Color.FromArgb(255, 0, 127),
            Color.FromArgb(255, 127, 0),
            Color.FromArgb(122, 104, 0),
            Color.FromArgb(122, 6, 0),
            Color.FromArgb(0, 212, 0),
            Color.FromArgb(0, 114, 207),
            Color.FromArgb(197, 217, 17)
        };

        /// <summary>
        /// Created in InitializeDataGrid; each wraps one of the result grids.
        /// </summary>
        private DischargeResultTable _dischargeResults;
        private PreChargeResultTable _preChargeResults;
        private ReChargeResultTable _reChargeResults;
        private ChargeResultTable _chargeResults;
        private AnalysisResultTable _analysisResults;

        /// <summary>
        /// Bold variant of the log font, used for message types with a negative numeric value.
        /// </summary>
        private Font _boldFont;

        /// <summary>
        /// Set by GainFocus and cleared by DestroyListener; graph invalidations that would repaint
        /// a hidden tab are skipped while it is false.
        /// </summary>
        private bool _hasFocus;

        /// <summary>
        /// False means the last point drawn on that graph was provisional and is removed by the
        /// next draw; the reset methods set these to false.
        /// </summary>
        private bool _previousChargeStored;
        private bool _previousTimeDischargeStored;
        private bool _previousCapacityDischargeStored;
        /// <summary>
        /// Values of the last stored point, used as the x position of the extra step point in the
        /// draw methods.
        /// </summary>
        private double _lastDischargeCapacity;
        private ulong _lastDischargeTime;
        private ulong _lastChargeTime;
        /// <summary>
        /// Latest voltage from idle, prime-charge or discharge data, compared with the device
        /// minimum in AnalysisFinished.
        /// </summary>
        private double _lastBatteryVoltage;

        /// <summary>
        /// Last allowed-command set applied in UpdatePossibleActions, used to skip repeated
        /// updates.
        /// </summary>
        private JalmetecFsmCommands _possibleCommands = JalmetecFsmCommands.None;
        /// <summary>
        /// Last GUI state applied; BatterySlotStateChanged ignores a state equal to this one.
        /// </summary>
        private GuiBatteryState _currentState;

        /// <summary>
        /// State of the previous log message; a change between two messages inserts a separator
        /// line, and null suppresses it for the first message.
        /// </summary>
        private string _lastLogState = null;

        /// <summary>
        /// The open error-solutions panel, closed and cleared by ResultsCleared.
        /// </summary>
        private ErrorSolutionsOverlayPanel _errorSolutionsPanel;

        /// <summary>
        /// Counts raw-sample batches down to the next clearing of lvSamples.
        /// </summary>
        private int _updateDelimiter;

        /// <summary>
        /// Designer container for timers and image lists, disposed in Dispose(bool).
        /// </summary>
        private IContainer components;
        private SplitContainer splitContainerInsideTab;
        private RealTimeHeader realTimePanel;
        private TabCtlEx TabControl;
        private TabPageEx graphTabPage;
        private JalmetecZedGraphControl timeDischargeGraph;
        private JalmetecZedGraphControl chargerGraph;
        private JalmetecZedGraphControl capacityDischargeGraph;
        private TabPageEx numericTabPage;
        private SplitContainer realTimeSplitContainer;
        private ActionPanel actionPanel;
        private TabPageEx progressTabPage;
        private RichTextBox richTextBoxMessages;
        private FlowLayoutPanel flowLayoutPanel1;
        private DataGridView dataGridViewResultsAnalysis;
        private DataGridView dataGridViewResultsCharger;
        private DataGridView dataGridViewResultsBatteryPreCharging;
        private DataGridView dataGridViewResultsBatteryDischarge;
        private DataGridView dataGridViewResultsBatteryReCharging;
        private ImageList tabControlImageList;
        private ProgressRepresentation progressRepresentation;
        private GroupBox gbGraphSelection;
        private RadioButton rbChargeTime;
        private RadioButton rbDischargeCapacity;
        private RadioButton rbDischargeTime;
        private GroupBox gbEnabledCurves;
        private CheckBox cbShowCurrent;
        private CheckBox cbShowImpedance;
        private Button btUndoZoom;
        private TableLayoutPanel tableLayout;
        private TabPageEx measurementsTabPage;
        private TableLayoutPanel measurementDataTableLayout;
        private ListView lvMeasurements;
        private ColumnHeader chTime;
        private ColumnHeader chGenerator;
        private ListView lviewRegisters;
        private ColumnHeader chName;
        private ColumnHeader chValue;
        private FlowLayoutPanel measurementButtonFlowLayout;
        private Button btCopyAll;
        private TabPageEx statisticsTabPage;
        private StatisticsListView bmsStats;
        private StatisticsListView inverterStats;
        private StatisticsListView localUsbStats;
        private StatisticsListView devUsbStats;
        private StatisticsListView cableHsiStats;
        private StatisticsListView cableCanStats;
        private FlowLayoutPanel panelBmsBStats;
        private StatisticsListView invStatus;
        private StatisticsListView analogStatistics;
        private TabPageEx debugTabPage;
        private FlowLayoutPanel debugFlowLayout;
        private GroupBox gbBatterySlotSettings;
        private CheckBox btDisableCablePoll;
        private CheckBox btEnableCharger;
        private StatisticsListView analogPacketStats;
        private TableLayoutPanel tableStatistics;
        private FlowLayoutPanel flowStatisticsMenuBar;
        private Button btResetStats;
        private Label lbUpdateInterval;
        private ComboBox cbUpdateInterval;
        private StatisticsListView irqStats;
        private StatisticsListView bmsStatsDevice;
        private System.Windows.Forms.Timer timerDebugStats;
        private Label lbCurrentFrequency;
        private NumericUpDown numFrequency;
        private Label lbCurrentMode;
        private ComboBox cbCurrentMode;
        private NumericUpDown numVrefCorrection;
        private Label lbVrefCorrection;
        private CheckBox cbSampleRawData;
        private ComboBox cbChannelA;
        private Label lbRawSourceB;
        private ComboBox cbChannelB;
        private Label lbRawSourceA;
        private ListView lvSamples;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private TableLayoutPanel tableLayoutMessages;
        private FlowLayoutPanel flowLayoutPanel2;
        private CheckBox cbShowDebugMessages;
    }
}
