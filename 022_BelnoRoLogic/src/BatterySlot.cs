/*
 * Runs one battery test slot by tying a single device channel to a state machine that drives an
 * analysis: precharge, discharge, recharge, BMS readouts and the report. Each Tick advances the
 * countdowns, wakes the background worker for exactly one DoHeartbeat, waits for it, then ticks
 * BMS tracking and polls the cable adapter. The state machine calls the many overrides below,
 * which create and drop the charge and discharge logic objects, feed data into AnalysisResults and
 * pass every logic-state change first to the cable unlocker and then to the BMS plug-in. The slot
 * serialises itself into its results database on state changes and commits, and the static
 * factories at the end rebuild it from disk or replace it. Connected must run before ticks do real
 * work, because FinalizeInitialisation starts the worker and sets _initialized.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using BelnoRo.CableUnlocker;
using BelnoRo.CableUnlocker.BatteryInterfaces;
using BelnoRo.CableUnlocker.RegisterTypes;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.DebugSupport;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Logging;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Logic.OldV1;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Services;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Logic.StateMachine.BlockingActions;
using BelnoRo.Logic.StateMachine.StateManagers;
using BelnoRo.Text;
using statemap;
using Logger = BelnoRo.Core.Logging.Logger;

#endregion

namespace BelnoRo.Logic
{
    /// <summary>
    ///     Class that holds the state logic for a battery slot
    /// </summary>
    [Serializable]
    public class BatterySlot : AJalmetecChannelFsm, IMeasurementHandler, IBatterySlot, IBatterySlotBase, IVariableStore,
        ILogger, IDisposable
    {
        /// <summary>
        /// Read on every cable poll (DisableCableAdapterPoll) and on every idle sample
        /// (EnableCharger in ApplyDebugSettings).
        /// </summary>
        public BatterySlotDebugSettings DebugSettings { get; } = new BatterySlotDebugSettings();

        #region Blocking Actions

        /// <summary>
        /// Logic state captured when a blocking action starts; StoppingBlockingAction sends it back
        /// to the unlocker and plug-in.
        /// </summary>
        private readonly AtomicEnum<LogicState> _previousLogicState = new AtomicEnum<LogicState>();
        /// <summary>
        /// The pending blocking action. It is set by StartBlockingAction and cleared by
        /// StoppingBlockingAction, and while it is null IsBlockingActionFinished reports true.
        /// </summary>
        private IntBlockingAction _blockingAction;
        /// <summary>
        /// Holds the return value of the action's Start call, so the state machine can see a failed
        /// start through IsBlockingActionStarted.
        /// </summary>
        private readonly AtomicBool _blockingActionStarted = new AtomicBool();
        private object[] _blockingActionStartArguments;
        /// <summary>
        /// Milliseconds between cable adapter exchanges while no analysis or blocking action is
        /// running; also used as the discharge step duration in ResetWaitForDischargerTimeout.
        /// </summary>
        private const int CablePollIntervalIdle = 1000;
        /// <summary>
        /// Milliseconds between cable adapter exchanges while IsBusy is true, so polling is sparser
        /// during a measurement.
        /// </summary>
        private const int CablePollIntervalBusy = 5000;
        /// <summary>
        /// Countdown in ms to the next cable exchange, reduced by each tick's msPassed. It starts
        /// at the busy interval, so the first poll comes after about 5000 ms of ticks, and a failed
        /// exchange sets it to 0 so the next tick tries again.
        /// </summary>
        private int _deviceUnlockTime = CablePollIntervalBusy;
        /// <summary>
        /// Failed poll replies tolerated before the adapter counts as gone. DevicePollResponse
        /// decrements from 3 and clears detection only below zero: 3→2→1→0 keeps it, and the fourth
        /// consecutive failure (−1) clears it.
        /// </summary>
        private const int AdapterCableFailedDebounceCount = 3;
        /// <summary>
        /// Seconds loaded into _timeoutTimer by ResetBMSReadTimeout (30 s = 30000 ms).
        /// </summary>
        private const int BMSReadTimeoutSeconds = 30;
        /// <summary>
        /// Seconds loaded into _timeoutTimer by ResetBMSLogReadTimeout; 600 s gives the event log
        /// readout ten minutes.
        /// </summary>
        private const int BMSLogReadTimeoutSeconds = 600;
        private const int BMSReadoutIntervalWhileWaitingFor = 10;

        /// <summary>
        ///     Starts the blocking action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="startArgument"></param>
        /// <exception cref="System.InvalidOperationException">Can't start a blocking action, because there is none</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="action" /> is <see langword="null" />.</exception>
        public void StartBlockingAction(IBlockingAction action, params object[] startArgument)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            // A firmware update may start even when the allowed commands forbid blocking actions;
            // every other action is dropped without an error in that case.
            var isFirmwareUpload = action is FirmwareUpdateAction;
            if (!AllowedCommands.CanStartBlockingAction && !isFirmwareUpload)
                return;

            // The current logic state is stored before anything else, so StoppingBlockingAction
            // can return to it.
            _previousLogicState.Set(LogicStateFromGuiState);
            // Clears the flag so the state machine does not read the start result of an earlier
            // action.
            _blockingActionStarted.Reset();
            _blockingActionStartArguments = startArgument;
            // Only IntBlockingAction can be run. Any other IBlockingAction throws here, after the
            // previous state and the arguments have already been stored.
            _blockingAction = action as IntBlockingAction;
            if (_blockingAction == null)
                throw new InvalidOperationException("Can't start a blocking action, because there is none");

            // Hands over to the state machine. The action itself is started later in
            // StartingBlockingAction, not here.
            DoBlockingAction();
        }

        /// <summary>
        /// With no action pending it returns true so the machine can move on. It returns false only
        /// when the unlocker or plug-in rejects the action's logic state. A failed Start still
        /// returns true; that failure is recorded in _blockingActionStarted instead.
        /// </summary>
        public override bool StartingBlockingAction()
        {
            if (_blockingAction == null)
                return true;

            if (!LogicStateChange(_blockingAction.LogicState))
                return false;

            // Marks the slot busy, which switches cable polling to the busy interval and keeps
            // PollUnlockDevice from relocking the cable.
            _isBusy.Set();
            var success = _blockingAction?.Start(_blockingActionStartArguments) ?? true;
            _blockingActionStarted.Set(success);
            return true;
        }

        public override bool StoppingBlockingAction()
        {
            // The action is stopped and dropped before the logic state is restored. If that
            // restore is rejected the method returns false and _isBusy stays set.
            _blockingAction?.StopAction();
            _blockingAction = null;

            if (!LogicStateChange(_previousLogicState))
                return false;

            _isBusy.Reset();
            return true;
        }

        public override bool IsBlockingActionFinished => _blockingAction?.HasFinished() ?? true;
        public override bool IsBlockingActionStarted => _blockingActionStarted.Value;

        /// <summary>
        /// Counts down _deviceUnlockTime and, once it has expired, makes one cable adapter
        /// exchange. With no adapter detected it unlocks, and if the adapter already reports
        /// Unlocked it locks first and unlocks from the lock callback; both paths wake the battery.
        /// A detected but locked adapter is unlocked without waking; otherwise a detected adapter
        /// is polled. Example: idle, interval 1000 ms, ticks of 250 ms: one exchange every fourth
        /// tick.
        /// </summary>
        private void PollUnlockDevice(int msPassed, bool forceUnlock = false)
        {
            // The debug switch turns off all cable traffic, including the forced unlock asked for
            // by DoBMSReadout.
            if (DebugSettings.DisableCableAdapterPoll)
                return;

            _deviceUnlockTime -= msPassed;
            if (_deviceUnlockTime > 0)
                return;
            // _unlock is created in Connected; until then the countdown still runs down but
            // nothing is sent.
            if (_unlock == null)
                return;

            bool cableComm = false;
            //only run if a measurement is not running, or
            //a FW update from the GUI is being done anyway
            bool hasGuiOrInternalCmd = !IsBusy | forceUnlock;

            if (hasGuiOrInternalCmd && !AdapterCableDetected)
            {
                if (_unlock.Unlocked)
                {
                    // The outer cableComm is the Lock call's return value; the inner assignment
                    // only happens later, when the lock response arrives and the unlock is sent.
                    cableComm = _unlock.Lock(resp => cableComm = _unlock.Unlock(_channel as IBMSChannel, info =>
                    {
                        DeviceUnlockTest(info, true);
                    }));
                }
                else
                {
                    cableComm = _unlock.Unlock(_channel as IBMSChannel, info =>
                    {
                        DeviceUnlockTest(info, true);
                    });
                }
            }
            else if (hasGuiOrInternalCmd && AdapterCableDetected && !_unlock.Unlocked)
            {
                cableComm = _unlock.Unlock(_channel as IBMSChannel, info =>
                {
                    DeviceUnlockTest(info, false);
                });
            }
            else if (AdapterCableDetected)
            {
                // Steady state: the cable is detected and unlocked, so only its state is polled
                // and the reply goes to DevicePollResponse.
                cableComm = _unlock.PollState(_channel as IBMSChannel, DevicePollResponse);
            }

            // A sent request reloads the interval that matches the current busy state; a request
            // that could not be sent leaves the countdown at 0 so the next tick retries.
            if (cableComm)
            {
                _deviceUnlockTime = IsBusy ? CablePollIntervalBusy : CablePollIntervalIdle;
            }
            else
            {
                _deviceUnlockTime = 0;
            }
        }

        /// <summary>
        /// Callback for every unlock request. It restores the full debounce count and takes
        /// detection directly from info.Success. Failures end here without a log line; on success
        /// the adapter details are logged and, when wakeBattery is set, the logic state derived
        /// from the GUI state is sent again through LogicStateChange.
        /// </summary>
        private void DeviceUnlockTest(CableUnlockInformation info, bool wakeBattery)
        {
            var comm = ("Cable adapter unlock returned with " + (info.Success
                           ? BMSPrepeareResult.Success
                           : BMSPrepeareResult.CommunicationError) + ": " + info + "\r\n" +
                       "   can status:    " + info.CanStatus + "\r\n" +
                       "   hsi status:    " + info.HsiStatus + "\r\n" +
                       "   firmware info: " + info.FirmwareInformation);

            AdapterCableFailedDebounce = AdapterCableFailedDebounceCount;
            AdapterCableDetected = info.Success;
            if (!AdapterCableDetected)
                return;

            LogMessage(MessageType.Debug, comm);
            if (wakeBattery)
                LogicStateChange(LogicStateFromGuiState);
        }

        /// <summary>
        /// Callback for cable polls. Success restores the debounce count and a failure spends one
        /// step (see AdapterCableFailedDebounceCount). Only failures are logged. Afterwards the
        /// logic state derived from the GUI state is re-sent when the unlocker holds a different
        /// one, and both the unlocker and the plug-in get a logic-state tick.
        /// </summary>
        private void DevicePollResponse(CableUnlockInformation info)
        {
            string status = info.Success ? "Success" : "Error";

            string msg;
            if (info.Success)
            {
                AdapterCableFailedDebounce = AdapterCableFailedDebounceCount;
            }
            else if (--AdapterCableFailedDebounce < 0)
            {
                AdapterCableDetected = false;
            }

            msg = string.Format("{0}: Cable adapter poll returned with {1} with debounce counter {2}", status, status,
                AdapterCableFailedDebounce);

            if(!info.Success && msg != null)
                LogMessage(MessageType.Debug, msg);

            var logicState = LogicStateFromGuiState;
            if (logicState != _unlock.LogicState)
                LogicStateChange(logicState);
            LogicStateTick();
        }

        /// <summary>
        /// Set only from unlock and poll replies; it decides which BMS channel is used and whether
        /// cable details are logged.
        /// </summary>
        [XmlIgnore]
        public bool AdapterCableDetected { get; set; }

        /// <summary>
        /// Remaining failed polls before AdapterCableDetected is cleared; reset to
        /// AdapterCableFailedDebounceCount on each success.
        /// </summary>
        [XmlIgnore]
        public int AdapterCableFailedDebounce { get; set; }

        public ICableUnlocker CableUnlocker => _unlock;

        /// <summary>
        /// Checks wethet the plugin supports BMSs and the cable is connected
        /// </summary>
        [XmlIgnore]
        public bool HasBootloadableBMSPlugin => _bmsPlugin?.SupportsUpdate == true ||
                                                _unlock.CanStatus.CableConnectorType !=
                                                CanConnectorType.ConnectorType_NotConnected;

        /// <summary>
        /// The BMS plug-in of the running analysis, if one loaded; the firmware update uses it.
        /// </summary>
        internal IBMSPlugin BMSPlugin => _bmsPlugin;

        /// <summary>
        /// Checks if the cable is connected, or if the device has just been initialized
        /// </summary>
        [XmlIgnore]
        public bool HasBootloadableCable => AdapterCableDetected || CurrentGUIState == GuiBatteryState.Init;
        #endregion

        /// <summary>
        /// Created once in Connected and kept across reconnects. LogicStateChange, LogicStateTick
        /// and several properties dereference it without a null check, so they need Connected to
        /// have run.
        /// </summary>
        private BelnoRo.CableUnlocker.DeviceUnlocker _unlock;

        #region State Manager - State - Variables

        /// <summary>
        /// Set last in FinalizeInitialisation and cleared by Disconnected. Connected refuses to run
        /// while it is set, and LED updates and charger and discharger presence depend on it.
        /// </summary>
        private readonly AtomicBool _initialized = new AtomicBool();
        /// <summary>
        /// Serialises Connected and Disconnected, which come from different event sources.
        /// </summary>
        private readonly object _deviceMutex = new object();
        /// <summary>
        /// Guards _overlayPanels, which GUI callbacks, close events and the background clear all
        /// touch.
        /// </summary>
        private readonly object _guiMutex = new object();

        /// <summary>
        /// Tick sets it to wake the worker for one heartbeat; CloseLogic also sets it so a waiting
        /// worker can see _isRunning cleared and leave.
        /// </summary>
        [NonSerialized] private volatile AutoResetEvent _semaphore = new AutoResetEvent(false);
        // The worker signals the end of a heartbeat on its own event: under Mono a Set on
        // _semaphore may be taken back by the ticking thread's own WaitOne, skipping the heartbeat.
        [NonSerialized] private volatile AutoResetEvent _heartbeatDone = new AutoResetEvent(false);

        /// <summary>
        /// BMSTemperatureOffset from here is added to every BMS temperature received in
        /// ReceivedBMSTrackingData.
        /// </summary>
        private DebugVariables _debugVariables = new DebugVariables();

        /// <summary>
        /// Backing store for the KeyExists, GetValue and SetValue members; ClearAnalysisData
        /// replaces it with an empty one.
        /// </summary>
        private PersistentVariable _persistentVariable = new PersistentVariable();

        /// <summary>
        /// Loop condition of the worker; set in FinalizeInitialisation and cleared by CloseLogic.
        /// </summary>
        private readonly AtomicBool _isRunning = new AtomicBool();
        /// <summary>
        /// Set in the worker's outer finally. Tick skips its wait once it is set, and CloseLogic
        /// stops signalling.
        /// </summary>
        private readonly AtomicBool _threadStopped = new AtomicBool();
        /// <summary>
        /// True while an analysis or a blocking action runs. While it is set, voltage validity is
        /// frozen, the parameters cannot be replaced and the cable is polled at the busy interval.
        /// </summary>
        private readonly AtomicBool _isBusy = new AtomicBool();
        /// <summary>
        /// Set when a BMS read is issued and cleared when the reply or the last retry ends;
        /// IsBMSReadoutDone is its negation.
        /// </summary>
        private readonly AtomicBool _bmsReadoutRunning = new AtomicBool();
        private readonly AtomicBool _bmsReadoutFailed = new AtomicBool();
        private readonly AtomicBool _bmsLogReadoutRunning = new AtomicBool();
        private readonly AtomicBool _bmsLogReadoutFailed = new AtomicBool();

        private readonly AtomicInt _bmsRestarts = new AtomicInt();
        /// <summary>
        /// General-purpose countdown in ms, reduced by each tick while it is positive.
        /// TimeoutReached, FinishedCooldown and ChargerPoweredDown test for &lt;= 0, so they report
        /// true until some Reset... method loads it.
        /// </summary>
        private readonly AtomicInt _timeoutTimer = new AtomicInt();
        /// <summary>
        /// Overall state timeout in ms. It is decremented only while positive, so DoStateMapTimeout
        /// fires exactly once, on the tick that takes it to zero or below. Example: 1000 with ticks
        /// of 400 gives 600, 200, −200, firing on the third tick.
        /// </summary>
        private readonly AtomicInt _stateMapTimeout = new AtomicInt();
        //Some battery could be at a wrong voltage
        private volatile bool _batteryPresent;
        /// <summary>
        /// True when the last voltage, measured while not busy, lay inside the device's rated
        /// voltage range.
        /// </summary>
        private volatile bool _batteryValid;
        /// <summary>
        /// Set by the report callback on another thread; polled through ReportFinished.
        /// </summary>
        private volatile bool _reportGenerationFinished;
        /// <summary>
        /// Set by the commit callback; SyncDatabase clears it and the state machine polls
        /// DatabaseSynced.
        /// </summary>
        private volatile bool _databaseSynced;
        //Timestamp set by the BMSTracking logic at the only
        //moment where the time of the lower level results is
        //actually offset, when it starts recovering or restoring
        //we store the assumed correction, which will be set
        //to zero when the lower level entries are received.

        private readonly AtomicBool _bmsTimeCorrectionPending = new AtomicBool();
        /// <summary>
        /// Example: a restore at a total duration of 3,600,000 ms stores that value; the first
        /// result data at 3,660,000 ms turns it into 60,000, and later BMS time stamps are
        /// TotalDurationMS − 60,000.
        /// </summary>
        private long _bmsRestoreTimeCorrection;

        /// <summary>
        /// Cold at first. Disconnected switches it to Hot, so a reconnect restores the logic hot
        /// and skips the cold-only BMS plug-in restore.
        /// </summary>
        private volatile RestoreType _restoreType = RestoreType.Cold;

        /// <summary>
        /// Cleared before, and set by, the background clear job; polled through
        /// AnalysisDataCleared.
        /// </summary>
        private volatile bool _analysisDataCleared;
        private volatile bool _cycleDataCleared;
        /// <summary>
        /// Set on each real GUI state change; the worker commits the serialised slot after the next
        /// heartbeat and then clears it.
        /// </summary>
        private volatile bool _forceSafe;
        /// <summary>
        /// Slot-local lock flag that is combined with the device's lock in DischargerLocked.
        /// </summary>
        private volatile bool _dischargerLocked;

        /// <summary>
        /// Created together with the parameters; it collects the error messages and is sent at the
        /// end of each cycle.
        /// </summary>
        [NonSerialized] private StoreStatistics _statistics;

        private AnalysisParameters _parameters;
        /// <summary>
        /// Results duration at the first stop of a busy analysis; with _lastStopState it lets
        /// IsStopSlotReset detect a repeated stop. ClearAnalysisData zeroes it.
        /// </summary>
        private TimeSpan _forceStopTimestamp = TimeSpan.Zero;
        private GuiBatteryState _lastStopState;
        /// <summary>
        /// The XML last handed to a commit, kept with the slot.
        /// </summary>
        private string _lastSerializedBatterySlot;
        /// <summary>
        /// GUI state last applied in DoGuiStateChanged, compared against new states to detect real
        /// changes.
        /// </summary>
        private GuiBatteryState _currentBatterySlotState;
        private IAnalysisDisplay _analysisDisplay;

        private IMeasurementDevice _device;

        private ICombinedChannel _channel;

        private IBMSPlugin _bmsPlugin;

        private ILogger _logger;

        public ErrorSolutionCollection ErrorSolutions { get; set; } = new ErrorSolutionCollection();

        private AnalysisResults _results;
        /// <summary>
        /// The active charge logic. It always points at one of the four specialised charge fields
        /// below, or at null.
        /// </summary>
        private volatile ChargeLogic _charger;
        private volatile DischargeLogic _discharger;

        private volatile BatteryRecoveryLogic _batteryRecoveryCharge;
        private volatile PreChargeLogic _preCharge;
        private volatile DelayForChargeLogic _delayForCharge;
        private volatile ReChargeLogic _reCharge;
        private volatile BMSTrackingLogic _bmsTracking;

        /// <summary>
        /// Set when the commit made on application exit completes; it makes SaveAnalysisFromExit a
        /// no-op and ends the wait loop in CloseLogic.
        /// </summary>
        private volatile bool _latestStateSaved;

        /// <summary>
        /// At most one progress monitor at a time; creating a new one closes the previous one with
        /// Done.
        /// </summary>
        private readonly AtomicObject<IProgressMonitor> _progressMonitor = new AtomicObject<IProgressMonitor>();
        /// <summary>
        /// Open operator questions and progress monitors, guarded by _guiMutex.
        /// </summary>
        private readonly List<IOverlayPanel> _overlayPanels = new List<IOverlayPanel>();

        /// <summary>
        /// Display name of the current GUI state, stored with every log message.
        /// </summary>
        private volatile string _stateText;
        /// <summary>
        /// Milliseconds since the last real GUI state change; LogMessage uses it as the message
        /// time stamp.
        /// </summary>
        private int _timeIntoState;

        /// <summary>
        /// State reported by the previous state-change event; LogStateChanged compares its Id with
        /// the new one.
        /// </summary>
        private State _previousState;
        [NonSerialized] private Thread _thread;
        /// <summary>
        /// Message repeat counts, summarised into the results and cleared when a non-temporary
        /// state is entered.
        /// </summary>
        private readonly Dictionary<string, int> _logMessageRepeat = new Dictionary<string, int>();

        #endregion

        #region State Manager - Variables used for in Callbacks

        /// <summary>
        /// Latest allowed commands from the state machine; StartBlockingAction and StartRecovery
        /// check it before acting.
        /// </summary>
        private readonly AtomicObject<JalmetecCommands> _allowedCommands = new AtomicObject<JalmetecCommands>();

        /// <summary>
        /// Last battery voltage from idle or discharge samples; used as the start voltage of charge
        /// data and as the Voltage value of dynamic data.
        /// </summary>
        private double _batteryVoltage;
        /// <summary>
        /// BMS-reported charge over-temperature flag; BMSChargeTempearturePause returns it.
        /// </summary>
        private bool _bmsChargeOverTemperatureAlarm;
        private bool _bmsProfileDischargeTemperatureAlarm;
        private bool _bmsProfileChargeTemperatureAlarm;
        /// <summary>
        /// Last BMS temperature including the debug offset; the temperature alarms are computed
        /// from it.
        /// </summary>
        private double _bmsTemperature;
        private double _bmsMinimumCellVoltage;
        private double _bmsRemainingCapacity;
        private double _bmsRemainingEnergy;

        private volatile bool _hasWarning;

        /// <summary>
        /// Retries left for a failed BMS read; DoBMSReadout sets 5 for a fresh readout and
        /// SaveBmsData spends one per failed reply.
        /// </summary>
        private readonly AtomicInt _bmsReadoutRetries = new AtomicInt();
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves _logger, _results and the worker unset; the loaders and the private constructors
        /// fill those in.
        /// </summary>
        public BatterySlot()
        {
        }

        /// <summary>
        /// A fresh slot backed by a new database. The worker it starts leaves at once because
        /// _isRunning is still false; FinalizeInitialisation starts the real one.
        /// </summary>
        private BatterySlot(AnalysisDatabase database) : this()
        {
            _logger = database.Logger;
            _results = new AnalysisResults(database);
            _results.SetLogger(this);
            _results.SetApplicationStateGetter(GetSlotStateData);
            InitializeComponents();
        }

        /// <summary>
        /// Converts a slot read in the older V1 format, taking over its results and parameters. The
        /// state getter is attached later by TryRestoreHelpers.
        /// </summary>
        private BatterySlot(OldV1.BatterySlot oldSlot, ILogger logger) : this()
        {
            _logger = logger;
            _results = oldSlot.BatterySlotInfo.AnalysisResults;
            _results.SetLogger(this);
            _parameters = oldSlot.BatterySlotInfo.AnalysisParameters;
            InitializeComponents();
        }

        /// <summary>
        /// Dispose(false) returns at once, so finalisation releases nothing and stops no thread.
        /// </summary>
        ~BatterySlot()
        {
            Dispose(false);
        }

        private void InitializeComponents()
        {
            CreateBackgroundThread();
            // State changes reach LogStateChanged through the base class's StateChangeHandler
            // event.
            base.StateChangeHandler += LogStateChanged;
        }

        #endregion

        #region Worker - Thread

        /// <summary>
        /// Returns while a worker is alive. A finished thread is joined before its replacement
        /// starts, and the new thread is named after the logger's channel name.
        /// </summary>
        private void CreateBackgroundThread()
        {
            if (_thread != null && _thread.IsAlive)
                return;

            _thread?.Join();
            _thread = Utils.StartGlobalThread(RunThread,
                "State Process: " + (_logger as IChannel)?.FullName, true, ApartmentState.MTA);
        }

        /// <summary>
        /// Worker loop: each wake runs one DoHeartbeat, commits the slot if a state change asked
        /// for it, and then always signals _heartbeatDone so the waiting tick is released even
        /// after an exception. The outer finally signals once more when the loop ends, so a tick
        /// cannot stay blocked on a worker that has left.
        /// </summary>
        private void RunThread()
        {
            _threadStopped.Reset();
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            try
            {
                while (_isRunning)
                {
                    if (!_semaphore.WaitOne()) break;

                    // Checked again after waking, so the Set from CloseLogic ends the loop without
                    // running a heartbeat.
                    if (!_isRunning) break;

                    try
                    {
                        DoHeartbeat();
                        if (_forceSafe)
                        {
                            _lastSerializedBatterySlot = GetSlotStateData();
                            _results.Commit(null, _lastSerializedBatterySlot);
                        }

                        // An exception in the heartbeat or the commit skips this line, so
                        // _forceSafe stays set and the commit is tried again after the next
                        // heartbeat.
                        _forceSafe = false;
                    }
                    catch (Exception e)
                    {
                        LogException(Source.StateProcess, e, "DoHeartBeat");
                    }
                    finally
                    {
                        _heartbeatDone.Set();
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception abortException)
            {
                // Any exception outside the per-heartbeat catch ends the worker; it is logged and
                // the finally still marks the thread stopped.
                _logger.Log(Source.StateProcess, abortException, "Exception during heartbeat");
            }
            finally
            {
                _threadStopped.Set();
                _heartbeatDone?.Set();
            }
        }

        #endregion

        #region State Machine Methods

        /// <summary>
        ///     Log the state change
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="statemap.StateChangeEventArgs" /> instance containing the event data.</param>
        public void LogStateChanged(object sender, StateChangeEventArgs args)
        {
            // The first event only seeds _previousState, so the first state is never logged as a
            // transition.
            if (_previousState == null) _previousState = args.NewState();

            if (_previousState.Id != args.NewState().Id)
            {
                // Fixed-width columns: the transition type padded to 5 characters and both state
                // names to 45.
                var statemsg = Utils.Format("{0,-5} | {1,-45} -> {2,-45} |",
                    args.TransitionType(), _previousState, args.NewState());
                Device.LogDebug(Source.StateProcess, statemsg);
            }

            _previousState = args.NewState();
        }

        /// <summary>
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="temporary"></param>
        /// <param name="forceUpdate"></param>
        public override void DoGuiStateChanged(GuiBatteryState newState, bool temporary, bool forceUpdate)
        {
            // Acts only on a real change of state, but the base call at the end runs every time,
            // so forced updates still reach the GUI.
            if (newState != _currentBatterySlotState)
            {
                // Temporary states, such as Disconnected, are not logged as entered states.
                if (!temporary)
                {
                    var counted = _logMessageRepeat.Where((k, v) => v > 1).Select((k, v) =>
                        string.Format("Message ({0} times): \"{1}\"", v, k)).ToArray();
                    // The summary lines are logged under the old state's text and time, because
                    // _stateText and _timeIntoState change only further down.
                    _logMessageRepeat.Clear();
                    var time = TimeSpan.FromMilliseconds(_timeIntoState);
                    foreach (var message in counted)
                        _results.LogSlotMessage(MessageType.Debug, _stateText, time, message);
                    LogMessage(MessageType.PrintableInfo, Utils.Format(Strings.EnterState, StateTextTranslator.ToName(newState)));
                }

                _currentBatterySlotState = newState;
                _stateText = StateTextTranslator.ToName(newState);
                _timeIntoState = 0;
                // Asks the worker to commit the serialised slot after its next heartbeat.
                _forceSafe = true;
                // The LED is touched only once the slot is initialised, because _channel may still
                // be unset before that.
                if (_initialized)
                    UpdateDeviceLedStatus(newState);
                LogDebugStatistics();
            }

            base.DoGuiStateChanged(newState, temporary, forceUpdate);
        }

        #endregion

        #region Device Actions

        /// <summary>
        /// Both arguments are required, and a second call while initialised throws. Inside the
        /// device lock it wires the event handlers, creates the unlocker once, detects a reconnect
        /// during a run, clears the battery flags, restores the helper logic and initialises the
        /// channel. On a reconnect with a detected cable, FinalizeInitialisation is deferred into
        /// the RestartConnection callbacks, so _initialized stays false until the cable has
        /// answered.
        /// </summary>
        internal void Connected(AManagedMeasurementDevice device, ICombinedChannel channel)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));

            if (channel == null) throw new ArgumentNullException(nameof(channel));

            lock (_deviceMutex)
            {
                if (_initialized) throw new InvalidOperationException("The BatterySlot is already initialized, cannot connect twice.");

                _device = device;
                _channel = channel;
                _channel.ChannelLogMessage += _channel_LogMessage;

                //pass events on to proper labels
                _device.NameChanged += _device_NameChanged;
                _device.DeviceLogMessage += _device_LogMessage;
                _device.HardwareDataUpdated += _device_HardwareDataUpdated;

                _unlock = _unlock ?? new DeviceUnlocker(this);

                // Disconnected is set by Disconnected(), so this detects a reconnect during a run.
                var wasInProgress = CurrentGUIState == GuiBatteryState.Disconnected;
                if (wasInProgress)
                    DoGuiStateChanged(GuiBatteryState.Init);

                FinishedTemporaryState();
                ResetFlags();
                // Uses _restoreType: Cold on the first connect, Hot after Disconnected.
                TryRestoreHelpers(_restoreType);

                channel.Initialize(this);

                if (wasInProgress && AdapterCableDetected)
                {
                    // An adapter that is still unlocked is locked first, and RestartConnection
                    // runs as the lock callback; otherwise it runs at once.
                    if (_unlock.Unlocked)
                    {
                        _unlock.Lock(RestartConnection);
                    }
                    else { RestartConnection(null); }
                }
                else
                {
                    FinalizeInitialisation();
                }
            }
        }

        private void _device_NameChanged()
        {
            _analysisDisplay?.NameChanged();
        }

        private void _device_LogMessage(string msg)
        {
            LogMessage(MessageType.Debug, msg);
        }


        private void _channel_LogMessage(string msg)
        {
            LogMessage(MessageType.Debug, msg);
        }

        private IHardwareData _lastHardwareData;

        /// <summary>
        /// Logs a hardware change only when the high voltage moved by more than 1 or the low
        /// voltage by more than 0.25 since the last logged value. Slow drift therefore adds up:
        /// 48.0, 48.6, 49.2 logs only at 49.2, which is 1.2 away from 48.0.
        /// </summary>
        private void _device_HardwareDataUpdated(IHardwareData data)
        {
            var lastDataWasntSet = _lastHardwareData == null;
            var valueNotTheSame = lastDataWasntSet ||
                                  Math.Abs(_lastHardwareData.DischargerHighV - data.DischargerHighV) > 1 ||
                                  Math.Abs(_lastHardwareData.DischargerLowV - data.DischargerLowV) > 0.25;
            if (!valueNotTheSame) return;

            LogMessage(MessageType.Debug, string.Format("hardware data changed from: {0} to: {1}",
                _lastHardwareData,
                data));
            _lastHardwareData = data;
        }

        /// <summary>
        /// LED mapping: off without a battery, fast green at Init, fast red on Error, steady red
        /// while the battery is being worked on, steady orange in waiting and transition states, a
        /// fast blink at the end (green when passed, orange otherwise) and a slow orange blink when
        /// disconnected.
        /// </summary>
        private void UpdateDeviceLedStatus(GuiBatteryState state)
        {
            switch (state)
            {
                case GuiBatteryState.None:
                case GuiBatteryState.GroupIncomplete:
                case GuiBatteryState.NoBattery:
                    _channel.SetLedState(LedState.Off, LedColor.Green);
                    break;
                case GuiBatteryState.Init:
                    _channel.SetLedState(LedState.BlinkFast, LedColor.Green);
                    break;
                case GuiBatteryState.Error:
                    _channel.SetLedState(LedState.BlinkFast, LedColor.Red);
                    break;
                case GuiBatteryState.BlockingAction:
                case GuiBatteryState.ReadingBMS:
                case GuiBatteryState.WaitingForPrecharge:
                case GuiBatteryState.PreCharging:
                case GuiBatteryState.WaitingForDischarge:
                case GuiBatteryState.Discharging:
                case GuiBatteryState.WaitingForRecharge:
                case GuiBatteryState.ReCharging:
                case GuiBatteryState.BatteryPriming:
                case GuiBatteryState.WaitingForPriming:
                case GuiBatteryState.ReadingBMSEventLog:
                    _channel.SetLedState(LedState.Constant, LedColor.Red);
                    break;
                case GuiBatteryState.Starting:
                case GuiBatteryState.DelayBeforeRecharge:
                case GuiBatteryState.DelayBeforePrecharge:
                case GuiBatteryState.GenerateReport:
                case GuiBatteryState.StoppingDevice:
                case GuiBatteryState.ReadyForAnalysis:
                case GuiBatteryState.WaitForRepair:
                    _channel.SetLedState(LedState.Constant, LedColor.Orange);
                    break;
                case GuiBatteryState.AnalysisComplete:
                    // AnalysisSuccessfull computes the full end results on every call, so entering
                    // AnalysisComplete evaluates them here.
                    _channel.SetLedState(LedState.BlinkFast, AnalysisSuccessfull ? LedColor.Green : LedColor.Orange);
                    break;
                case GuiBatteryState.Disconnected:
                    _channel.SetLedState(LedState.BlinkSlow, LedColor.Orange);
                    break;
                // Unknown states throw. In TryRestoreHelpers that lands in the catch and forces a
                // slot reset.
                default:
                    throw new ArgumentException("State not handled", nameof(state));
            }
        }

        private void ResetFlags()
        {
            ResetBatteryFlags();
        }

        #endregion

        #region Analysis Helper Methods

        private void ResetBatteryFlags()
        {
            _batteryPresent = _batteryValid = false;
        }

        /// <summary>
        /// Rebuilds the helper logic after a load or reconnect in a fixed order: demo parameters,
        /// charge logic choice, logic restores, BMS plug-in, driver, statistics, results, BMS
        /// tracking, LED and state getter. Any exception marks the slot finished with
        /// ShutdownManager and forces a full logic reset.
        /// </summary>
        private void TryRestoreHelpers(RestoreType restoreType)
        {
            try
            {
                if (IsBusy)
                    ShutdownManager.MarkBusy(this);

                if (restoreType != RestoreType.Cold && _parameters == null)
                    Logger.Log(Source.StateProcess, new Exception(string.Format("restoring with _parameters null: {0}", restoreType)));

                TrySetDemoParameters();
                RestoreChargeLogic();
                TryRestoreLogic(_charger);
                TryRestoreLogic(_discharger);
                TryRestoreLogic(_bmsTracking);
                TryRestoreBMSPlugin(restoreType);
                TryLoadBMSDriver();
                TryRestoreStatistics();
                TryRestoreResults();
                TryRestoreForBMSTracking(restoreType);
                UpdateDeviceLedStatus(CurrentGUIState);
                _results.SetApplicationStateGetter(GetSlotStateData);
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e, "Restoring battery slot failed");
                //try to reset results
                ShutdownManager.MarkFinished(this);
                ForceResetBatterySlotLogic();
            }
        }

        /// <summary>
        /// Picks _charger from whichever specialised charge logic is set, in the order precharge,
        /// recharge, recovery, delay. When none is set, _charger keeps its value.
        /// </summary>
        private void RestoreChargeLogic()
        {
            if (_preCharge != null)
                _charger = _preCharge;
            else if (_reCharge != null)
                _charger = _reCharge;
            else if (_batteryRecoveryCharge != null)
                _charger = _batteryRecoveryCharge;
            else if (_delayForCharge != null)
                _charger = _delayForCharge;
        }

        private void TryRestoreLogic(GeneralLogic logic)
        {
            // Each logic object gets this slot, the channel, the parameters and the restore type;
            // a null logic is skipped.
            logic?.Restore(this, _channel, _parameters, _restoreType);
        }

        private void TryRestoreStatistics()
        {
            // Statistics and results parameters are rebuilt only for an analysis that is still
            // running.
            if (_isBusy)
                _statistics = new StoreStatistics(_parameters);
        }

        private void TryRestoreResults()
        {
            if (_isBusy)
                _results?.SetParameters(_parameters);
        }

        /// <summary>
        /// Unlocks the cable before an analysis. The battery is woken unless it is already both
        /// present and valid.
        /// </summary>
        public void PrepareForAnalysis()
        {
            _unlock.Unlock(_channel as IBMSChannel, info =>
            {
                DeviceUnlockTest(info, !IsBatteryPresent || !IsBatteryValid);
            });
        }

        /// <summary>
        /// Does nothing unless the state machine currently allows recovery.
        /// </summary>
        public void StartRecovery()
        {
            //Start recovery also goes to the target state
            if (AllowedCommands.CanStartRecovery)
                DoBatteryRecovery();
        }

        public void StartAnalysis(IAnalysisParameters parameters)
        {
            // Parameters are applied first, and this throws when a busy slot already has
            // parameters, so DoStart only runs with valid parameters.
            SetAnalysisParameters(parameters);
            DoStart();
        }

        /// <summary>
        ///     Gets or sets the discharger locked.
        /// </summary>
        /// <value><c>true</c> if discharger locked; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool DischargerLocked
        {
            // True only when the device reports the discharger locked and this slot has not set
            // its own flag, so a lock this slot set itself does not count against
            // IsDischargerFree. The setter writes both flags.
            get { return ((AManagedMeasurementDevice) Device).DischargerLocked && !_dischargerLocked; }
            set
            {
                _dischargerLocked = value;
                ((AManagedMeasurementDevice) Device).DischargerLocked = value;
            }
        }

        /// <summary>
        ///     Sets the analysis parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="System.InvalidOperationException">
        ///     Busy: You cannot change the AnalysisParamters once the test has
        ///     has already been started
        /// </exception>
        /// <exception cref="System.ArgumentException">The provided parameters are not of the proper type</exception>
        private void SetAnalysisParameters(IAnalysisParameters parameters)
        {
            // The first parameters are always accepted; replacing them is refused only while an
            // analysis is running.
            if (_parameters != null && IsBusy)
                throw new InvalidOperationException(
                    "Busy: You cannot change the AnalysisParamters once the test has has already been started");

            // Only the concrete AnalysisParameters type is accepted, and _parameters is already
            // overwritten with null when the cast fails.
            _parameters = parameters as AnalysisParameters;
            if (_parameters == null)
                throw new ArgumentException("The provided parameters are not of the proper type", nameof(parameters));

            // The profile check, device variables, new statistics, demo values and BMS support all
            // depend on the new parameters, so they follow the assignment.
            _parameters.ValidateProfile = _parameters.Measurement.ValidateParameters;
            _parameters.SetDeviceVariables(_device, _channel);
            _statistics = new StoreStatistics(_parameters);
            TrySetDemoParameters();
            LoadBatteryBMSSupport();
        }

        private void TrySetDemoParameters()
        {
            //
            // In case we're using the demo analyzer, we need to see
            // the inserted profile, so we will assume what would be a
            // perfect case
            //
            if (!(_channel is IDemoChannel demo) || _parameters == null)
                return;
            var bat = _parameters.Battery;
            var charge = _parameters.Charger;
            demo.SetUsedParameters(new DemoParameters(bat.RatedCapicity, bat.MinimumVoltage, bat.NominalVoltage,
                charge.RatedCurrent, charge.OutputVoltage, bat.RatedImpedance));
        }

        /// <summary>
        /// On success the readout-running flag is cleared so nothing waits on an old readout. On
        /// failure nothing throws; an error is logged only when the measurement asked for BMS
        /// tracking, with the text chosen by whether the channel can reach a BMS at all.
        /// </summary>
        private void LoadBatteryBMSSupport()
        {
            if (TryLoadBMSDriver())
            {
                _bmsReadoutRunning.Reset();
                return;
            }

            if (_parameters.Measurement.TrackBatteryBMS)
            {
                if (_channel is IBMSChannel)
                    LogMessage(MessageType.Error, Utils.Format(
                        "Measurement got BMS tracking enabled, but couldn't load the proper BMS module. Requested: '{0}'",
                        _parameters.BatteryParams.BMSChip));
                else
                    LogMessage(MessageType.Error,
                        "The test device doesn't support BMS readouts");
            }
        }

        private bool TryLoadBMSDriver()
        {
            // Needs a BMS channel and battery parameters; the plug-in comes back through the out
            // argument into _bmsPlugin.
            return BMSChannel != null && _parameters?.BatteryParams?.TryGetBMSInterface(out _bmsPlugin, BMSChannel, this) == true;
        }

        /// <summary>
        /// Only a cold restore reloads the driver, and it does so in the unlock callback, after the
        /// cable has answered, not before this method returns.
        /// </summary>
        private void TryRestoreBMSPlugin(RestoreType restoreType)
        {
            if (restoreType != RestoreType.Cold)
                return;
            _unlock.Unlock(_channel as IBMSChannel, info =>
            {
                DeviceUnlockTest(info, !IsBatteryPresent || !IsBatteryValid);
                TryLoadBMSDriver();
            });
        }

        /// <summary>
        /// Creates BMS tracking for a new analysis. Its dynamic data provider is attached to the
        /// results only when the last BMS readout did not fail. A NotSupportedException from
        /// creation is logged as an error, and _bmsTracking then keeps its previous value.
        /// </summary>
        private void PrepareForBMSTracking()
        {
            //create logic
            try
            {
                _bmsTracking = new BMSTrackingLogic(this, _parameters, _channel);
                if (!HasBMSReadoutError)
                    _results.AddDynamicDataProvider(_bmsTracking.DynamicDataProvider);
                _bmsTracking.Started();
            }
            catch (NotSupportedException ns)
            {
                LogMessage(MessageType.Error, ns.Message);
            }
        }

        /// <summary>
        /// Zeroes the stored BMS readings and the restore time correction.
        /// </summary>
        private void ResetBMSSafetyVariables()
        {
            _bmsChargeOverTemperatureAlarm = false;
            _bmsProfileDischargeTemperatureAlarm = false;
            _bmsTemperature = 0;
            _bmsMinimumCellVoltage = 0;
            _bmsRemainingCapacity = 0;
            _bmsRemainingEnergy = 0;
            _bmsRestoreTimeCorrection = 0;
        }

        #region IMeasurmentLogicSet - Implementation

        /// <summary>
        /// Each read recomputes the alarms from the latest BMS temperature before returning one of
        /// them.
        /// </summary>
        internal bool BMSDischargeTemperatureAlarm
        {
            get
            {
                UpdateBatteryTemperatureSafety();
                return _bmsProfileDischargeTemperatureAlarm;
            }
        }

        internal bool BMSChargeTemperatureAlarm
        {
            get
            {
                UpdateBatteryTemperatureSafety();
                return _bmsProfileChargeTemperatureAlarm;
            }
        }

        internal bool BMSChargeTempearturePause
        {
            get
            {
                UpdateBatteryTemperatureSafety();
                return _bmsChargeOverTemperatureAlarm;
            }
        }

        /// <summary>
        /// Applies hysteresis to the alarms. An alarm switches on above the profile maximum plus 1
        /// degree and stays on until the temperature falls below the midpoint between that maximum
        /// and the board temperature. Example: maximum 60, board 30: on above 61, off below 45.
        /// Without parameters the flags keep their values.
        /// </summary>
        private void UpdateBatteryTemperatureSafety()
        {
            if (Parameters == null)
                return;

            const float margin = 1f;
            var boardAvgTempDraining = (Parameters.BatteryParams.MaximumDischargeTemperature - Device.BoardTemperatureNoDischarge)/2 + Device.BoardTemperatureNoDischarge;
            var boardAvgTempCharging = (Parameters.BatteryParams.MaximumChargeTemperature - Device.BoardTemperatureNoDischarge)/2 + Device.BoardTemperatureNoDischarge;
            _bmsProfileDischargeTemperatureAlarm =
                 _bmsTemperature > Parameters.BatteryParams.MaximumDischargeTemperature + margin ||
                 _bmsProfileDischargeTemperatureAlarm && _bmsTemperature >= boardAvgTempDraining;
            _bmsProfileChargeTemperatureAlarm =
                 _bmsTemperature > Parameters.BatteryParams.MaximumChargeTemperature + margin ||
                 _bmsProfileChargeTemperatureAlarm && _bmsTemperature >= boardAvgTempCharging;

        }


        /// <summary>
        /// Always false, so the cell-voltage limit never triggers from here.
        /// </summary>
        internal bool BMSMinimumCellVoltageReached => false;

        public bool BMSValueTemperatureAlarm
        {
            get { return _bmsChargeOverTemperatureAlarm; }
            set { _bmsChargeOverTemperatureAlarm = value; }
        }

        public double BMSValueTemperature
        {
            get { return _bmsTemperature; }
            set { _bmsTemperature = value; }
        }

        public double BMSValueMinimumCellVoltage
        {
            get { return _bmsMinimumCellVoltage; }
            set { _bmsMinimumCellVoltage = value; }
        }

        public double BMSValueRemainingCapacity
        {
            get { return _bmsRemainingCapacity; }
            set { _bmsRemainingCapacity = value; }
        }

        public double BMSValueRemainingEnergy
        {
            get { return _bmsRemainingEnergy; }
            set { _bmsRemainingEnergy = value; }
        }

        #endregion

        #region IMeasurementSlot Implementation

        /// <summary>
        /// Null data is ignored. The temperature gets the debug offset, the minimum cell voltage
        /// changes only when cell voltages are present, and the Capacity flag decides whether
        /// RemainingCapacity goes into the capacity or the energy field. The active charger gets
        /// the same data.
        /// </summary>
        internal void ReceivedBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
        {
            if (pluginData == null)
                return;

            _bmsChargeOverTemperatureAlarm = pluginData.ChargeOverTemperature.GetValueOrDefault();
            _bmsTemperature = pluginData.Temperature + _debugVariables.BMSTemperatureOffset;

            if (pluginData.CellVoltages != null)
                _bmsMinimumCellVoltage = pluginData.CellVoltages?.Min ?? 0;

            if (pluginData.Capacity)
                _bmsRemainingCapacity = pluginData.RemainingCapacity;
            else
                _bmsRemainingEnergy = pluginData.RemainingCapacity;

            _charger?.UpdateBmsData(pluginData);
        }

        /// <summary>
        /// After a restore the BMS provider is reattached, and the current total duration is stored
        /// as a pending correction that FinishBMSTimeCorrection completes on the first new result
        /// data.
        /// </summary>
        private void TryRestoreForBMSTracking(RestoreType restoreType)
        {
            if (_bmsTracking == null)
                return;

            _results.RestoreDynamicDataProvider(_bmsTracking.DynamicDataProvider, restoreType);

            _bmsRestoreTimeCorrection = _results.TotalDurationMS;
            _bmsTimeCorrectionPending.Set();
        }

        /// <summary>
        /// Values the application must fill in are completed first, so the charger and the results
        /// both see the finished values. The charger gets only BMS-sourced data.
        /// </summary>
        internal void DynamicDataAdded(IDynamicDataProvider provider, IDynamicData[] values)
        {
            values.ToList().ForEach(ProcessDynamicData);

            if (_charger != null && provider.DataSource == DataSource.BMS)
                _charger.UpdateBmsData(values);

            _results.AddDynamicData(provider, values);
        }

        private void ProcessDynamicData(IDynamicData data)
        {
            if (data.Description.YMustBeSetByApplication)
                data.RawYValue = GetRawValue(data.Description.YType);
            if (data.Description.XMustBeSetByApplication)
                data.RawXValue = GetRawValue(data.Description.XType);
        }

        /// <summary>
        /// Supplies the values plug-ins leave to the application. Time is milliseconds since
        /// DateTime's zero tick in UTC; TimeStamp and TimeSpan are the analysis duration, shifted
        /// by the restore correction once it is final; Voltage is the last battery voltage. Every
        /// other type throws NotSupportedException.
        /// </summary>
        private double GetRawValue(DynamicDataTypes type)
        {
            switch (type)
            {
                case DynamicDataTypes.Time:
                    return new TimeSpan(DateTime.UtcNow.Ticks).TotalMilliseconds;

                // the plug-ins' dynamic data (BMS tracking) is stamped with its place in the analysis
                case DynamicDataTypes.TimeStamp:
                case DynamicDataTypes.TimeSpan:
                    return _bmsTimeCorrectionPending
                        ? _results.TotalDurationMS
                        : _results.TotalDurationMS - _bmsRestoreTimeCorrection;

                case DynamicDataTypes.Voltage:
                    return _batteryVoltage;

                case DynamicDataTypes.Current:
                case DynamicDataTypes.Capacity:
                case DynamicDataTypes.Energy:
                case DynamicDataTypes.Percentage:
                case DynamicDataTypes.Resistance:
                default:
                    throw new NotSupportedException(Utils.Format(
                        "The DynamicDataTypes.{0} is not handled by the 'double AnalysisResults.GetRawValue(DynamicDataTypes)', please implement the value",
                        type));
            }
        }

        #endregion

        #endregion

        public double GetCurrentVoltage()
        {
            return _batteryVoltage;
        }

        #region GUI Methods

        public void SetAnalysisDisplay(IAnalysisDisplay display)
        {
            _results.SetDisplay(display);
            _analysisDisplay = display;
        }

        public void SetImageProvider(IImageProvider provider)
        {
            _results.SetImageProvider(provider);
        }

        /// <summary>
        /// The first stop of a busy analysis logs a reason chosen by the exit code, turns a user
        /// stop after a finished discharge into UserInterruptedAfterDischarge and records the GUI
        /// state and duration. A repeated stop that IsStopSlotReset recognises stops and then
        /// forces a full logic reset.
        /// </summary>
        public void StopAnalysis(StateExitCode exitCode)
        {
            if(!IsStopSlotReset)
            {
                if (IsBusy && exitCode == StateExitCode.ApplicationClose)
                {
                    LogMessage(MessageType.Error,
                        Strings.AnalysisCancelledBecauseApplicationClose);
                    ErrorSolutions.Add(Strings.StopDueToClose, new []{Strings.WindowsUpdates, Strings.PowerOutage});
                }
                else if (IsBusy && exitCode == StateExitCode.OutOfMemory)
                {
                    LogMessage(MessageType.Error,
                        Strings.AnalysisCancelledBecauseOutOfMemory);
                    ErrorSolutions.Add(Strings.StopDueToMemory, new []{Strings.UpdateMemory});
                }
                else if (IsBusy && exitCode == StateExitCode.UserInterrupted)
                {
                    if (_results.FinishedDischarge)
                    {
                        LogMessage(MessageType.Info,
                            Strings.AnalysisCancelledByUserAfterDischarge);
                        exitCode = StateExitCode.UserInterruptedAfterDischarge;
                    }
                    else
                    {
                        LogMessage(MessageType.Error, Strings.AnalysisCancelledByUser);
                    }
                }

                _results.ExitCode = exitCode;
                
                DoStop();

                // A stop while idle records nothing, so it can never lead to a forced reset.
                if (!IsBusy)
                    return;
                _lastStopState = CurrentGUIState;
                _forceStopTimestamp = Results.TotalDuration;
            }
            else
            {
                DoStop();
                ForceResetBatterySlotLogic();
            }
        }

        /// <summary>
        /// The second try block makes sure DoStop still runs when clearing the data throws. The
        /// clear calls start background jobs and return before the data is actually gone.
        /// </summary>
        private void ForceResetBatterySlotLogic()
        {
            try
            {
                ClearCycleData();
                RemoveBMSLogic();
                ClearAnalysisData();
                RemoveChargerLogic();

                FinishedDischarging();
                ClearAnalysisParameters();
                LogMessage(MessageType.Error, Strings.ForceSlotReset);
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e, "Failed to reset the battery slot");
            }
            try
            {
                DoStop();
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e, "Abort of the state process failed");
            }
        }

        public bool IsStopSlotReset
        {
            get
            {
                // This is true only for a repeated stop in a busy slot. It requires the same GUI
                // state as at the first stop, a state other than None, and more than
                // 5 s of results duration since then. Example: first stop at 120 s; a second stop
                // at 124 s stops normally again, one at 126 s in the same state forces a reset.
                return _lastStopState == CurrentGUIState
                    && _lastStopState != GuiBatteryState.None
                    && _forceStopTimestamp != TimeSpan.Zero
                    && (_forceStopTimestamp).Add(new TimeSpan(0, 0, 5)) < Results.TotalDuration
                    && _isBusy;
            }
        }

        /// <summary>
        /// Commits the slot once on application exit; after the commit callback has set
        /// _latestStateSaved, further calls return at once.
        /// </summary>
        public void SaveAnalysisFromExit()
        {
            if (_latestStateSaved)
                return;
            if (IsBusy)
                LogMessage(MessageType.Warning, Strings.AnalysisSaveApplicationClose);

            try
            {
                _lastSerializedBatterySlot = GetSlotStateData();
                _results.Commit(DoneForClose, _lastSerializedBatterySlot);
            }
            catch (Exception e)
            {
                Logger.Log(Source.StateProcess, e, "failed to commit analysis before exiting the application");
            }
        }

        private void DoneForClose()
        {
            _latestStateSaved = true;
        }

        public IBatterySlot FullReset(Action<IBatterySlot> guiHookFunction)
        {
            return ForceFullReset(this, guiHookFunction);
        }

        /// <summary>
        /// The charger takes precedence; with neither logic present nothing happens and nothing is
        /// logged.
        /// </summary>
        public void ForceUserStateDone()
        {
            if (_charger != null)
            {
                LogMessage(MessageType.Info, "User Enforced State Done");
                _charger.Done = true;
            }
            else if (_discharger != null)
            {
                LogMessage(MessageType.Info, "User Enforced State Done");
                _discharger.Done = true;
            }
        }

        public void ForceStateTimeout()
        {
            if (_charger == null && _discharger == null)
            {
                return;
            }
            LogMessage(MessageType.Info, "User Enforced State Timeout");
            // Calls the same timeout handling the state map countdown would call, without waiting
            // for it to expire.
            DoStateMapTimeout();
        }

        /// <summary>
        /// Saves the result into JALMETEC file
        /// </summary>
        /// <param name="path">file name and extension</param>
        public void SaveAs(string path)
        {
            _results.ExportToPath(path);
        }

        #endregion

        #region IBatterySlot-Implementation

        [XmlIgnore]
        public IResultData Results => _results;

        /// <summary>
        /// Closes any earlier monitor, returns null without a display, and otherwise registers the
        /// new one as an open operator action whose Closed event removes it again. The GUI state is
        /// then resent with forceUpdate set.
        /// </summary>
        public IProgressMonitor CreateProgressMonitor(string title)
        {
            _progressMonitor.Reset()?.Done();

            var monitor = _analysisDisplay?.CreateProgressMonitor(title);
            if (monitor == null)
                return null;
            _progressMonitor.Set(monitor);
            lock (_guiMutex)
            {
                OperatorActionOpened();
                _overlayPanels.Add(monitor);
                monitor.Closed += OverlayPanelClosed;
            }
            base.DoGuiStateChanged(CurrentGUIState, false, true);
            return monitor;
        }

        /// <summary>
        /// Returns null when there is no display. An open question counts as an operator action
        /// until it closes.
        /// </summary>
        public IOperatorQuestion AskOperatorQuestion(string title, string message, MessageBoxButtons buttons)
        {
            var question = _analysisDisplay?.AskOperatorQuestion(title, message, buttons, null);
            if (question == null)
                return null;
            lock (_guiMutex)
            {
                OperatorActionOpened();
                _overlayPanels.Add(question);
                question.Closed += OverlayPanelClosed;
            }
            base.DoGuiStateChanged(CurrentGUIState, false, true);
            return question;
        }

        /// <summary>
        /// OperatorActionClosed is called only when the panel was still listed, so a second Closed
        /// event for the same panel does not count twice.
        /// </summary>
        private void OverlayPanelClosed(object sender, EventArgs args)
        {
            if (!(sender is IOverlayPanel panel))
                return;
            lock (_guiMutex)
            {
                panel.Closed -= OverlayPanelClosed;
                if (_overlayPanels.Remove(panel))
                    OperatorActionClosed();
            }
            base.DoGuiStateChanged(CurrentGUIState, false, true);
        }

        public bool HasOperatorQuestion
        {
            get
            {
                lock (_guiMutex)
                {
                    return _overlayPanels.Any(p => p is IOperatorQuestion);
                }
            }
        }

        public bool HasOperatorNotification
        {
            get
            {
                lock (_guiMutex)
                {
                    return _overlayPanels.Any(p => p is IProgressMonitor);
                }
            }
        }

        /// <summary>
        ///     Gets the device channel.
        /// </summary>
        /// <value>The device channel.</value>
        public IChannel DeviceChannel => _channel;

        /// <summary>
        ///     Gets the id.
        /// </summary>
        /// <value>The id.</value>
        [XmlIgnore]
        public Channel ID => _channel?.ID ?? (Channel) (-1);

        /// <summary>
        ///     Gets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlIgnore]
        public string Name => _channel?.Name ?? _results.Name;

        [XmlIgnore]
        public string FullName => _channel?.FullName ?? "";

        /// <summary>
        /// Device identifier and channel number separated by a space; missing parts become an empty
        /// string and 0.
        /// </summary>
        [XmlIgnore]
        public string UniqueIdentifier => Utils.Format("{0} {1}", _device?.UniqueIdentifier ?? "", _channel?.ID ?? 0);

        [XmlIgnore]
        public string ChannelString => _channel?.ChannelString ?? "";

        /// <summary>
        ///     Gets a value indicating whether [analysis successfull].
        /// </summary>
        /// <value><c>true</c> if [analysis successfull]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool AnalysisSuccessfull
        {
            get
            {
                try
                {
                    // Builds the complete end results on every read. Null parameters or results
                    // surface as null exceptions and give false.
                    var result = OverallAnalysisResults.CreateEndResults(this, _parameters, _results);
                    return result.PassedOverall;
                }
                catch (ArgumentNullException e)
                {
                    return false;
                }
                catch (NullReferenceException e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [is demo slot].
        /// </summary>
        /// <value><c>true</c> if [is demo slot]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public override bool IsDemoSlot => _device?.IsDemoDevice == true;

        /// <summary>
        ///     Gets the analysis count.
        /// </summary>
        /// <value>The analysis count.</value>
        [XmlIgnore]
        public int CycleCount => _results?.AnalysisCount ?? 1;

        /// <summary>
        ///     Gets the required cycles.
        /// </summary>
        /// <value>The required cycles.</value>
        [XmlIgnore]
        public int RequiredCycles => _parameters?.MeasurementParams.TimesRepeatAnalysis ?? 1;

        /// <summary>
        ///     Gets or sets the name of the results file.
        /// </summary>
        /// <value>The name of the results file.</value>
        [XmlIgnore]
        public string ResultFile { get; private set; }

        /// <summary>
        ///     Gets or sets the last name of the file.
        /// </summary>
        /// <value>The last name of the file.</value>
        public string LastFileName { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [delete file on dispose].
        /// </summary>
        /// <value><c>true</c> if [delete file on dispose]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool DeleteFileOnDispose { get; private set; }

        /// <summary>
        /// CreateDeviceBatterySlot clears the analysis data of a restored slot when this is false.
        /// </summary>
        private bool HasMeasurementData => _results.Finished || _results.Started;

        /// <summary>
        ///     Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy.Set(value); }
        }

        /// <summary>
        ///     Gets a value indicating whether [same state machine version].
        /// </summary>
        /// <value><c>true</c> if [same state machine version]; otherwise, <c>false</c>.</value>
        public bool SameStateMachineVersion => _results.StateMachineVersion == LogicRelease.ApplicationVersion;

        /// <summary>
        ///     Gets a value indicating whether this instance can charge.
        /// </summary>
        /// <value><c>true</c> if this instance can charge; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool CanCharge => _channel != null;

        /// <summary>
        ///     Gets a value indicating whether this instance can discharge.
        /// </summary>
        /// <value><c>true</c> if this instance can discharge; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool CanDischarge => _channel != null;

        /// <summary>
        ///     Gets a value indicating whether this instance can access the BMS.
        /// </summary>
        /// <value><c>true</c> if this instance can access the BMS; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool CanAccessBMS => _channel is IBMSChannel;

        /// <summary>
        ///     Gets a value indicating whether [latest state saved].
        /// </summary>
        /// <value><c>true</c> if [latest state saved]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool LastestStateSaved => _latestStateSaved;

        /// <summary>
        ///     Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        [XmlIgnore]
        public ICombinedChannel Channel => _channel;

        /// <summary>
        ///     Gets the device.
        /// </summary>
        /// <value>The device.</value>
        [XmlIgnore]
        public IMeasurementDevice Device => _device;

        /// <summary>
        ///     Gets the analysis parameters.
        /// </summary>
        /// <value>The analysis parameters.</value>
        [XmlIgnore]
        public IAnalysisParameters Parameters => _parameters;

        /// <summary>
        ///     Gets the device ratings.
        /// </summary>
        /// <value>The device ratings.</value>
        [XmlIgnore]
        public DeviceRatings DeviceRatings => _device?.DeviceRatings ?? PluginManager.HighestDeviceRatings;

        #region XML Serializable Properties

        /// <summary>
        ///     Gets or sets the slot data
        /// </summary>
        /// <value>The slot data.</value>
        public AnalysisResults AnalysisResults
        {
            get { return _results; }
            set { _results = value; }
        }

        /// <summary>
        ///     Gets or sets the analysis parameters.
        /// </summary>
        /// <value>The analysis parameters.</value>
        public AnalysisParameters AnalysisParameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        ///     Gets or sets the discharge logic.
        /// </summary>
        /// <value>The discharge logic.</value>
        public DischargeLogic DischargeLogic
        {
            get { return _discharger; }
            set { _discharger = value; }
        }

        /// <summary>
        ///     Gets or sets the battery recovery logic.
        /// </summary>
        /// <value>The battery recovery logic.</value>
        public BatteryRecoveryLogic BatteryRecoveryLogic
        {
            get { return _batteryRecoveryCharge; }
            set { _batteryRecoveryCharge = value; }
        }

        /// <summary>
        ///     Gets or sets the precharge logic.
        /// </summary>
        /// <value>The precharge logic.</value>
        public PreChargeLogic PreChargeLogic
        {
            get { return _preCharge; }
            set { _preCharge = value; }
        }

        /// <summary>
        ///     Gets or sets the delay for charge logic.
        /// </summary>
        /// <value>The delay for charge logic.</value>
        public DelayForChargeLogic DelayForChargeLogic
        {
            get { return _delayForCharge; }
            set { _delayForCharge = value; }
        }

        /// <summary>
        ///     Gets or sets the re charge logic.
        /// </summary>
        /// <value>The re charge logic.</value>
        public ReChargeLogic ReChargeLogic
        {
            get { return _reCharge; }
            set { _reCharge = value; }
        }

        /// <summary>
        ///     Gets or sets the Battery Tracking Logic.
        /// </summary>
        /// <value>The Battery Tracking charge logic.</value>
        public BMSTrackingLogic BMSTrackingLogic
        {
            get { return _bmsTracking; }
            set { _bmsTracking = value; }
        }

        /// <summary>
        /// Used by external processes to mark the current device/battery which makes it available after analysis or after restartup.
        /// </summary>
        public PersistentVariable VariableStore
        {
            // The setter replaces the whole store, including all keys that were set before.
            get { return _persistentVariable; }
            set { _persistentVariable = value; }
        }

        #endregion


        public void Tick(int msPassed)
        {
            EventTimerTick(msPassed);
        }

        /// <summary>
        ///     Handles the Tick event of the EventTimer control.
        /// </summary>
        /// <param name="msPassed">Number of ms passed since last timer event handler exit</param>
        private void EventTimerTick(int msPassed)
        {
            _results?.TryUpdateResultsDuration(msPassed);

            _charger?.Tick(msPassed);
            _discharger?.Tick(msPassed);

            _timeIntoState += msPassed;

            // The countdown stops once it reaches zero or below, so it can go negative by at most
            // one tick.
            if (_timeoutTimer > 0)
                _timeoutTimer.Subtract(msPassed);

            if (_stateMapTimeout > 0)
            {
                _stateMapTimeout.Subtract(msPassed);
                if (_stateMapTimeout <= 0)
                    DoStateMapTimeout();
            }

            // Errors found by the charge or discharge logic are raised before the heartbeat, so
            // that heartbeat already sees the error state.
            CheckForErrors();

            try
            {
                // Resetting first drops a signal left from an earlier heartbeat or from the
                // worker's exit, so the wait below matches this tick's heartbeat.
                _heartbeatDone?.Reset();
                _semaphore?.Set();
            }
            catch (Exception exc)
            {
                Logger.Log(Source.StateProcess, exc);
            }

            try
            {
                // The Set just above wakes the worker; this waits for _heartbeatDone, which RunThread
                // sets in its finally once the worker has run one heartbeat, and the tick blocks here
                // until then. So heartbeats run once per tick and never overlap the BMS tracking
                // tick or the cable poll that follow. Without a running worker nothing answers.
                if (_isRunning && !_threadStopped)
                    _heartbeatDone?.WaitOne();
            }
            catch (Exception exc)
            {
                Logger.Log(Source.StateProcess, exc);
            }

            // BMS tracking and the cable poll run after the heartbeat, so they see the state it
            // left.
            _bmsTracking?.Tick(msPassed);

            PollUnlockDevice(msPassed);
        }

        /// <summary>
        /// At most one DoError per tick, and a charger error takes precedence over a discharger
        /// error.
        /// </summary>
        private void CheckForErrors()
        {
            if (_charger != null && _charger.Error)
                DoError();
            else if (_discharger != null && _discharger.Error)
                DoError();
        }

        #endregion

        #region Logic Event Handling

        /// <summary>
        ///     Occurs when [event handler].
        /// </summary>
        /// <param name="args">The <see cref="BelnoRo.Core.Devices.Channels.ChannelButtonEventArgs" /> instance containing the event data.</param>
        public void ButtonEvent(ChannelButtonEventArgs args)
        {
            // Only a press of the start button acts on the state machine; every button change goes
            // to the display, and display exceptions are ignored.
            if (args.Pressed && args.Button == ChannelButtons.StartButton)
            {
                StartButtonPushed();
            }
            try
            {
                _analysisDisplay?.ButtonPushed(args.Button, args.Pressed);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps discharger events onto the state machine and the discharge logic.
        /// NullReferenceExceptions are swallowed, which also covers the cases that touch
        /// _discharger directly while it is null.
        /// </summary>
        public void DischargeEvent(DischargeEvents evt, EventArgs args)
        {
            try
            {
                switch (evt)
                {
                    case DischargeEvents.PrepareReady:
                        DischargerInitialized();
                        DischargerLocked = false;
                        break;

                    case DischargeEvents.PrepareFailed:
                    case DischargeEvents.InverterError:
                        DoError();
                        break;

                    case DischargeEvents.CurrentApplied:
                        _discharger?.CurrentApplied();
                        break;

                    // Logged once, on the event that finds the count at 5, which is the sixth when
                    // counting starts at zero.
                    case DischargeEvents.HardwareClippingEnabled:
                        _discharger?.HardwareClippingChanged(true);
                        if (_results.DischargeCurrentLimitingOccurredCount == 5)
                            LogMessage(MessageType.Info, Strings.DischargeLimitOccured);
                        _results.DischargeCurrentLimitingOccurredCount++;
                        break;

                    case DischargeEvents.HardwareClippingDisabled:
                        _discharger?.HardwareClippingChanged(false);
                        break;

                    case DischargeEvents.DischargeData:
                        var data = Utils.CastEventArgs<DischargeDataEventArgs>(args);
                        DoDataProcessing(data.Data);
                        break;

                    case DischargeEvents.DischargeCurrentCouldNotBeReached:
                        _discharger.DischargeCurrentCouldNotBeSet = true;
                        break;

                    case DischargeEvents.InverterLowVoltageError:
                        _discharger.InputVoltageToLow = true;
                        break;

                    case DischargeEvents.DischargeException:
                        var exception = Utils.CastEventArgs<DischargeExceptionEventArgs>(args);
                        LogException(exception.Exception);
                        DoError();
                        break;

                    case DischargeEvents.OverTemperature:
                        LogMessage(MessageType.Error, Strings.InverterOverTemperature);
                        DoError();
                        break;

                    case DischargeEvents.Disconnected:
                        Disconnected();
                        break;
                }
            }
            catch (NullReferenceException e)
            {
                //slot might be closing
            }
        }

        /// <summary>
        /// Maps charger events onto the state machine; a charge exception raises an error without
        /// being logged here.
        /// </summary>
        public void ChargeEvent(ChargeEvents evt, EventArgs args)
        {
            try
            {
                switch (evt)
                {
                    case ChargeEvents.StartSuccess:
                        ChargerInitialized();
                        break;

                    case ChargeEvents.StartFailed:
                        DoError();
                        break;

                    case ChargeEvents.ChargeData:
                        var data = Utils.CastEventArgs<ChargeDataEventArgs>(args);
                        DoDataProcessing(data.Data);
                        break;

                    case ChargeEvents.ChargeException:
                        DoError();
                        break;

                    case ChargeEvents.Disconnected:
                        Disconnected();
                        break;
                }
            }
            catch (NullReferenceException e)
            {
                //slot might be closing
            }
        }

        private void LogException(Exception e)
        {
            LogException(Source.StateProcess, e);
            LogMessage(MessageType.Error, e.Message);
        }

        /// <summary>
        /// Idle data goes into the data processing; the availability events are cast and trigger no
        /// action here.
        /// </summary>
        public void IdleEvent(IdleEvents evt, EventArgs args)
        {
            switch (evt)
            {
                case IdleEvents.IdleData:
                    var data = Utils.CastEventArgs<IdleDataEventArgs>(args);
                    DoDataProcessing(data.Data);

                    break;

                case IdleEvents.ChargerAvailable:
                    var chg = Utils.CastEventArgs<IdleAvailabilityEventArgs>(args);

                    break;

                case IdleEvents.DischargerAvailable:
                    var dchg = Utils.CastEventArgs<IdleAvailabilityEventArgs>(args);

                    break;

                case IdleEvents.Disconnected:
                    Disconnected();
                    break;
            }
        }

        public void BMSEvent(BMSEvents evt, EventArgs args)
        {
        }

        /// <summary>
        /// Messages are dropped while there are no results. Each one is stamped with the time into
        /// the current state. Warnings and errors set _hasWarning directly, without the
        /// WarningChanged notification, and resend the GUI state; errors are also added to the
        /// statistics, one per line.
        /// </summary>
        public void LogMessage(MessageType type, string message)
        {
            if (_results == null)
                return;
            var time = TimeSpan.FromMilliseconds(_timeIntoState);

            _results.LogSlotMessage(type, _stateText, time, message);
            // This relies on the enum order: every type from Warning upward flags a warning and
            // resends the GUI state.
            if (type >= MessageType.Warning)
            {
                _hasWarning = true;
                this.resendGuiState();
            }

            if (type == MessageType.Error && _statistics != null)
            {
                if (string.IsNullOrEmpty(_statistics.LastErrorMessage))
                    _statistics.LastErrorMessage = message;
                else
                    _statistics.LastErrorMessage = _statistics.LastErrorMessage + "\r\n" + message;
            }
        }

        /// <summary>
        /// The warning is kept while an analysis runs.
        /// </summary>
        public void ClearLogError()
        {
            if (!IsBusy)
                HasWarning = false;
        }

        /// <summary>
        /// Clears _initialized, and the rest runs only when Reset returns true. The results are
        /// told, device handlers are removed, the next restore becomes Hot, and the temporary
        /// Disconnected state is what Connected later checks for to detect a reconnect.
        /// </summary>
        private void Disconnected()
        {
            lock (_deviceMutex)
            {
                if (!_initialized.Reset())
                    return;

                _results?.NotifyDisconnected();

                if (_device != null)
                {
                    LogDebugStatistics();

                    _device.NameChanged -= _device_NameChanged;
                    _device.DeviceLogMessage -= _device_LogMessage;
                    _device.HardwareDataUpdated -= _device_HardwareDataUpdated;
                }

                _restoreType = RestoreType.Hot;

                SetTemporaryState(GuiBatteryState.Disconnected);
            }
        }

        /// <summary>
        /// The display is notified only when the value actually changes.
        /// </summary>
        public bool HasWarning
        {
            get { return _hasWarning; }
            set
            {
                var prev = _hasWarning;
                _hasWarning = value;
                if (prev != _hasWarning)
                    _analysisDisplay?.WarningChanged();
            }
        }

        public bool ClearLastWarning()
        {
            var prev = HasWarning;
            HasWarning = false;
            return prev;
        }

        public bool DischargeStarted => _results.StartedDischarge;

        /// <summary>
        /// Writes the last communication statistics into the log. The cable adapter details are
        /// added only while an adapter is detected, and the interface objects are numbered from 1.
        /// </summary>
        private void LogDebugStatistics()
        {
            LogMessage(MessageType.Debug, $"Last received USB Statistics: {Device.LastUsbStatistics}");
            LogMessage(MessageType.Debug, $"Last inverter comm Statistics: {Device.LastInverterCommStatistics}");
            LogMessage(MessageType.Debug, $"Last BMS comm Statistics: {BMSChannel?.LastBmsCommStatistics}");
            LogMessage(MessageType.Debug, $"Last internal BMS stats: {Device?.LastBmsStats}");
            LogMessage(MessageType.Debug, $"Last internal IRQ stats: {Device?.LastIrqStatistics}");
            if (!AdapterCableDetected)
                return;

            LogMessage(MessageType.Debug, $"Cable adapter CAN Status: {_unlock.CanStatus}");
            LogMessage(MessageType.Debug, $"Cable adapter HSI Status: {_unlock.HsiStatus}");
            var i = 0;
            foreach (var obj in ((object[])_unlock.InterfaceObjects))
            {
                LogMessage(MessageType.Debug, $"Cable adapter interface object ({++i}): {obj}");
            }
        }

        #endregion

        #region Logic Control Actions

        internal DebugVariables CurrentDebugVariables
        {
            get { return _debugVariables; }
            set { _debugVariables = value; }
        }

        /// <summary>
        /// Clears the warning and logs the software, device, firmware, channel and discharger
        /// versions, plus the cable adapter information when one is detected.
        /// </summary>
        public override void StartingMeasurement()
        {
            _hasWarning = false;
            var message = Utils.Format(Strings.StartingMeasurement,
                LogicRelease.CompleteVersion, _device.FullName,
                _device.DeviceVersion.FirmwareString, Channel.ChannelString,
                _device.DeviceVersion.Discharger);

            if (AdapterCableDetected)
                message += " " + Utils.Format(Strings.StartingWithCableAdapter,
                    _unlock.LastCableInformation);

            LogMessage(MessageType.PrintableInfo, message);
        }

        public override void StateMachineInitializing()
        {
        }

        public override bool IsInitialized => true;

        #endregion

        #region State Machine Hooks

        protected override void GuiStateChanged(FsmGuiStateChangedEventArgs args)
        {
            base.GuiStateChanged(args);
            _analysisDisplay?.GuiStateChanged(args.NewState, args.Temporary, args.ForceUpdate);
        }

        protected override void GuiChangedCommandPossibilities(FsmCommandUpdatedEventArgs args)
        {
            // Cached before the event is passed on, so AllowedCommands is already current when the
            // display reacts.
            _allowedCommands.Set(args.AllowedCommands);

            base.GuiChangedCommandPossibilities(args);
            _analysisDisplay?.GuiChangedCommandPossibilities(args.AllowedCommands);
        }

        public JalmetecCommands AllowedCommands => _allowedCommands;

        #endregion

        public void ForceUserError()
        {
            LogMessage(MessageType.Error, "User Enforced Error");
            DoError();
        }

        #region State Machine Actions

        /// <summary>
        /// Sends a zero point (no current, capacity or energy) at the current battery voltage, so
        /// the charge curve starts at the battery's voltage. The pooled object is released after
        /// processing.
        /// </summary>
        private void SendStartingChargeData()
        {
            var data = ObjectPool.New<ChargerData>();
            data.TimeMS = 0;
            data.ChargeCurrent = 0;
            data.VBat = _batteryVoltage;
            data.Capacity_Ah = 0;
            data.Energy_Wh = 0;
            DoDataProcessing(data);
            data.Release();
        }

        private void StopBatteryBMSTracking()
        {
            _bmsTracking?.Stop();
            _bmsTracking = null;
        }

        #endregion

        #region State Machine Actions - User Interaction

        /// <summary>
        /// Without parameters the slot counts as a quick test.
        /// </summary>
        public override bool IsQuickTest => _parameters == null || _parameters.IsQuickTest;

        public override void DoDeviceLicenseCheck()
        {
            if (_device.License.IsCorrupted || !_device.License.IsSet)
                LogMessage(MessageType.Warning, Strings.FallbackLicenseInformation);
        }

        public override bool IsBatteryPresent => _batteryPresent;

        public override bool IsBatteryValid => _batteryValid;

        /// <summary>
        /// Needs parameters. The auto close is blocked when the test neither ends at minimum
        /// voltage nor recharges, or when the plug-in or the cable unlocker asks for it.
        /// </summary>
        public override bool BlockAutoCloseOnFinish =>
            !(_parameters.BatteryParams.MinimumVoltageEndTest || _parameters.MeasurementParams.MustReCharge) ||
            //use the one that's used to communicate
            _bmsPlugin?.BlockAutoCloseOnFinish == true || _unlock.BlockAutoCloseOnFinish;

        public override bool MustPrecharge => _parameters.MeasurementParams.MustPreCharge;

        public override bool MustDischarge => _parameters.MeasurementParams.MustDischarge;

        public override bool MustRecharge => _parameters.MeasurementParams.MustReCharge;

        /// <summary>
        /// Example with 3 repetitions: at count 2 it is true; at count 3 it is true only when
        /// precharge is required and has not started; at count 4 it is false.
        /// </summary>
        public override bool MustCycle =>
            _parameters.MeasurementParams.TimesRepeatAnalysis > _results.AnalysisCount ||
            _parameters.MeasurementParams.TimesRepeatAnalysis == _results.AnalysisCount &&
            _parameters.MeasurementParams.MustPreCharge &&
            !_results.StartedPreCharge;

        /// <summary>
        /// A BMS log is read only when the parameters ask for it and the results have started.
        /// </summary>
        public override bool MustReadBMSLog => _parameters?.MeasurementParams?.MustReadBMSLog == true && _results?.Started == true;

        public bool IsConnected => _initialized;
        public override bool IsFirstCycle => _results.AnalysisCount == 1;
        public override bool IsChargerPresent => _initialized && _channel.IsChargerPresent;
        public override bool IsChargerFree => _channel.IsChargerAvailable;
        public override bool IsChargerEnabled => _channel.IsCharging;
        public override bool IsChargerParamsOk => _charger?.IsParamsOk() ?? true;

        public override bool IsChargerDone => _charger?.IsDone() ?? true;

        /// <summary>
        /// Both delay-for-charge checks need PrepareDelayBeforeCharge to have created the logic.
        /// </summary>
        public override bool HasVoltageDeltaVTStabalized => _delayForCharge.IsVoltageDeltaVTStable;

        public override bool IsBatteryNearFull => _delayForCharge.BatteryNearFull;

        public override void BatteryStillFull()
        {
            LogMessage(MessageType.Warning, Strings.BatteryAlreadyFullyChargedAfterDischarge);
            RemoveChargerLogic();
        }

        /// <summary>
        /// A discharger counts as present only after initialisation, with a nonzero discharger
        /// version and a nonzero inverter checksum.
        /// </summary>
        public override bool IsDischargerPresent
            => _initialized && _channel.DischargerVersion > 0 &&
               _device.DeviceVersion.InverterChecksum != 0;

        public override bool IsDischargerFree => _channel.IsDischargerAvailable && !DischargerLocked;
        public override bool IsDischargerEnabled => _channel.IsDischarging;

        public override bool IsDischargerParamsOk => _discharger?.IsParamsOk() ?? true;

        public override bool IsDischargerDone
        {
            get
            {
                // Each read that finds the discharge done also switches the BMS logic state to
                // StoppingDischarge.
                var discharged = _discharger?.IsDone() ?? true;
                if(discharged)
                    LogicStateChange(LogicState.StoppingDischarge);
                return discharged;
            }
        }

        /// <summary>
        /// A timer that was never loaded reads 0, so this is true until one of the Reset... methods
        /// sets it.
        /// </summary>
        public override bool TimeoutReached => _timeoutTimer <= 0;
        public override bool IsDeviceIdling => !_channel.IsBusy;

        public override void ResetDeviceLogic()
        {
            _channel.Stop();
        }

        /// <summary>
        /// A timeout during DelayBeforeRecharge is logged as info, all others as errors. Charge,
        /// discharge, precharge-delay and repair states add matching hints to ErrorSolutions; the
        /// listed other states add none, and a state outside the list throws.
        /// </summary>
        public override void StateMapTimedout()
        {
            string msg;
            var level = MessageType.Error;
            if (CurrentGUIState == GuiBatteryState.DelayBeforeRecharge)
            {
                level = MessageType.Info;
                msg = Utils.Format(Strings.StateTimedOutDuringRecharge,
                    StateTextTranslator.ToName(CurrentGUIState));
            }
            else
            {
                msg = Utils.Format(Strings.StateTimedOut, StateTextTranslator.ToName(CurrentGUIState));
            }

            LogMessage(level,
                msg);
            switch (CurrentGUIState)
            {
                case GuiBatteryState.WaitingForPrecharge:
                case GuiBatteryState.PreCharging:
                case GuiBatteryState.WaitingForRecharge:
                case GuiBatteryState.ReCharging:
                case GuiBatteryState.BatteryPriming:
                case GuiBatteryState.WaitingForPriming:
                case GuiBatteryState.DelayBeforeRecharge:
                    ErrorSolutions.Add(msg,
                        new string[]
                        {
                            Strings.CheckIfChargerConnected,
                            Strings.CheckIfChargerACProperSlot,
                            Strings.CheckChargeCurrent
                        });
                    break;
                case GuiBatteryState.WaitingForDischarge:
                case GuiBatteryState.Discharging:
                    ErrorSolutions.Add(msg,
                        new string[]
                        {
                            Strings.CheckIfBatteryDisconnected,
                            Strings.CheckIfBatterySleeps,
                            Strings.OtherSlotDoesntFreeDischarger
                        });
                    break;
                case GuiBatteryState.DelayBeforePrecharge:
                    ErrorSolutions.Add(msg,
                        new string[]
                        {
                            Strings.CorrectParametersGiven,
                            Strings.CheckIfChargerDisabled
                        });
                    break;
                case GuiBatteryState.WaitForRepair:
                    ErrorSolutions.Add(msg,
                        new string[]
                        {
                            Strings.CheckBMSCommunicationCable
                        });
                    break;
                case GuiBatteryState.None:
                case GuiBatteryState.GroupIncomplete:
                case GuiBatteryState.NoBattery:
                case GuiBatteryState.Init:
                case GuiBatteryState.BlockingAction:
                case GuiBatteryState.Starting:
                case GuiBatteryState.ReadingBMS:
                case GuiBatteryState.Error:
                case GuiBatteryState.GenerateReport:
                case GuiBatteryState.StoppingDevice:
                case GuiBatteryState.AnalysisComplete:
                case GuiBatteryState.ReadingBMSEventLog:
                case GuiBatteryState.ReadyForAnalysis:
                case GuiBatteryState.Disconnected:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Logic Actions for State Handling

        #region Battery Recovery

        public override void PrepareQuickTest()
        {
        }

        /// <summary>
        /// Each Prepare... method creates a new logic object for the phase and makes it the active
        /// charger.
        /// </summary>
        public override void PrepareBatteryRecovery()
        {
            _batteryRecoveryCharge = new BatteryRecoveryLogic(this, _parameters, _channel);

            SetChargeLogic(_batteryRecoveryCharge);
        }

        internal void StartedBatteryRecovery()
        {
        }

        internal void AddBatteryRecoveryData(IChargerData data)
        {
            _results.AddPrimeChargeData(data);
            FinishBMSTimeCorrection();
        }

        internal void StoppedBatteryRecovery()
        {
            RemoveChargerLogic();
        }

        #endregion

        #region Action Precharge

        public override void PreparePrecharging()
        {
            _preCharge = new PreChargeLogic(this, _parameters, _channel);

            SetChargeLogic(_preCharge);
        }

        public override bool ChangeLogicState(LogicState state)
        {
            return LogicStateChange(state);
        }

        /// <summary>
        /// The unlocker gets the new state first. The plug-in is asked only when the unlocker
        /// reports NoError, and with no plug-in loaded the change counts as accepted.
        /// </summary>
        private bool LogicStateChange(LogicState state)
        {
            var bmsInterfaceAnswer = _unlock.LogicStateChange(state, delegate { });

            if (bmsInterfaceAnswer == ChangeResponse.NoError)
                return _bmsPlugin?.LogicStateChanged(state) ?? true;
            return false;
        }

        /// <summary>
        /// The plug-in's LogicStateTick is called both from the unlocker's callback and directly in
        /// the return expression; the result is true only when the unlocker and the direct plug-in
        /// tick both accept.
        /// </summary>
        private bool LogicStateTick()
        {
            var bmsInterfaceAnswer = _unlock.LogicStateTick(LogicStateFromGuiState, 0, 0, delegate
                {
                    _bmsPlugin?.LogicStateTick(LogicStateFromGuiState, 0, 0);
                }
            );
            return bmsInterfaceAnswer == ChangeResponse.NoError && (_bmsPlugin?.LogicStateTick(LogicStateFromGuiState, 0, 0) ?? true);
        }

        /// <summary>
        /// Results, BMS tracking and the logic state are updated in this order at the start of each
        /// charge phase.
        /// </summary>
        internal void PreChargingStarted()
        {
            _results.PreChargingStarted();
            TriggerBMSTracking();
            LogicStateChange(LogicState.StartedCharging);
        }

        internal void PreChargeDataAdded(ChargerData data)
        {
            _results.ProcessPreChargeData(data);
            FinishBMSTimeCorrection();
        }

        /// <summary>
        /// Completes a pending restore correction on the first result data after a restore, turning
        /// the stored start duration into the time elapsed since it (see
        /// _bmsRestoreTimeCorrection).
        /// </summary>
        private void FinishBMSTimeCorrection()
        {
            if (!_bmsTimeCorrectionPending)
                return;

            _bmsRestoreTimeCorrection = _results.TotalDurationMS - _bmsRestoreTimeCorrection;
            _bmsTimeCorrectionPending.Reset();
        }

        internal void PreChargingStopped()
        {
            _results.PreChargingFinished();
            RemoveChargerLogic();
            LogicStateChange(LogicState.StoppedCharging);
        }

        private void TriggerBMSTracking()
        {
            _bmsTracking?.Trigger();
        }

        #endregion

        #region ReCharge

        public override void PrepareRecharging()
        {
            _reCharge = new ReChargeLogic(this, _parameters, _channel);
            SetChargeLogic(_reCharge);
        }

        internal void ReChargingStarted()
        {
            _results.ReChargingStarted();
            TriggerBMSTracking();
            LogicStateChange(LogicState.StartedCharging);
        }

        internal void ReChargeDataAdded(ChargerData data)
        {
            _results.ProcessReChargeData(data);
            FinishBMSTimeCorrection();
        }

        internal void ReChargingStopped()
        {
            _results.ReChargingFinished();
            RemoveChargerLogic();
            LogicStateChange(LogicState.StoppedCharging);
        }

        #endregion

        #region DelayForCharge

        public override void PrepareDelayBeforeCharge()
        {
            _delayForCharge = new DelayForChargeLogic(this, _parameters, _channel);

            SetChargeLogic(_delayForCharge);
        }

        internal void DelayforChargeDataAdded(IChargerData data)
        {
            _results.ProcessDelayForChargeData(data);
            FinishBMSTimeCorrection();
        }

        internal void DelayForChargeStopped()
        {
            RemoveChargerLogic();
        }

        #endregion

        /// <summary>
        /// Only assigns the field; the catch handles nothing that the assignment can throw.
        /// </summary>
        private void SetChargeLogic(ChargeLogic logic)
        {
            try
            {
                _charger = logic;
            }
            catch (InvalidOperationException e)
            {
                LogException(Source.StateProcess, e);
            }
        }

        public override void SetOverallChargeTimeout()
        {
            // The overall charge timeout is the profile's maximum charge duration in ms.
            _stateMapTimeout.Set((int) Parameters.ChargerParams.MaxiumChargeDuration.TotalMilliseconds);
        }

        /// <summary>
        /// With no charger logic it reports success. The BMS must accept PrepareForCharging before
        /// the charger is enabled.
        /// </summary>
        public override bool EnableCharger()
        {
            if (_charger == null) return true;

            return EnableChargeBMS() && _charger.Enable();
        }

        private bool EnableChargeBMS()
        {
            return LogicStateChange(LogicState.PrepareForCharging);
        }

        /// <summary>
        /// The plug-in is reset before the charger is disabled; with no charger logic it reports
        /// success.
        /// </summary>
        public override bool DisableCharger()
        {
            if (_charger == null) return true;

            return ResetBMSState() && _charger.Disable();
        }

        private bool ResetBMSState()
        {
            // Always reports success, with or without a plug-in.
            _bmsPlugin?.Reset(BMSChannel, this);

            return true;
        }

        /// <summary>
        /// While a cable adapter is detected its BMS channel is used, falling back to the slot's
        /// channel when the adapter has none.
        /// </summary>
        public IBMSChannel BMSChannel => AdapterCableDetected
            ? _unlock.BMSChannel ?? _channel as IBMSChannel
            : _channel as IBMSChannel;

        public override void ApplyChargeTimeOffset()
        {
            _charger?.ApplyLastChargeTime();
        }

        public override void ApplyChargeBlackout()
        {
        }

        public override void ChargingStarted()
        {
            // Needs the active charge logic; the zero sample is sent before the logic state moves
            // to StartedCharging.
            _charger.Started();
            SendStartingChargeData();
            LogicStateChange(LogicState.StartedCharging);
        }

        public override void ChargingStopped()
        {
            // The BMS hears of the stop before the charge logic does.
            LogicStateChange(LogicState.StoppedCharging);
            _charger?.Stopped();
        }

        /// <summary>
        ///     Removes the charger logic.
        /// </summary>
        private void RemoveChargerLogic()
        {
            _batteryRecoveryCharge = null;
            _preCharge = null;
            _delayForCharge = null;
            _reCharge = null;
            _charger = null;
        }

        /// <summary>
        /// Loads the configured pause (minutes) into the countdown that FinishedCooldown tests.
        /// Needs the delay-for-charge logic.
        /// </summary>
        public override void StartingCooldown()
        {
            _timeoutTimer.Set(
                Utils.MillisecFromMinutes(Parameters.MeasurementParams.PauseBetweenDischargeAndCharge));
            _delayForCharge.StartingCooldown();
        }

        public override void CooldownFinished()
        {
            _delayForCharge.CooldownFinished();
        }

        public override void SkipCooldown()
        {
            _delayForCharge.SkipCooldown();
        }

        public override bool FinishedCooldown => _timeoutTimer <= 0;
        public override bool HasCooldownTime => _parameters.MeasurementParams.PauseBetweenDischargeAndCharge > 0;

        public override void ResetWaitForChargerPoweroff()
        {
            // Thirty seconds of waiting for the charger to power down, read through
            // ChargerPoweredDown.
            _timeoutTimer.Set(Utils.MillisecFromSeconds(30));
        }

        public override void WaitingForBatteryVoltageRecovery()
        {
            LogMessage(MessageType.PrintableInfo, Strings.DelayForChargeWaitForBatteryRestore);
        }

        public override void ResetWaitForChargerTimeout()
        {
            // Both charger waits share the same ten-minute countdown.
            _timeoutTimer.Set(Utils.MillisecFromMinutes(10));
        }

        public override void ResetChargerTimeout()
        {
            _timeoutTimer.Set(Utils.MillisecFromMinutes(10));
        }

        /// <summary>
        /// Needs an active charge logic.
        /// </summary>
        public override bool IsChargerCharging => _charger.HasDetectedCharging || _charger.IsDone();
        public override bool ChargerPoweredDown => _timeoutTimer <= 0;

        public override void FinishedCharging()
        {
            RemoveChargerLogic();
        }

        #endregion

        #region Discharge

        public override void PrepareDischarging()
        {
            _discharger = new DischargeLogic(this, Parameters, Channel);
        }

        /// <summary>
        /// Defaults to 30 minutes. While another slot holds the discharger, the wait takes the
        /// largest remaining state timeout among the other slots with a discharge logic, e.g. 2 h
        /// and 5 h remaining give 5 h.
        /// </summary>
        public override void SetOverallDischargeWaitTimeout()
        {
            var timeout = Utils.MillisecFromMinutes(30);
            if (!IsDischargerFree)
            {
                var busyslots = Device.BatterySlots.Cast<BatterySlot>()
                    .Where(b => b != this && b._discharger != null).ToArray();
                if (busyslots.Any())
                    timeout = busyslots.Max(b => b._stateMapTimeout);
            }
            _stateMapTimeout.Set(timeout);
        }


        public override void SetOverallDischargingTimeout()
        {
            //we need to set the timeout based on the averaging
            //currents as the profile would go too fast for this
            //to function properly. By using 2 times the profile,
            //some room is taken in for overhead, time differences
            //debugoffsets, while if it still fails, it means the
            //hardware measurements aren't correct.
            var estimatedHoursAt24WithFactor = (_parameters.BatteryParams.RatedCapicity / _parameters.AverageCurrent)*2d;

            // Example: 20 Ah at an average of 10 A gives 2 h, doubled to 4 h = 14,400,000 ms.
            _stateMapTimeout.Set((int)Utils.MillisecFromHours(estimatedHoursAt24WithFactor));
        }

        /// <summary>
        /// Needs PrepareDischarging first; the BMS must accept PrepareForDischarge before the
        /// discharger is enabled.
        /// </summary>
        public override bool EnableDischarger()
        {
            return EnableDischargingBMS() && _discharger.Enable();
        }

        private bool EnableDischargingBMS()
        {
            return LogicStateChange(LogicState.PrepareForDischarge);
        }

        public override bool DisableDischarger()
        {
            if (_discharger == null) return true;

            return ResetBMSState() && _discharger.Disable();
        }

        public override void ApplyDischargeTimeOffset()
        {
            _discharger.ApplyLastDischargeTime();
        }

        public override void ApplyDischargeBlackout()
        {
        }

        /// <summary>
        /// Logs the start voltage, starts the logic and results and triggers BMS tracking before
        /// the logic state changes. A note is added when the profile was clipped to the device
        /// ratings.
        /// </summary>
        public override void DischargingStarted()
        {
            LogMessage(MessageType.PrintableInfo,
                Utils.Format(Strings.StartingDischarge, _batteryVoltage));
            _discharger.Started();

            _results.DischargingStarted();
            TriggerBMSTracking();
            LogicStateChange(LogicState.Discharging);

            if (_parameters.ClippedToDeviceRatings)
                LogMessage(MessageType.Info,
                    Utils.Format(Strings.MeasurementClippingOccured, _parameters.OriginalCurrent,
                        _parameters.OriginalPower, _device.DeviceRatings.ContinuesDischargeCurrent,
                        _device.DeviceRatings.MaximumPower));
        }

        public override void DischargingStopped()
        {
            LogicStateChange(LogicState.StoppedDischarge);
            _results.DischargingFinished();
        }

        public override void ResetWaitForDischargerTimeout()
        {
            // Ten seconds of waiting for the discharger, and the discharge step duration is set to
            // 1000 ms.
            _timeoutTimer.Set(Utils.MillisecFromSeconds(10));
            _discharger.SetStepDuration(CablePollIntervalIdle);
        }

        public override void FinishedDischarging()
        {
            _discharger = null;
        }

        #endregion

        #region Logic Action - BMS Read Routines

        /// <summary>
        /// Stores the buffered readout only when both the plug-in GUID and its data are present,
        /// then clears both so it is stored only once.
        /// </summary>
        public override void StoreLastReadBMSData()
        {
            if (_bmsGUID == null || _bmsData == null)
            {
                return;
            }

            StoreMeasurmentData(_bmsGUID, _bmsData);
            _bmsGUID = _bmsData = null;
        }

        /// <summary>
        /// Stores what a plug-in measured (a BMS readout, a discharge step, an over-temperature
        /// record) with the results.
        /// </summary>
        internal void StoreMeasurmentData(string pluginGuid, string pluginData)
        {
            // The pooled object is released once the results have processed it.
            var data = CreateMeasurmentData(pluginGuid, pluginData);
            StoreMeasurmentData(data);
            data.Release();
        }

        internal void StoreMeasurmentData(IMeasurementData data)
        {
            // For the concrete MeasurementData type the time set in CreateMeasurmentData is
            // replaced by wall-clock time since the results start plus 1 ms, e.g. 2500 ms later
            // gives 2501.
            SetMeasurementTime(data as MeasurementData);
            _results.ProcessMeasurementData(data);
        }

        private void SetMeasurementTime(MeasurementData data)
        {
            var duration = DateTime.Now.Subtract(_results.StartTime).TotalMilliseconds;
            if (data != null) data.TimeMS = (ulong) duration + 1;
        }

        private IMeasurementData CreateMeasurmentData(string pluginGuid, string pluginData)
        {
            var data = ObjectPool.New<MeasurementData>();
            data.TimeMS = (ulong) _results.TotalDuration.TotalMilliseconds;
            data.PluginGuid = pluginGuid;
            data.PluginData = pluginData;
            return data;
        }

        #endregion

        #region Logic Action - Update VoltageInfo

        public override void UpdateIdleData(IIdleData data)
        {
            // The voltage is taken first, so the logic and results process the sample with the
            // current battery flags.
            UpdateVoltageValidity(data.VBat);
            _charger?.ProcessData(data);
            _discharger?.ProcessData(data);

            _results?.UpdateIdleData(data);

            ApplyDebugSettings();
        }

        /// <summary>
        /// In Init, Error and ReadyForAnalysis the debug charger follows the setting, charging at
        /// the battery voltage plus 10. In any other state the setting is turned off and charging
        /// stopped. Exceptions are ignored.
        /// </summary>
        private void ApplyDebugSettings()
        {
            try
            {
                if (_currentBatterySlotState == GuiBatteryState.Init ||
                    _currentBatterySlotState == GuiBatteryState.Error ||
                    _currentBatterySlotState == GuiBatteryState.ReadyForAnalysis)
                {
                    if (DebugSettings.EnableCharger)
                        _channel?.StartCharging(_batteryVoltage + 10, false, false, false);
                    else
                        _channel?.StopCharging();
                }
                else
                {
                    if (DebugSettings.EnableCharger)
                    {
                        DebugSettings.EnableCharger = false;
                        _channel?.StopCharging();
                    }
                }
            }
            catch (Exception _)
            {
            }
        }

        /// <summary>
        /// The voltage is always stored, but the battery flags change only while idle. Example with
        /// ratings 10 to 60: 48 is present and valid, 70 and 5 are present but not valid, 0.5 is
        /// neither.
        /// </summary>
        private void UpdateVoltageValidity(double vBat)
        {
            _batteryVoltage = vBat;

            if (_isBusy)
                return;

            if (_device.DeviceRatings.MinimumVoltage <= vBat &&
                _device.DeviceRatings.MaximumVoltage >= vBat)
            {
                _batteryValid = _batteryPresent = true;
            }
            else if (vBat > 1 || _device.DeviceRatings.MaximumVoltage < vBat)
            {
                _batteryPresent = true;
                _batteryValid = false;
            }
            else
            {
                _batteryValid = _batteryPresent = false;
            }
        }

        public override void UpdateDischargeData(IDischargerData data)
        {
            UpdateVoltageValidity(data.VBatLoad);
            var castedData = data as DischargerData;
            _discharger.ProcessData(castedData);
            SendDischargeData(castedData);
        }

        /// <summary>
        /// Idle samples take the idle path. A charger start voltage that moves by more than 0.001
        /// triggers BMS tracking.
        /// </summary>
        public override void UpdateChargeData(IPoolable data)
        {
            var idle = data as IIdleData;
            if (idle != null)
            {
                UpdateIdleData(idle);
                return;
            }

            var prevVoltage = _charger.StartVoltage;
            _charger.ProcessData(data as ChargerData);

            if (Math.Abs(_charger.StartVoltage - prevVoltage) > 0.001)
                TriggerBMSTracking();
        }

        #endregion

        #region Logic Action - SendData To DB

        private void SendDischargeData(DischargerData data)
        {
            _results.ProcessDischargeData(data);
            FinishBMSTimeCorrection();
        }

        /// <summary>
        ///     Syncs the database.
        /// </summary>
        public override void SyncDatabase()
        {
            // Cleared before the commit starts, so DatabaseSynced turns true only through the
            // callback.
            _databaseSynced = false;

            _lastSerializedBatterySlot = GetSlotStateData();
            _results.Commit(OnDatabaseSynced, _lastSerializedBatterySlot);
        }

        private void OnDatabaseSynced()
        {
            _databaseSynced = true;
        }

        public override bool DatabaseSynced => _databaseSynced;
        

        #endregion

        #region Report Generation

        public override void GenerateReport()
        {
            _reportGenerationFinished = false;
            CreateReportGenerator();
        }

        private void CreateReportGenerator()
        {
            // The report is saved on a separate channel thread, and ReportFinished stays false
            // until its callback runs.
            Channel.StartJalmetecThread(context =>
                {
                    _results.SaveCompleted(ReportGenerationCompleted);
                },
                Utils.Format("{0} Report Generator", UniqueIdentifier));
        }

        /// <summary>
        /// Called async.
        /// </summary>
        /// <param name="pathInfo"></param>
        private void ReportGenerationCompleted(IResultPathInfo pathInfo)
        {
            // Set before the path check, so a missing path still ends the wait; only the error is
            // logged then.
            _reportGenerationFinished = true;
            if (pathInfo != null)
            {
                LastFileName = pathInfo.FullPath + "." + Settings.Current.AnalysisResultExtension;
                MeasurementFileDB.RegisterOutputFile(this, LastFileName);
            }
            else
            {
                LogException(Source.StateProcess, new ArgumentNullException(nameof(pathInfo)), "No result path information");
            }
        }

        public override bool ReportFinished => _reportGenerationFinished;

        #endregion

        #region Logic Action - Clear Data

        public override void ClearAnalysisParameters()
        {
        }

        /// <summary>
        /// Resets the stop tracking, warning, variable store and error solutions at once. The
        /// results are then cleared on a channel thread, or inline when there is no channel.
        /// </summary>
        public override void ClearAnalysisData()
        {
            _lastStopState = GuiBatteryState.None;
            _forceStopTimestamp = TimeSpan.Zero;

            _analysisDataCleared = false;
            _hasWarning = false;
            _persistentVariable = new PersistentVariable();
            ErrorSolutions = new ErrorSolutionCollection();

            if (Channel == null)
            {
                AsyncClearAnalysisData(null);
            }
            else
            {
                Channel.StartJalmetecThread(AsyncClearAnalysisData,
                    UniqueIdentifier + " Clear Analysis Database");
            }
        }

        private void AsyncClearAnalysisData(JalmetecThread context)
        {
            try
            {
                //this operation takes long, never do this in GUI thread
                _results.ClearData(new ResetEventArgs(ResetEvent.NewAnalysis));
                lock (_guiMutex)
                {
                    // Every open question and monitor is closed and the list cleared, after the
                    // results clear has finished.
                    _overlayPanels.ForEach(q =>
                    {
                        q.Close();
                    });
                    _overlayPanels.Clear();
                }
                _analysisDataCleared = true;
            }
            catch (Exception e)
            {
                Logger.Log(Source.StateProcess, e, "Async clear analysis data");
            }
        }

        public override bool AnalysisDataCleared => _analysisDataCleared;

        public override void ClearCycleData()
        {
            // Cleared first and set again only by the background job, which the state machine
            // polls through CycleDataCleared.
            _cycleDataCleared = false;

            Channel.StartJalmetecThread(AsyncClearCycleData, Utils.Format("{0} Clear Cycle Data", UniqueIdentifier));
        }

        private void AsyncClearCycleData(JalmetecThread context)
        {
            _results.ClearData(new ResetEventArgs(ResetEvent.NextCycle));
            _cycleDataCleared = true;
        }

        public override bool CycleDataCleared => _cycleDataCleared;

        #endregion

        #region Logic Action - BMS Readout

        /// <summary>
        /// Without a plug-in there is nothing to read and it reports success. A plug-in that needs
        /// the cable while the adapter is missing or locked forces a cable exchange and reports
        /// success without reading, so IsBMSReadoutDone stays true. Otherwise it sets the running
        /// flag and issues the read; exceptions mark the readout as failed.
        /// </summary>
        private bool DoBMSReadout(object sender)
        {
            try
            {
                if (_bmsPlugin == null)
                    return true;

                //we can't read BMS without cable
                if (_bmsPlugin.RequiresCableAdapter)
                {
                    if (!AdapterCableDetected || !_unlock.Unlocked)
                    {
                        PollUnlockDevice(10000, true);
                        return true;
                    }
                }

                // A null sender means a fresh readout from the state machine, which gets 5
                // retries; retries from SaveBmsData pass the plug-in GUID and keep the counter.
                if (sender == null)
                {
                    //if inital, reset retries
                    _bmsReadoutRetries.Set(5);
                }

                _bmsReadoutFailed.Reset();

                _bmsReadoutRunning.Set();
                if (_bmsPlugin.ReadBMS(SaveBmsData))
                    return true;

                StopBMSReadout();
                return false;
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e);
                _bmsReadoutFailed.Set();
                _bmsReadoutRunning.Reset();
            }

            return false;
        }

        /// <summary>
        /// Only plug-ins that implement IBMSEventLogPlugin can read the event log; any other
        /// plug-in reports false.
        /// </summary>
        private bool DoBMSLogReadout(object sender)
        {
            try
            {
                if (!(_bmsPlugin is IBMSEventLogPlugin logPlugin))
                    return false;

                _bmsLogReadoutRunning.Set();
                _bmsLogReadoutFailed.Reset();
                if (logPlugin.ReadBMSEventLog(BMSLogReadoutCallback))
                    return true;

                StopBMSLogReadout();
                return false;
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e);
                _bmsLogReadoutFailed.Set();
            }

            return false;
        }

        /// <summary>
        /// The log is stored and marked as read even when it is empty, but an empty or missing log
        /// sets the failed flag.
        /// </summary>
        private void BMSLogReadoutCallback(string pluginGuid, IBMSResponse resp, BMSEventLogData eventLog, ResultInformation result)
        {
            _bmsLogReadoutFailed.Set(eventLog?.EventLog == null || eventLog.EventLog.Count == 0);
            _results.Store(eventLog?.EventLog?.ToArray());
            _results.BMSHasReadEventLog = true;
            LogMessage(result.Type, result.Message);

            _bmsLogReadoutRunning.Reset();
        }

        private string _bmsGUID;
        private string _bmsData;

        /// <summary>
        /// Buffers the reply for StoreLastReadBMSData. On a failed reply it spends one retry and
        /// reads again while the counter stays non-negative; the running flag stays set during that
        /// retry and is cleared on success, when the retries run out, or when the retry cannot be
        /// started.
        /// </summary>
        private void SaveBmsData(string pluginGuid, IBMSResponse resp, string pluginData)
        {
            _bmsReadoutFailed.Set(pluginData == null);

            _bmsGUID = pluginGuid;
            _bmsData = pluginData;

            //try again if failed
            if(pluginData == null && _bmsReadoutRetries.Decrement() >= 0  && DoBMSReadout(pluginGuid))
                return;

            _bmsReadoutRunning.Reset();
        }

        public override bool PrepareBMSReadout()
        {
            return true;
        }

        public override bool PrepareBMSLogReadout()
        {
            return true;
        }

        public override bool StartBMSReadout()
        {
            return DoBMSReadout(null);
        }

        public override bool BMSReadoutAbort()
        {
            return StopBMSReadout();
        }

        public override bool StopBMSReadout()
        {
            return true;
        }

        public override void ResetBMSReadTimeout()
        {
            _timeoutTimer.Set(Utils.MillisecFromSeconds(BMSReadTimeoutSeconds));
        }

        public override void ResetBMSLogReadTimeout()
        {
            _timeoutTimer.Set(Utils.MillisecFromSeconds(BMSLogReadTimeoutSeconds));
        }

        public override bool StartBMSLogReadout()
        {
            return DoBMSLogReadout(null);
        }

        public override bool BMSLogReadoutAbort()
        {
            return StopBMSLogReadout();
        }

        public override bool StopBMSLogReadout()
        {
            return true;
        }

        public override void RemoveBMSLogic()
        {
            // Logged as printable info for the operator before all BMS measurements are stopped.
            LogMessage(MessageType.PrintableInfo, "Can't communicate with the BMS chip, check if the wires are connected correctly");
            _bmsReadoutRunning.Reset();
            StopAllBMSMeasurements();
        }

        public override bool CanReadBMS => _bmsPlugin != null;

        public override bool CanReadBMSLog => _bmsPlugin is IBMSEventLogPlugin;

        public override bool HasReadBMSEventLog => _results.BMSHasReadEventLog;

        public override bool IsBMSReadoutDone => !_bmsReadoutRunning;

        public override bool HasBMSReadoutError => _bmsReadoutFailed;

        public override bool IsBMSLogReadoutDone => !_bmsLogReadoutRunning;

        public override bool HasBMSLogReadoutError => _bmsLogReadoutFailed;

        #endregion

        #region Logic Action - Misc

        public override void RepairRequest()
        {
        }

        public override void RequestingAnalysisStart()
        {
            try
            {
                _analysisDisplay?.RequestAnalysisStart();
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e, "Fault in RequestAnalysisStart", Level.Error);
            }
        }

        /// <summary>
        /// Starts the results, registers the slot as busy, clears errors and restore counters and
        /// forgets earlier result files. BMS tracking is prepared only when a plug-in is loaded and
        /// the profile asks for tracking, and the display is refreshed last.
        /// </summary>
        public override void StartingAnalysis()
        {
            _results.StartAnalysis(_parameters);
            //Mark application as busy, should analysis be running, do not shutdown
            ShutdownManager.MarkBusy(this);
            _isBusy.Set();
            ResetErrorFlags();
            ResetRestoreCounters();
            LastFileName = null;
            ResultFile = null;
            if (IsDemoSlot)
                LogMessage(MessageType.Error, Strings.StartingTestWithDemoAnalyzer);

            if (CanReadBMS && _parameters.Measurement.TrackBatteryBMS)
                PrepareForBMSTracking();

            _device_NameChanged();

        }

        /// <summary>
        /// Also clears the state machine's stop and error flags and both countdowns.
        /// </summary>
        private void ResetErrorFlags()
        {
            ClearStopFlag();
            ClearErrorFlag();
            _hasWarning = false;

            _timeoutTimer.Reset();
            _stateMapTimeout.Reset();
            _bmsReadoutFailed.Reset();

            _bmsChargeOverTemperatureAlarm = false;
            _bmsProfileDischargeTemperatureAlarm = false;
            _bmsProfileChargeTemperatureAlarm = false;
        }

        private void ResetRestoreCounters()
        {
            _bmsRestoreTimeCorrection = 0;
            _bmsTimeCorrectionPending.Reset();
        }

        /// <summary>
        /// Stops BMS work, aborts the results and resets the BMS channel configuration before the
        /// slot counts as idle and the possible commands are resent.
        /// </summary>
        public override void AbortAnalysis()
        {
            StopAllBMSMeasurements();
            _results.AbortAnalysis();
            BMSChannel?.BMSChannelReset((BMSChannelConfiguration) null);
            _isBusy.Reset();
            ShutdownManager.MarkFinished(this);
            SendPossibleCommands();
        }

        public override void FinishedAnalysis()
        {
            StopAllBMSMeasurements();
            // The path of the last report becomes the result file of the finished analysis.
            ResultFile = LastFileName;
            _results.FinishedAnalysis();
            _isBusy.Reset();
            ShutdownManager.MarkFinished(this);
            SendPossibleCommands();
        }

        /// <summary>
        /// Without a plug-in nothing is stopped. Afterwards _bmsPlugin is null, so CanReadBMS is
        /// false until a driver is loaded again.
        /// </summary>
        private void StopAllBMSMeasurements()
        {
            if (_bmsPlugin == null)
                return;

            if (_bmsTracking != null)
                StopBatteryBMSTracking();
            StopBMSReadout();
            _bmsPlugin = null;
        }

        public override void NextAnalysisCycle()
        {
            _results.CycleStartAnalysis();
            // Each cycle starts without a restore correction.
            _bmsRestoreTimeCorrection = 0;
        }

        /// <summary>
        ///     Ends the analysis state.
        /// </summary>
        public override void AnalysisCycleFinished()
        {
            StopBMSReadout();
            _progressMonitor.Reset()?.Done();
            if (AnalysisParameters != null)
            {
                // Custom validators run first; then the results are checked against the
                // parameters, and failed capacity, impedance and charger voltage checks add hints
                // to ErrorSolutions. The capacity hint is left out when precharging was required.
                foreach (var validator in AnalysisParameters?.CustomAnalysisValidators)
                    validator.Validate(this);
            }

            try
            {
                if (Parameters != null)
                {

                    var result = _results.ValidateWithParameters(Parameters, true);

                    if (!result.PassedCapicityTest && !Parameters.MeasurementParams.MustPreCharge)
                        ErrorSolutions.Add(Strings.LowCapacity, new string[]
                        {
                            Strings.WasTheBatteryFullyCharged
                        });
                    if (!result.PassedImpedanceTest)
                        ErrorSolutions.Add(Strings.HighImpedance, new string[]
                        {
                            Strings.CheckMeasurementCable
                        });
                    if (!result.PassedChargeOutputVoltageTest)
                        ErrorSolutions.Add(Strings.ChargerVoltage, new string[]
                        {
                            Strings.CorrectChargerUsed
                        });
                }
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e, "Error finding an error solution.");
            }

            if (_statistics != null)
                _statistics.Send(_results);
        }

        public override void RequestingAnalysisStartWithSameBattery()
        {
            RequestingAnalysisStart();
        }

        public override void RequestingAnalysisStartAfterError()
        {
            RequestingAnalysisStart();
        }

        #endregion

        /// <summary>
        /// Stops the worker by clearing _isRunning and signalling it for up to 50 rounds of about
        /// 100 ms, then waits up to another 5 s while an analysis is busy and unsaved, and joins
        /// for 500 ms. The semaphore, results and statistics are disposed; the channel is disposed
        /// only when disposeDevice is set.
        /// </summary>
        private void CloseLogic(bool disposeDevice)
        {
            _isRunning.Reset();

            var closing = 50;
            while (!_threadStopped && (--closing) >= 0)
            {
                try
                {
                    _semaphore?.Set();
                }
                catch (ObjectDisposedException e) //expected while closing
                {
                }
                catch (InvalidOperationException e) //expected while closing
                {
                }
                catch (AbandonedMutexException e) //expected while closing
                {
                }

                try
                {
                    _semaphore?.WaitOne(100);
                }
                catch (ObjectDisposedException e) //expected while closing
                {
                }
                catch (InvalidOperationException e) //expected while closing
                {
                }
                catch (AbandonedMutexException e) //expected while closing
                {
                }
            }

            if(_thread != null)
            {
                closing = 50;
                while(_isBusy && !_threadStopped && !_latestStateSaved && _initialized && (--closing) >= 0 )
                {
                    Thread.Sleep(100);
                }

                if(!_thread.Join(500))
                {
                    Logger.Log(Source.StateProcess, new Exception("Failed to join worker thread while closing BatterySlot: " +
                                                                         _thread.Name), "Thread not finished");
                }
            }
            _thread = null;

            try
            {
                _semaphore?.Dispose();
            }
            catch (ObjectDisposedException e) //expected while closing
            {
            }
            catch (InvalidOperationException e) //expected while closing
            {
            }
            catch (AbandonedMutexException e) //expected while closing
            {
            }
            _semaphore = null;

            
            if (disposeDevice)
                _channel?.Dispose();
            _channel = null;
            _results?.Dispose();
            _results = null;
            _statistics?.Dispose();
            _statistics = null;
        }

        /// <summary>
        /// Only an explicit Dispose closes the logic; a result file copied from a network share is
        /// deleted afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            CloseLogic(true);

            try
            {
                if (DeleteFileOnDispose && File.Exists(ResultFile))
                    File.Delete(ResultFile);
            }
            catch (Exception exception)
            {
                _logger.Log(Source.StateProcess, exception, "Failed to delete temporary file", Level.Warning);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void LoadFinished()
        {
            _results.LoadFinished();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        ///     Makes the file path to the results file.
        /// </summary>
        /// <param name="slotID">The channel.</param>
        /// <param name="groupID"></param>
        /// <returns>Full file path to the result file</returns>
        internal static string MakeSlotDataPath(Channel slotID, string groupID)
        {
            return Path.Combine(Settings.SlotDataFolder,
                groupID + " " + (int) slotID +
                Settings.Current.SlotBackupExtension);
        }

        /// <summary>
        ///     Creates the device battery slot.
        /// </summary>
        /// <param name="dev">The dev.</param>
        /// <param name="channel"></param>
        /// <returns>BatterySlot instance that is coupled to the current device and channel</returns>
        internal static BatterySlot CreateDeviceBatterySlot(AManagedMeasurementDevice dev,
            IMeasurementChannel channel)
        {
            if (dev == null) throw new ArgumentNullException(nameof(dev));
            if (channel == null) throw new ArgumentNullException(nameof(channel));
            if (channel.ID < 0) throw new ArgumentException("Channel ID cannot be negative");

            BatterySlot slot = null;
            var path = MakeSlotDataPath(channel.ID, dev.UniqueIdentifier);
            Exception exception = null;
            if (File.Exists(path))
            {
                try
                {
                    var database = new AnalysisDatabase(path, false, false, channel);
                    slot = LoadAndUpdateSlotState(database);
                    if (slot != null)
                    {
                        slot.LogMessage(MessageType.Warning, Strings.SlotMessageApplicationRestarted);

                        if (!slot.SameStateMachineVersion)
                        {
                            slot.Dispose();
                            slot = null;
                            throw new NotSupportedException("Started with an older version of the application.");
                        }

                        if (!slot.IsBusy)
                        {
                            slot.RemoveChargerLogic();
                        }

                        if (!slot.HasMeasurementData)
                            slot.ClearAnalysisData();

                        database.UpdateStateMachineVersion();
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }

            if (slot != null) return slot;

            //We didn't find a slot, so let's create a new one
            slot = new BatterySlot(new AnalysisDatabase(path, false, true, channel));
            if (exception != null)
                slot.LogMessage(MessageType.Error,
                    Utils.Format(Strings.CouldntRestoreThePreviousSlotState, exception.Message));

            return slot;
        }

        /// <summary>
        /// Replaces a slot with a fresh one on a new, empty database. A busy worker is aborted, the
        /// logic closes without disposing the channel, the channel is stopped until idle and the
        /// backup file deleted. The GUI hook sees the new slot before it connects.
        /// </summary>
        private static BatterySlot ForceFullReset(BatterySlot slot, Action<IBatterySlot> guiHookFunction)
        {
            if (slot == null) throw new ArgumentNullException(nameof(slot));
            if (guiHookFunction == null) throw new ArgumentNullException(nameof(guiHookFunction));

            try
            {
                var device = (AManagedMeasurementDevice)slot._device;
                var channel = slot._channel;
                if (device == null) throw new ArgumentNullException(nameof(device));
                if (channel == null) throw new ArgumentNullException(nameof(channel));
                var path = MakeSlotDataPath(channel.ID, device.UniqueIdentifier);

                if (slot.IsBusy)
                {
                    //force quick stop, however might leave DLL in unusable state
                    slot._thread?.Abort();
                    slot._thread?.Join();
                    slot._thread = null;
                }

                slot.CloseLogic(false);

                while (channel.IsBusy)
                {
                    channel.Stop();
                    Thread.Sleep(100);
                }

                if (File.Exists(path)) File.Delete(path);

                var resetSlot = new BatterySlot(new AnalysisDatabase(path, false, true, channel));
                device.UpdateBatterySlot(resetSlot, channel);

                if (guiHookFunction != null)
                    guiHookFunction(resetSlot);

                resetSlot.Connected(device, channel as ICombinedChannel);
                return resetSlot;
            }
            catch (Exception e)
            {
                ((ILogger) slot._channel).Log(Source.StateProcess, e, "Force full reset failed");
                throw;
            }
        }

        /// <summary>
        /// A network (UNC) path is first copied to a temporary file, which the slot deletes on
        /// dispose. A file that cannot be loaded throws, after the temporary copy has been removed.
        /// </summary>
        public static BatterySlot CreateFromFile(string file)
        {
            var log = new FileLogging(Path.GetFileNameWithoutExtension(file));
            var delete = false;
            if (file != null && file.StartsWith("\\\\"))
            {
                //path is on unc
                var temp = Path.GetTempFileName();
                Utils.TryCopyFile(file, temp, true);
                if (!File.Exists(temp))
                    throw new InvalidOperationException("Failed to open a file from a network share");
                file = temp;
                delete = true;
            }

            var database = new AnalysisDatabase(file, true, false, log);
            var slot = LoadAndUpdateSlotState(database);
            if (slot == null)
            {
                try
                {
                    if (delete && File.Exists(file))
                        File.Delete(file);
                }
                catch (Exception exception)
                {
                    log.Log(Source.StateProcess, exception, "Failed to delete temporary file", Level.Warning);
                }
                throw new InvalidOperationException("Failed to load the battery slot state from the file");
            }
            slot.ResultFile = file;
            slot.DeleteFileOnDispose = delete;
            return slot;
        }

        /// <summary>
        /// Returns null on any failure, after logging it. The loaded slot gets the database's
        /// logger, an updated profile and restored results.
        /// </summary>
        private static BatterySlot LoadAndUpdateSlotState(AnalysisDatabase database)
        {
            try
            {
                var slot = LoadSlotState(database);
                if (slot == null) return null;
                slot._logger = database.Logger;

                TryUpdateProfile(slot._parameters);
                slot._results.Restore(database);
                return slot;
            }
            catch (Exception e)
            {
                Logger.Log(Source.StateProcess, e);
            }

            return null;
        }

        /// <summary>
        /// Tries the current format first and then the V1 format; the database is disposed when
        /// neither matches.
        /// </summary>
        private static BatterySlot LoadSlotState(AnalysisDatabase database)
        {
            var xmlData = database.GetBatterySlotXmlData();

            BatterySlot slot;
            if (TryBatterySlotV2Loader(database.Logger, xmlData, out slot)) return slot;
            if (TryBatterySlotV1Loader(database.Logger, xmlData, out slot)) return slot;
            database.Dispose();
            return null;
        }

        private static bool TryBatterySlotV2Loader(ILogger logger, string xmlData, out BatterySlot slot)
        {
            slot = null;
            if (xmlData.Length == 0)
                return false;

            // Anything before the last XML declaration is dropped, so only the last serialised
            // state in the data is read.
            var startIndex = xmlData.LastIndexOf("<?xml");
            if (startIndex > 0)
                xmlData = xmlData.Remove(0, startIndex);

            try
            {
                xmlData.Deserialize(out slot);
            }
            catch (Exception e)
            {
                logger.Log(Source.StateProcess, e);
            }

            // A load counts as successful only when the deserialised slot has results.
            return slot?.Results != null;
        }

        private static bool TryBatterySlotV1Loader(ILogger logger, string xmlData, out BatterySlot slot)
        {
            slot = null;
            if (xmlData.Length == 0)
                return false;
            try
            {
                using (var tr = new StringReader(xmlData))
                {
                    // DTD processing is prohibited and no resolver is set, so the reader follows
                    // no external references.
                    var reader = new XmlTextReader(tr)
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null
                    };
                    var overrides = new XmlAttributeOverrides();
                    AnalysisResults.LoadV1XmlOverloads(overrides);
                    BelnoRo.Core.Data.LogMessage.LoadV1XmlOverloads(overrides);
                    var s = new XmlSerializer(typeof (OldV1.BatterySlot), overrides);
                    var obj = (OldV1.BatterySlot) s.Deserialize(reader);

                    // Only a V1 document that has BatterySlotInfo is converted.
                    if (obj.BatterySlotInfo != null)
                        slot = new BatterySlot(obj, logger);
                }
            }
            catch (Exception e)
            {
                logger.Log(Source.StateProcess, e);
            }

            return slot != null;
        }

        private static void TryUpdateProfile(AnalysisParameters parameters)
        {
            parameters?.Battery.Update(parameters.Charger, parameters.Measurement);
        }

        /// <summary>
        /// Up to three serialisation attempts: the counter goes 2, 1, 0, and a
        /// NullReferenceException or InvalidOperationException on the third attempt returns null.
        /// Other exceptions are logged and also give null.
        /// </summary>
        private string GetSlotStateData()
        {
            int tryStateCopy = 3;
            try
            {
                string result = null;
                while (--tryStateCopy >= 0)
                {
                    try
                    {
                        result = this.Serialize();
                        break;
                    }
                    catch (NullReferenceException e)
                    {
                        if (tryStateCopy <= 0)
                            return null;
                    }
                    catch (InvalidOperationException e)
                    {
                        if (tryStateCopy <= 0)
                            return null;
                    }

                }

                return result;
            }
            catch (Exception e)
            {
                LogException(Source.StateProcess, e);
            }

            return null;
        }

        /// <summary>
        /// The logging members forward to _logger, which the database constructor or the loaders
        /// set.
        /// </summary>
        public void Debug(Source source, string format, params object[] args)
        {
            _logger.LogDebug(source, format, args);
        }

        public void Info(Source source, string format, params object[] args)
        {
            _logger.LogInfo(source, format, args);
        }

        public void Warning(Source source, string format, params object[] args)
        {
            _logger.LogWarning(source, format, args);
        }

        public void Error(Source source, string format, params object[] args)
        {
            _logger.LogError(source, format, args);
        }

        public void LogException(Source source, Exception exception)
        {
            _logger.Log(source, exception);
        }

        public void LogException(Source source, Exception exception, string message)
        {
            _logger.Log(source, exception, message);
        }

        public void LogException(Source source, Exception exception, string message, Level level)
        {
            _logger.Log(source, exception, message, level);
        }

        [XmlIgnore]
        public LogFilter Filter
        {
            get
            {
                // Without a logger the filter is kept locally.
                return _logger == null ? _filter : _logger.Filter;
            }
            set
            {
                if (_logger != null) _logger.Filter = value;
                else _filter = value;
            }
        }
        private LogFilter _filter = new LogFilter();

        public bool KeyExists(string key)
        {
            return _persistentVariable.KeyExists(key);
        }

        public string GetValue(string key)
        {
            return _persistentVariable.GetValue(key);
        }

        public bool TryGetValue(string key, out string value)
        {
            return _persistentVariable.TryGetValue(key, out value);
        }

        public bool SetValue(string key, string value)
        {
            return _persistentVariable.SetValue(key, value);
        }

        public bool RemoveKey(string key)
        {
            return _persistentVariable.RemoveKey(key);
        }
        static BatterySlot()
        {
            // Registers the over-temperature measurement once for the type, before any slot
            // exists.
            PluginManager.RegisterInternalMeasurement(OverTemperatureData.SettingsGUID, new OverTemperatureData());
        }

        private void FinalizeInitialisation()
        {
            // State recovery runs before the worker starts, and _initialized is set only after the
            // worker exists.
            DoStateRecovery();
            // The constructor's thread leaves as soon as it finds _isRunning false. It is joined
            // first, so a thread that is still leaving is not kept in place of the worker.
            if (!_isRunning) _thread?.Join();
            _isRunning.Set(true);
            CreateBackgroundThread();
            _initialized.Set();
        }

        /// <summary>
        /// Unlocks the cable and wakes the battery, then polls the adapter, and finishes
        /// initialisation from the poll callback even when handling the reply throws.
        /// </summary>
        private void RestartConnection(CableAdapterEventArgs args)
        {
            //Wake up, for the case the cable adapter was just found.
            _unlock.Unlock(_channel as IBMSChannel, 
                unlockInfo =>
            {
                DeviceUnlockTest(unlockInfo, true);
                _unlock.PollState(_channel as IBMSChannel, 
                    pollInfo =>
                    {
                        try
                        {
                            DevicePollResponse(pollInfo);
                        }
                        catch (Exception e)
                        {
                            this.LogDebug(Source.MeasurementData, "failed to poll device response: " + e.GetType().Name + " - " + e.Message 
                                                              + "\r\nStacktrace:\r\n" + e.StackTrace);
                        }

                        //continue with initialisation anyway, if device fails, we have time-outs.
                        FinalizeInitialisation();
                    });
            });
        }
    }

}
