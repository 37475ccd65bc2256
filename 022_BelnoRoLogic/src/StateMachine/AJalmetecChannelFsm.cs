/*
 * Connects a battery-analysis channel to a generated state machine context (JalmetecFsmContext),
 * which is created with this instance as its owner. Public Do* methods and device events are
 * forwarded to the context one at a time under a single mutex. Lock-free atomic fields hold the
 * stop, error and disconnect flags, the GUI state and the allowed commands, so other threads can
 * read them without the lock. GUI and command updates go out through two virtual hooks that a
 * subclass overrides. The context can be saved as bytes and restored through StateMachineContext,
 * and a subclass must implement the many abstract members at the end.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using statemap;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace BelnoRo.Logic.StateMachine
{
    [Serializable]
    public abstract class AJalmetecChannelFsm : IDeserializationCallback
    {
        /// <summary>
        /// Guard window in milliseconds after the last timed data package. Demo slots get five
        /// times as long, so 5000 becomes 25000 ms.
        /// </summary>
        const ulong DeviceGuardTimeoutTime = 5000L; // ms, Time _after_ final data package received!

        // To stay syncron with other threads
        private readonly Object _mutex = new Object();

        #region Variables
        // State variables

        // Lock-free thread-safe state variables
        private readonly AtomicBool _mustStop = new AtomicBool();
        /// <summary>
        /// Set by an error or a disconnect and cleared only by ClearErrorFlag or the HasError
        /// setter; it makes MayContinue false.
        /// </summary>
        private readonly AtomicBool _hasError = new AtomicBool();
        /// <summary>
        /// Makes SendErrorGuiBatteryState report Disconnected instead of Error.
        /// </summary>
        private readonly AtomicBool _isDisconnected = new AtomicBool();
        /// <summary>
        /// Running total of the milliseconds passed to DeviceDataGuard; it only grows.
        /// </summary>
        private readonly AtomicULong _deviceDataGuardTicks = new AtomicULong();
        /// <summary>
        /// Absolute tick value at which the data guard trips. It stays 0, and the guard stays off,
        /// until the first ITimeData arrives.
        /// </summary>
        private readonly AtomicULong _deviceDataGuardTimeout = new AtomicULong();
        private readonly AtomicBool _restoring = new AtomicBool();
        private readonly AtomicBool _batteryRecovery = new AtomicBool();
        /// <summary>
        /// GUI state saved by SetTemporaryState; None means nothing is saved, so
        /// FinishedTemporaryState does nothing.
        /// </summary>
        private readonly AtomicEnum<GuiBatteryState> _returnAfterTemporaryTo = new AtomicEnum<GuiBatteryState>();
        private readonly AtomicEnum<GuiBatteryState> _currentGUIState = new AtomicEnum<GuiBatteryState>();
        /// <summary>
        /// State kept for later, sent by SendStartedGuiState rather than shown at once.
        /// </summary>
        private readonly AtomicEnum<GuiBatteryState> _guiStateIfStarted = new AtomicEnum<GuiBatteryState>();
        private readonly AtomicObject<JalmetecCommands> _allowedCommands = new AtomicObject<JalmetecCommands>();
        /// <summary>
        /// Fixed empty command set, sent in place of _allowedCommands while any operator action is
        /// open.
        /// </summary>
        private readonly JalmetecCommands _noActionsAllowed = new JalmetecCommands(JalmetecFsmCommands.None);
        /// <summary>
        /// Count of open operator actions; opened and closed calls must pair up, or commands stay
        /// masked.
        /// </summary>
        private readonly AtomicInt _operatorActionCount = new AtomicInt();

        /// <summary>
        /// Left out of the object's own serialization; the context travels separately as bytes
        /// through StateMachineContext.
        /// </summary>
        [NonSerialized]
        private JalmetecFsmContext _fsm;
        #endregion

        protected AJalmetecChannelFsm()
        {
            // The context gets this instance as its owner.
            _fsm = new JalmetecFsmContext(this);
        }

        #region Processing
        public void DoGuiStateChanged(GuiBatteryState newState)
        {
            // Sends a normal update: not temporary and not forced.
            DoGuiStateChanged(newState, false, false);
        }

        public virtual void DoGuiStateChanged(GuiBatteryState newState, Boolean temporary, Boolean forceUpdate)
        {
            // Stored before the event is raised, so resendGuiState and LogicStateFromGuiState
            // already see the new state during the handler.
            _currentGUIState.Set(newState);
            GuiStateChanged(new FsmGuiStateChangedEventArgs(newState, temporary, forceUpdate));
        }

        protected void resendGuiState()
        {
            // Repeats the stored state as a plain, non-forced update without changing it.
            GuiStateChanged(new FsmGuiStateChangedEventArgs(_currentGUIState.Value, false, false));
        }

        /// <summary>
        /// Empty in the base class; a subclass overrides it to pass the state change on.
        /// </summary>
        protected virtual void GuiStateChanged(FsmGuiStateChangedEventArgs args)
        {
        }

        public void SetGuiStateIfStarted(GuiBatteryState state)
        {
            _guiStateIfStarted.Set(state);
        }

        public void SendStartedGuiState()
        {
            DoGuiStateChanged(_guiStateIfStarted.Value);
        }

        public void SetTemporaryState(GuiBatteryState state)
        {
            // Saves the current state as the return target. A second call before finishing saves
            // the first temporary state instead.
            _returnAfterTemporaryTo.Set(_currentGUIState.Value);
            DoGuiStateChanged(state, true, false);
        }

        public void FinishedTemporaryState()
        {
            // The saved target is not cleared afterwards, so calling this again sends the same
            // state again. The return update is also marked temporary.
            if (_returnAfterTemporaryTo.Value != GuiBatteryState.None)
                DoGuiStateChanged(_returnAfterTemporaryTo.Value, true, false);
        }

        public virtual void DoChangeCommandPossibilities(JalmetecFsmCommands allowedCommands)
        {
            // Goes through SendPossibleCommands, so an open operator action still hides the new
            // set from the GUI.
            _allowedCommands.Set(new JalmetecCommands(allowedCommands));
            SendPossibleCommands();
        }

        // ******************************************************************
        // Every time an operator action must be executed, then the channel
        // is blocked and no new FSM commands are allowed. To indicate this
        // in the GUI, the operator action must be called using the
        // OperatorActionOpen and OperatorActionClosed functions, indicating
        // GUI that only operator commands are allowed. At the end all
        // commands are allowed.
        protected void OperatorActionOpened()
        {
            // Example: two opens and one close leave the count at 1, so the empty set is still
            // sent.
            _operatorActionCount.Increment();
            SendPossibleCommands();
        }

        protected void OperatorActionClosed()
        {
            _operatorActionCount.Decrement();
            SendPossibleCommands();
        }

        protected void SendPossibleCommands()
        {
            // While the count is above zero, the empty set is sent and the stored allowed set is
            // kept unchanged for later.
            GuiChangedCommandPossibilities(new FsmCommandUpdatedEventArgs(
                        _operatorActionCount.Value > 0 ? _noActionsAllowed : _allowedCommands.Value));
        }

        protected virtual void GuiChangedCommandPossibilities(FsmCommandUpdatedEventArgs args)
        {
        }

        public void SendErrorGuiBatteryState()
        {
            // A disconnect counts as an error but is shown differently.
            DoGuiStateChanged(_isDisconnected.Value ? GuiBatteryState.Disconnected : GuiBatteryState.Error);
        }

        public void DoHeartbeat()
        {
            // Every event and command to the context takes this lock, so the state machine handles
            // one input at a time.
            lock (_mutex)
            {
                _fsm.EvtHeartbeat();
            }
        }

        protected Boolean DeviceDataGuard(int msPassed)
        {
            // Adds the elapsed milliseconds on every call, whether or not the guard has been
            // armed.
            _deviceDataGuardTicks.Add((ulong)msPassed);

            // Example: data arrives at 12000 ticks, which sets the timeout to 17000. The guard
            // returns true once more than 5000 further ms pass with no timed data and the GUI
            // state is not None.
            return _deviceDataGuardTimeout.Value > 0 && _deviceDataGuardTicks.Value > _deviceDataGuardTimeout.Value &&
                _currentGUIState.Value != GuiBatteryState.None;
        }

        public virtual void DoError()
        {
            lock (_mutex)
            {
                // The flag is set before Abort, so anything that reads HasError or MayContinue
                // during the abort already sees the error.
                ErrorReceived();
                _fsm.Abort();
            }
        }

        public void ErrorReceived()
        {
            _hasError.Set();
        }

        public void DoDisconnect()
        {
            // Both flags are set before DoError, so the error state shown later is Disconnected.
            _hasError.Set();
            _isDisconnected.Set();
            DoError();
        }

        public void DoBlockingAction()
        {
            lock (_mutex)
            {
                _fsm.CmdBlockingAction();
            }
        }

        public void DoStart()
        {
            // Sent before the lock is taken, so the Starting state reaches the GUI before the
            // context handles the schedule command.
            DoGuiStateChanged(GuiBatteryState.Starting);
            lock (_mutex)
            {
                _fsm.CmdSchedule();
            }
        }

        public void DoBatteryRecovery()
        {
            lock (_mutex)
            {
                _fsm.CmdRecoverBattery();
            }
        }

        public void DoStateRecovery()
        {
            lock (_mutex)
            {
                // After the restore event, the stored GUI state and commands are sent again so the
                // GUI matches the restored context.
                _fsm.EvtRestoreRequired();

                DoGuiStateChanged(_currentGUIState.Value);
                // The restored commands reach the slot too; a state that is not entered again (such as
                // AnalysisComplete) sends none itself.
                SendPossibleCommands();
            }
        }

        public void ChargerInitialized()
        {
            lock (_mutex)
            {
                _fsm.EvtChargerInitialized();
            }
        }

        public void DischargerInitialized()
        {
            lock (_mutex)
            {
                _fsm.EvtDischargerInitialized();
            }
        }

        public void DoStop()
        {
            lock (_mutex)
            {
                // Same order as DoError: the flag first, then Abort under the lock.
                StopReceived();
                _fsm.Abort();
            }
        }

        public void StopReceived()
        {
            _mustStop.Set();
        }

        public void ClearStopFlag()
        {
            // Clears only the stop flag; error flags have their own reset.
            _mustStop.Reset();
        }

        public void ClearErrorFlag()
        {
            _hasError.Reset();
            // Both error flags are cleared together; clearing only HasError through its setter
            // would leave the Disconnected display in place.
            _isDisconnected.Reset();
        }

        // Main entry for al data
        public void DoDataProcessing(IPoolable data)
        {
            // Only time data moves the guard deadline forward, here to the current ticks plus the
            // window. Other data reaches the context without re-arming it. This step runs outside
            // the lock.
            if (data is ITimeData)
                _deviceDataGuardTimeout.Set(_deviceDataGuardTicks.Value + DeviceGuardTimeoutTime * (IsDemoSlot ? 5UL : 1UL));

            lock (_mutex)
            {
                // All device data reaches the state machine through this one event.
                _fsm.EvtDataRcv(data);
            }
        }

        public void StartButtonPushed()
        {
            lock (_mutex)
            {
                _fsm.EvtSlotButton();
            }
        }

        /// <summary>
        /// A subclass calls this when its state-map timer expires; it is serialized like every
        /// other event.
        /// </summary>
        protected void DoStateMapTimeout()
        {
            lock (_mutex)
            {
                _fsm.EvtStateMapTimeout();
            }
        }
        #endregion

        #region Properties
        public JalmetecCommands PossibleCommands
        {
            get
            {
                return _allowedCommands.Value;
            }
            set
            {
                // Unlike DoChangeCommandPossibilities, this setter stores the set without
                // notifying the GUI.
                _allowedCommands.Set(value);
            }
        }

        /// <summary>
        /// Left out of XML serialization, like HasError and Restoring.
        /// </summary>
        [XmlIgnore]
        public int OperatorActionCount { get { return _operatorActionCount.Value; } set { _operatorActionCount.Set(value); } }

        public Boolean HaveOperatorActionsPending
        {
            get
            {
                return _operatorActionCount > 0;
            }
        }

        public Boolean MustStop
        {
            get
            {
                return _mustStop.Value;
            }
        }

        [XmlIgnore]
        public Boolean HasError { get { return _hasError.Value; } set { _hasError.Set(value); } }

        /// <summary>
        /// Example: HasError false and MustStop false give true; either flag set gives false.
        /// </summary>
        public Boolean MayContinue { get { return !_hasError.Value && !_mustStop.Value; } }

        [XmlIgnore]
        public Boolean Restoring
        {
            get => _restoring.Value;
            set => _restoring.Set(value);
        }

        /// <summary>
        /// Order matters: WaitingForPriming is shown now, BatteryPriming is kept for
        /// SendStartedGuiState, and then the subclass prepares the recovery.
        /// </summary>
        public void _PrepareBatteryRecovery()
        {
            DoGuiStateChanged(GuiBatteryState.WaitingForPriming);
            SetGuiStateIfStarted(GuiBatteryState.BatteryPriming);
            PrepareBatteryRecovery();
        }

        public Boolean BatteryRecovery
        {
            get => _batteryRecovery.Value;
            set => _batteryRecovery.Set(value);
        }

        public event StateChangeEventHandler StateChangeHandler
        {
            add
            {
                // Subscribing under the mutex keeps handler changes from overlapping with a
                // running event on the context.
                lock (_mutex)
                {
                    _fsm.StateChange += value;
                }
            }

            remove
            {
                lock (_mutex)
                {
                    _fsm.StateChange -= value;
                }
            }
        }

        public Byte[] StateMachineContext
        {
            // Reading serializes the live context; writing replaces it, and a null or empty array
            // leaves it as it is.
            get => SerializedStateMachine();
            set => DeserializeStateMachine(value);
        }

        public GuiBatteryState CurrentGUIState
        {
            get => _currentGUIState.Value;
            set => _currentGUIState.Set(value);
        }

        public LogicState LogicStateFromGuiState
        {
            get
            {
                // Groups the detailed GUI states into coarser logic states; for example,
                // BatteryPriming, PreCharging and ReCharging all map to Charging.
                switch (_currentGUIState.Value)
                {

                    case GuiBatteryState.None:
                    case GuiBatteryState.Init:
                    case GuiBatteryState.GroupIncomplete:
                    case GuiBatteryState.Disconnected:
                        return LogicState.NoAnalyzer;
                    case GuiBatteryState.NoBattery:
                        return LogicState.NoBattery;
                    case GuiBatteryState.ReadyForAnalysis:
                        return LogicState.Ready;
                    case GuiBatteryState.AnalysisComplete:
                        return LogicState.AnalysisClosed;
                    case GuiBatteryState.Error:
                    case GuiBatteryState.WaitForRepair:
                        return LogicState.StoppedAnalysis;
                    case GuiBatteryState.Starting:
                        return LogicState.StartingAnalysis;
                    case GuiBatteryState.DelayBeforePrecharge:
                    case GuiBatteryState.DelayBeforeRecharge:
                        return LogicState.Waiting;
                    case GuiBatteryState.WaitingForPriming:
                    case GuiBatteryState.WaitingForPrecharge:
                    case GuiBatteryState.WaitingForRecharge:
                        return LogicState.PrepareForCharging;
                    case GuiBatteryState.BatteryPriming:
                    case GuiBatteryState.PreCharging:
                    case GuiBatteryState.ReCharging:
                        return LogicState.Charging;
                    case GuiBatteryState.WaitingForDischarge:
                        return LogicState.PrepareForDischarge;
                    case GuiBatteryState.Discharging:
                        return LogicState.Discharging;
                    case GuiBatteryState.BlockingAction:
                    case GuiBatteryState.GenerateReport:
                        return LogicState.Busy;
                    case GuiBatteryState.ReadingBMS:
                        return LogicState.ReadBMS;
                    case GuiBatteryState.ReadingBMSEventLog:
                        return LogicState.ReadEventLog;
                    case GuiBatteryState.StoppingDevice:
                        return LogicState.StoppingAnalysis;
                    default:
                        // Any GUI state not listed, including one added later to the enum, makes
                        // this getter throw.
                        throw new ArgumentException("Unknown GUI state", "_currentGUIState");
                }
            }
        }

        public GuiBatteryState GUIStateIfStarted
        {
            get => _guiStateIfStarted.Value;
            set => _guiStateIfStarted.Set(value);
        }
        #endregion

        #region IDeserializationCallback Members

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // Links the context back to this instance as its owner.
            _fsm.Owner = this;
        }

        #endregion

        protected Byte[] SerializedStateMachine()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();
                // Writes only the context object graph, in the binary formatter format that
                // DeserializeStateMachine reads.
                formatter.Serialize(memoryStream, _fsm);
                return memoryStream.ToArray();
            }
        }

        private void DeserializeStateMachine(Byte[] data)
        {
            // With no bytes, the current context and its owner link stay unchanged.
            if (data == null || data.Length == 0)
                return;

            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                // The stored bytes hold a JalmetecFsmContext alone (its state ids are plain
                // integers), so no other type is built from them.
                IFormatter formatter = new BinaryFormatter { Binder = new FsmContextBinder() };
                // Deserialize runs before the assignment, so if the binder throws, the existing
                // context is kept.
                _fsm = (JalmetecFsmContext)formatter.Deserialize(memoryStream);
                // The restored context is linked to this instance as owner, as in the constructor.
                _fsm.Owner = this;
            }
        }

        private sealed class FsmContextBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on the full type name alone and ignores the assembly name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(JalmetecFsmContext).FullName)
                    return typeof(JalmetecFsmContext);
                // Any other type stops deserialization with a SerializationException.
                throw new SerializationException("Unexpected type in the state machine context: " + typeName);
            }
        }

        /// <summary>
        /// The abstract members below are supplied by a subclass. In this class's own code, only
        /// IsDemoSlot (in DoDataProcessing) and PrepareBatteryRecovery (in _PrepareBatteryRecovery)
        /// are used.
        /// </summary>
        public abstract void StartingMeasurement();
        public abstract void DoDeviceLicenseCheck();
        public abstract Boolean IsBatteryPresent { get; }
        public abstract Boolean IsBatteryValid { get; }
        public abstract Boolean BlockAutoCloseOnFinish { get; }
        public abstract Boolean MustPrecharge { get; }
        public abstract Boolean MustDischarge { get; }
        public abstract Boolean MustRecharge { get; }
        public abstract Boolean MustCycle { get; }
        public abstract Boolean MustReadBMSLog { get; }
        public abstract Boolean IsFirstCycle { get; }
        public abstract Boolean FinishedCooldown { get; }
        /// <summary>
        /// True multiplies the device data guard window by five.
        /// </summary>
        public abstract Boolean IsDemoSlot { get; }
        public abstract Boolean IsQuickTest { get; }
        /// <summary>
        /// Returns a Boolean, so an implementation can report whether the logic state change took
        /// effect.
        /// </summary>
        public abstract Boolean ChangeLogicState(LogicState state);
        public abstract Boolean IsChargerPresent { get; }
        public abstract Boolean IsChargerFree { get; }
        public abstract Boolean IsChargerParamsOk { get; }
        public abstract Boolean IsChargerDone { get; }
        public abstract bool HasVoltageDeltaVTStabalized { get; }
        public abstract bool IsBatteryNearFull { get; }
        public abstract void BatteryStillFull();
        public abstract Boolean IsDischargerPresent { get; }
        public abstract Boolean IsDischargerFree { get; }
        public abstract Boolean IsDischargerParamsOk { get; }
        public abstract Boolean IsDischargerDone { get; }
        public abstract Boolean TimeoutReached { get; }
        public abstract Boolean IsDeviceIdling { get; }
        public abstract void ResetDeviceLogic();
        public abstract Boolean StartingBlockingAction();
        public abstract Boolean StoppingBlockingAction();
        public abstract Boolean IsBlockingActionStarted { get; }
        public abstract Boolean IsBlockingActionFinished { get; }

        /// <summary>
        /// A separate hook from DoStateMapTimeout, which sends the timeout event to the context.
        /// </summary>
        public abstract void StateMapTimedout();

        public abstract void PrepareQuickTest();

        /// <summary>
        /// Called last in _PrepareBatteryRecovery, after the WaitingForPriming state is sent and
        /// BatteryPriming is stored.
        /// </summary>
        public abstract void PrepareBatteryRecovery();
        public abstract void PreparePrecharging();
        public abstract void PrepareRecharging();

        public abstract void PrepareDelayBeforeCharge();

        public abstract void SetOverallChargeTimeout();
        public abstract Boolean EnableCharger();
        public abstract Boolean DisableCharger();
        public abstract void ApplyChargeTimeOffset();
        public abstract void ApplyChargeBlackout();
        public abstract void ChargingStarted();
        public abstract void ChargingStopped();
        public abstract void StartingCooldown();
        public abstract void CooldownFinished();
        public abstract void ResetWaitForChargerPoweroff();
        public abstract void WaitingForBatteryVoltageRecovery();

        public abstract void ResetWaitForChargerTimeout();
        public abstract void ResetChargerTimeout();
        public abstract Boolean HasCooldownTime { get; }
        public abstract Boolean IsChargerEnabled { get; }
        public abstract Boolean IsChargerCharging { get; }
        public abstract Boolean ChargerPoweredDown { get; }
        public abstract void SkipCooldown();
        public abstract void FinishedCharging();

        public abstract void PrepareDischarging();
        public abstract void SetOverallDischargeWaitTimeout();
        public abstract void SetOverallDischargingTimeout();
        public abstract Boolean EnableDischarger();
        public abstract Boolean DisableDischarger();
        public abstract void ApplyDischargeTimeOffset();
        public abstract void ApplyDischargeBlackout();
        public abstract void DischargingStarted();
        public abstract void DischargingStopped();
        public abstract void ResetWaitForDischargerTimeout();
        public abstract void FinishedDischarging();
        public abstract Boolean IsDischargerEnabled { get; }

        /// <summary>
        /// Clearing the analysis parameters, analysis data and cycle data are separate steps; their
        /// completion is reported by AnalysisDataCleared and CycleDataCleared.
        /// </summary>
        public abstract void ClearAnalysisParameters();
        public abstract void ClearAnalysisData();
        public abstract void ClearCycleData();
        public abstract void StoreLastReadBMSData();
        public abstract void UpdateIdleData(IIdleData data);
        public abstract void UpdateDischargeData(IDischargerData data);
        public abstract void SyncDatabase();
        public abstract void GenerateReport();
        public abstract Boolean AnalysisDataCleared { get; }
        public abstract Boolean CycleDataCleared { get; }
        public abstract Boolean DatabaseSynced { get; }
        public abstract Boolean ReportFinished { get; }
        public abstract void UpdateChargeData(IPoolable data);

        public abstract void StateMachineInitializing();

        public abstract Boolean IsInitialized { get; }

        /// <summary>
        /// The BMS and BMS-log readout steps return Booleans, so an implementation can report
        /// whether each step succeeded.
        /// </summary>
        public abstract Boolean PrepareBMSReadout();

        public abstract Boolean PrepareBMSLogReadout();

        public abstract Boolean StartBMSReadout();

        public abstract Boolean BMSReadoutAbort();
        public abstract Boolean StopBMSReadout();

        public abstract Boolean StartBMSLogReadout();

        public abstract Boolean BMSLogReadoutAbort();
        public abstract Boolean StopBMSLogReadout();

        public abstract Boolean CanReadBMS { get; }
        public abstract Boolean CanReadBMSLog { get; }
        public abstract Boolean HasReadBMSEventLog { get; }
        public abstract Boolean IsBMSReadoutDone { get; }
        public abstract Boolean HasBMSReadoutError { get; }
        public abstract Boolean IsBMSLogReadoutDone { get; }
        public abstract Boolean HasBMSLogReadoutError { get; }
        public abstract void ResetBMSReadTimeout();
        public abstract void ResetBMSLogReadTimeout();

        public abstract void RemoveBMSLogic();

        /// <summary>
        /// The analysis start variants let an implementation tell apart a new battery, the same
        /// battery and a restart after an error.
        /// </summary>
        public abstract void RepairRequest();
        public abstract void RequestingAnalysisStart();
        public abstract void RequestingAnalysisStartWithSameBattery();
        public abstract void RequestingAnalysisStartAfterError();
        public abstract void StartingAnalysis();
        public abstract void AbortAnalysis();
        public abstract void FinishedAnalysis();
        public abstract void NextAnalysisCycle();
        public abstract void AnalysisCycleFinished();
    }
}
