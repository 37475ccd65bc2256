/*
 * Runs one battery channel through a hierarchical state machine that is driven mostly by
 * heartbeats and built on the statemap library. JalmetecFsmContext takes every event, records its
 * name and hands it to the current state object. That state reads flags on the owning
 * AJalmetecChannelFsm, calls its actions and picks the next state. The states are static
 * singletons grouped into maps: battery slot, blocking action, analysis, measurement, delay before
 * charge, discharging, charging and BMS readout. A map is entered with PushState, which parks the
 * calling state on the stack, and left with PopState plus a fresh EvtHeartbeat, Abort, EvtError or
 * similar event, so the parked parent decides its next step within the same call. Serialization
 * stores only state ids, which _States maps back to the singletons.
 */
namespace BelnoRo.Logic.StateMachine {
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;


/// <summary>
/// The context serializes itself through ISerializable by writing state ids only. The owner field
/// is marked NonSerialized, so a deserialized context has no owner until Owner is assigned. Any
/// handler that tests flags or calls actions reads context.Owner, so that assignment has to happen
/// before the first event is dispatched.
/// </summary>
[Serializable()]
public sealed class JalmetecFsmContext: statemap.FSMContext, ISerializable
{
    //---------------------------------------------------------------
    // Member methods.
    //---------------------------------------------------------------

    public 
    JalmetecFsmContext(AJalmetecChannelFsm owner):
    base(FsmBatterySlot.StartStateProcess)
    {
        // The base constructor receives FsmBatterySlot.StartStateProcess as the starting state;
        // its Entry is run separately by EnterStartState. The owner reference is how every state
        // handler reaches the channel's flags and actions.
        _owner = owner;
    }

    /// <summary>
    /// Runs Entry of the current state without any transition. For a freshly built context that is
    /// StartStateProcess, which inherits the empty Entry, so nothing happens on the owner yet. The
    /// first EvtHeartbeat then moves to Initialize, whose Entry does the real setup.
    /// </summary>
    public override void
    EnterStartState()
    {
        State.Entry(this);
    }

    // This constructor is for deserialization.
    public 
    JalmetecFsmContext(
        SerializationInfo info, 
        StreamingContext context) 
    {
        string buffer;

        // Reads back what GetObjectData wrote: the key stackSize, one stackIndexN key per stacked
        // state, and the key state. The owner is not part of the stream and stays null here.
        int size = info.GetInt32("stackSize");

        if (size > 0)
        {
            // The loop walks from the highest index down to zero, so the entry written last by
            // GetObjectData is pushed first. Example: with stackSize 2 the keys are read in the
            // order stackIndex1, then stackIndex0, and the saved current state is pushed after
            // both.
            for (int i = size - 1; i >= 0; i--)
            {
                // Keys are built the same way as in GetObjectData: for i equal to 2 the key is
                // "stackIndex2". A name that differs between the two methods would make GetInt32
                // throw SerializationException.
                buffer = "stackIndex" + i.ToString();
                int stackIndex = info.GetInt32(buffer);
                // Ids index straight into _States, so this only works because every state sits at
                // the array position equal to its id. An id below 0 or above 56 throws
                // IndexOutOfRangeException.
                PushState(_States[stackIndex]);
            }
        }

        int stateId = info.GetInt32("state");
        // The saved current state is pushed last, after all stack entries, through the same id
        // lookup.
        PushState(_States[stateId]);
    }

    /// <summary>
    /// Each public event method follows the same three steps. It stores the event name in
    /// transition_, calls the handler of the same name on the current state, then clears the name.
    /// The stored name is what GetTransition returns for the TransitionUndefinedException text in
    /// AJalmetecChannelFsmState.Default. Handlers often call another event method on this context
    /// after a pop. That nested call overwrites transition_ and leaves it empty before the outer
    /// call clears it again. Abort is handled by most working states, which either pop and forward
    /// it or move to a stopping or error state.
    /// </summary>
    public void
    Abort()
    {
        transition_ = "Abort";
        State.Abort(this);
        transition_ = "";
    }

    /// <summary>
    /// Only NoBattery and Ready override CmdBlockingAction. Both start the blocking-action map on
    /// top of a Working state. Every other state ends in its group's empty Default, so the command
    /// is dropped.
    /// </summary>
    public void
    CmdBlockingAction()
    {
        transition_ = "CmdBlockingAction";
        State.CmdBlockingAction(this);
        transition_ = "";
    }

    /// <summary>
    /// Only NoBattery and Ready override CmdRecoverBattery. Both prepare recovery, enter
    /// WorkingAnalysis and push FsmCharging.StartingBatteryRecovery.
    /// </summary>
    public void
    CmdRecoverBattery()
    {
        transition_ = "CmdRecoverBattery";
        State.CmdRecoverBattery(this);
        transition_ = "";
    }

    /// <summary>
    /// Only Ready overrides CmdSchedule. It starts an analysis when the battery is valid and
    /// otherwise drops the command.
    /// </summary>
    public void
    CmdSchedule()
    {
        transition_ = "CmdSchedule";
        State.CmdSchedule(this);
        transition_ = "";
    }

    /// <summary>
    /// WorkingAnalysis and WorkingBlockingAction handle battery removal by moving to NoBattery.
    /// While a sub-map is pushed, a sub-map state is current and drops this event. It only takes
    /// effect when a Working state is current, for example after AnalysisComplete pops and raises
    /// it itself.
    /// </summary>
    public void
    EvtBatteryRemoved()
    {
        transition_ = "EvtBatteryRemoved";
        State.EvtBatteryRemoved(this);
        transition_ = "";
    }

    /// <summary>
    /// Handled only by the two InitializingCharger states, in the delay-before-charge map and in
    /// the charging map. In both, the owner's Restoring flag decides between starting to charge and
    /// finishing a restore.
    /// </summary>
    public void
    EvtChargerInitialized()
    {
        transition_ = "EvtChargerInitialized";
        State.EvtChargerInitialized(this);
        transition_ = "";
    }

    /// <summary>
    /// The data object is passed through unchanged. Every group default routes IIdleData to
    /// UpdateIdleData and drops other types. Both Charging states send any data to
    /// UpdateChargeData, and FsmDischarging.Discharging sends IDischargerData to
    /// UpdateDischargeData.
    /// </summary>
    public void
    EvtDataRcv(IPoolable data)
    {
        transition_ = "EvtDataRcv";
        State.EvtDataRcv(this, data);
        transition_ = "";
    }

    /// <summary>
    /// Handled only by FsmDischarging.InitializingDischarger, in the same way as charger
    /// initialisation.
    /// </summary>
    public void
    EvtDischargerInitialized()
    {
        transition_ = "EvtDischargerInitialized";
        State.EvtDischargerInitialized(this);
        transition_ = "";
    }

    /// <summary>
    /// Raised by the BMS readout map when it pops after a readout error or timeout, and possibly
    /// from outside. TestBMSAvailable and the ReadingBMSAtBegin and ReadingBMSAtEnd states of the
    /// delay, discharging and charging maps handle it. Other states drop it.
    /// </summary>
    public void
    EvtError()
    {
        transition_ = "EvtError";
        State.EvtError(this);
        transition_ = "";
    }

    /// <summary>
    /// Most transitions are polled here: each heartbeat re-reads the owner's flags and either moves
    /// one state on or leaves the state as it is. A pop followed by context.EvtHeartbeat lets
    /// several parents advance within one external heartbeat.
    /// </summary>
    public void
    EvtHeartbeat()
    {
        transition_ = "EvtHeartbeat";
        State.EvtHeartbeat(this);
        transition_ = "";
    }

    /// <summary>
    /// Raised by an InitializingCharger or InitializingDischarger state after it pops during a
    /// restore. The parked Charging or Discharging state underneath handles it by clearing
    /// Restoring and applying the blackout.
    /// </summary>
    public void
    EvtRestoreComplete()
    {
        transition_ = "EvtRestoreComplete";
        State.EvtRestoreComplete(this);
        transition_ = "";
    }

    /// <summary>
    /// Both Charging states and FsmDischarging.Discharging push a wait-for-restore state on top of
    /// themselves. TestingBattery, StoppingDevice, SyncDatabase and GenerateReport re-enter
    /// themselves. The charging map's recovery states end the map when BatteryRecovery is set.
    /// Several discharging states ignore the event explicitly.
    /// </summary>
    public void
    EvtRestoreRequired()
    {
        transition_ = "EvtRestoreRequired";
        State.EvtRestoreRequired(this);
        transition_ = "";
    }

    /// <summary>
    /// NoBattery starts battery recovery and Ready asks the owner for an analysis start. The
    /// Working states return to Ready. AnalysisComplete and Error pop and raise the button again on
    /// WorkingAnalysis.
    /// </summary>
    public void
    EvtSlotButton()
    {
        transition_ = "EvtSlotButton";
        State.EvtSlotButton(this);
        transition_ = "";
    }

    /// <summary>
    /// Handled in the delay, discharging and charging maps. The owner records the timeout and the
    /// map pops back to its parent, after the device has been disabled where the state drives one.
    /// Other states drop it.
    /// </summary>
    public void
    EvtStateMapTimeout()
    {
        transition_ = "EvtStateMapTimeout";
        State.EvtStateMapTimeout(this);
        transition_ = "";
    }

    /// <summary>
    /// Relies on _States holding each singleton at the position equal to its id; for example
    /// valueOf(13) returns FsmAnalyzing.TestingBattery. The group Default states carry id -1 and
    /// are not in the array, so -1 throws IndexOutOfRangeException.
    /// </summary>
    public AJalmetecChannelFsmState
    valueOf(int stateId)
    {
        return _States[stateId];
    }

    /// <summary>
    /// Writes stackSize, then the id of each stacked state under stackIndex0, stackIndex1 and so on
    /// in the order the stack enumerates, then the current state id under state. Example: two
    /// stacked states with ids 5 and 13 and current id 54 give stackSize 2, two stackIndex keys and
    /// state 54. state_ has to be set when this runs: while a handler has the state cleared,
    /// state_.Id would throw NullReferenceException.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void
    GetObjectData(
        SerializationInfo info, 
        StreamingContext context)
    {
        // stateStack_ may be null; then size stays 0 and no stackIndex keys are written. The
        // deserializing constructor then skips its loop.
        int size = 0;
        if (stateStack_ != null)
            size = stateStack_.Count;

        info.
        AddValue("stackSize", size);

        if (size > 0)
        {
            int i = 0;
            string buffer;

            // Every PushState call here passes one of this class's state singletons, which is what
            // makes the cast of each stacked entry hold.
            foreach (AJalmetecChannelFsmState stackState in stateStack_)
            {
                buffer = "stackIndex" + i.ToString();
                info.AddValue(buffer, stackState.Id);
                ++i;
            }
        }

        // Only the id is stored. The state objects are static and are looked up again through
        // _States when read back.
        info.
        AddValue("state", state_.Id);
    }

    //---------------------------------------------------------------
    // Member data.
    //---------------------------------------------------------------

    [NonSerialized]
    private AJalmetecChannelFsm _owner;
    /// <summary>
    /// Maps each id to its singleton for valueOf and the deserializing constructor. The order has
    /// to match the ids given to the state constructors: 0 to 6 battery slot, 7 and 8 blocking
    /// action, 9 to 18 analyzing, 19 to 25 measurement, 26 to 35 delay before charge, 36 to 43
    /// discharging, 44 to 52 charging, 53 to 56 BMS readout. A new state needs the next free id, an
    /// entry appended at that position, and a larger array size than 57.
    /// </summary>
    [NonSerialized]
    private static AJalmetecChannelFsmState[] _States = new AJalmetecChannelFsmState[57]
    {
        FsmBatterySlot.StartStateProcess, FsmBatterySlot.Initialize, FsmBatterySlot.GroupIncomplete, FsmBatterySlot.NoBattery, FsmBatterySlot.Ready, FsmBatterySlot.WorkingAnalysis, FsmBatterySlot.WorkingBlockingAction, 
        FsmBlockingAction.Initialize, FsmBlockingAction.Execute, FsmAnalyzing.Starting, FsmAnalyzing.TestBMSAvailable, FsmAnalyzing.StartingAnalysis, FsmAnalyzing.StartingMeasurement, FsmAnalyzing.TestingBattery, FsmAnalyzing.StoppingDevice, FsmAnalyzing.SyncDatabase, FsmAnalyzing.GenerateReport, FsmAnalyzing.AnalysisComplete, FsmAnalyzing.Error, FsmMeasurement.StartMeasurement, FsmMeasurement.DelayingBeforePrecharge, FsmMeasurement.PreCharging, FsmMeasurement.Discharging, FsmMeasurement.DelayingBeforeRecharge, FsmMeasurement.ReCharging, FsmMeasurement.BMSEventLog, FsmDelayBeforeCharge.EnterMap, FsmDelayBeforeCharge.StartingCharger, FsmDelayBeforeCharge.ReadingBMSAtBegin, FsmDelayBeforeCharge.CoolingDown, FsmDelayBeforeCharge.ReadingBMSAtEnd, FsmDelayBeforeCharge.WaitForChargerRestore, FsmDelayBeforeCharge.WaitingForCharger, FsmDelayBeforeCharge.InitializingCharger, FsmDelayBeforeCharge.Charging, FsmDelayBeforeCharge.WaitForChargerPoweroff, FsmDischarging.StartingDischarger, FsmDischarging.ReadingBMSAtBegin, FsmDischarging.WaitForDischargerRestore, FsmDischarging.WaitingForDischarger, FsmDischarging.InitializingDischarger, FsmDischarging.Discharging, FsmDischarging.StopDischarging, FsmDischarging.ReadingBMSAtEnd, 
        FsmCharging.StartingBatteryRecovery, FsmCharging.StartingCharger, FsmCharging.WaitForChargerRestore, FsmCharging.ReadingBMSAtBegin, FsmCharging.WaitingForCharger, FsmCharging.InitializingCharger, FsmCharging.Charging, FsmCharging.StopCharging, FsmCharging.ReadingBMSAtEnd, FsmBMSReadout.StartingBMSReadout, FsmBMSReadout.ReadingBMS, FsmBMSReadout.StartingBMSLogReadout, FsmBMSReadout.ReadingBMSLog
    };

    //===============================================================
    // Public properties.
    //===============================================================

    public AJalmetecChannelFsmState
    State
    {
        // Every handler reads the current state through this getter. Between ClearState and the
        // restore in the finally blocks no state is set, so code that runs inside such an action
        // and dispatches an event to this context gets StateUndefinedException.
        get
        {
            if (state_ == null)
            {
                throw (new statemap.StateUndefinedException());
            }

            // The cast holds because the context is only ever given AJalmetecChannelFsmState
            // instances.
            return ((AJalmetecChannelFsmState)state_);
        }

        set
        {
            // SetState only swaps the current state. No Exit or Entry runs here, so every
            // transition calls them explicitly around the assignment.
            SetState(value);
        }
    }

    /// <summary>
    /// Writable so that a context read back from a stream, which has no owner, can be attached to
    /// its channel again.
    /// </summary>
    public AJalmetecChannelFsm
    Owner
    {
        // No null check: a missing owner shows up as NullReferenceException inside the first
        // handler that uses it.
        get {return (_owner);}

        set {_owner = value;}
    }

    //===============================================================
    // Nested types.
    //===============================================================

    abstract public class AJalmetecChannelFsmState : statemap.State
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        AJalmetecChannelFsmState(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Entry and Exit do nothing unless a state overrides them. A transition runs Exit of the
        /// old state, assigns the new one, then runs its Entry. A push runs only the pushed state's
        /// Entry, and the parked state gets no Exit.
        /// </summary>
        protected internal virtual void
        Entry(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Exit runs only on explicit transitions and before pops. A parent restored by PopState
        /// does not get its Entry again, so entry work such as timeouts or GUI states is not
        /// repeated when a sub-map returns.
        /// </summary>
        protected internal virtual void
        Exit(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Every event handler defaults to Default, so a state reacts only to the events it
        /// overrides, or to those its group default overrides.
        /// </summary>
        protected internal virtual void
        Abort(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        CmdBlockingAction(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        CmdRecoverBattery(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        CmdSchedule(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtBatteryRemoved(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtChargerInitialized(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtDataRcv(JalmetecFsmContext context, IPoolable data)
        {Default(context);}

        protected internal virtual void
        EvtDischargerInitialized(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtError(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtHeartbeat(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtRestoreComplete(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtRestoreRequired(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtSlotButton(JalmetecFsmContext context)
        {Default(context);}

        protected internal virtual void
        EvtStateMapTimeout(JalmetecFsmContext context)
        {Default(context);}


        /// <summary>
        /// This would throw TransitionUndefinedException with the state name and the name
        /// GetTransition returns. Each of the eight group defaults overrides it with an empty body,
        /// so any event a state does not handle is silently dropped throughout this machine.
        /// </summary>
        protected internal virtual void
        Default(JalmetecFsmContext context)
        {
            throw
                (new statemap.TransitionUndefinedException(
                     "State: " + 
                     context.State.Name +
                     ", Transition: " + 
                     context.GetTransition()));
        }
    }

    /// <summary>
    /// Holds the outermost battery-slot map, ids 0 to 6. The Working states sit at the bottom of
    /// the stack while an analysis, a recovery or a blocking action runs in a pushed sub-map.
    /// </summary>
    internal abstract class FsmBatterySlot
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmBatterySlot()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_StartStateProcess
                StartStateProcess = 
                       new FsmBatterySlot_Default.FsmBatterySlot_StartStateProcess
                          ("FsmBatterySlot.StartStateProcess", 0);

        /// <summary>
        /// Initialize calls StateMachineInitializing on entry and waits for the owner's
        /// IsInitialized before moving on to GroupIncomplete.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_Initialize
                Initialize = 
                       new FsmBatterySlot_Default.FsmBatterySlot_Initialize
                          ("FsmBatterySlot.Initialize", 1);

        /// <summary>
        /// GroupIncomplete offers no commands and waits until the charger and the discharger are
        /// both present.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_GroupIncomplete
                GroupIncomplete = 
                       new FsmBatterySlot_Default.FsmBatterySlot_GroupIncomplete
                          ("FsmBatterySlot.GroupIncomplete", 2);

        /// <summary>
        /// NoBattery is the idle state with both devices present but no valid battery; it offers
        /// recovery and blocking action.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_NoBattery
                NoBattery = 
                       new FsmBatterySlot_Default.FsmBatterySlot_NoBattery
                          ("FsmBatterySlot.NoBattery", 3);

        /// <summary>
        /// Ready is the idle state with a present and valid battery; it offers recovery, analysis
        /// and, with a free discharger, blocking action.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_Ready
                Ready = 
                       new FsmBatterySlot_Default.FsmBatterySlot_Ready
                          ("FsmBatterySlot.Ready", 4);

        /// <summary>
        /// WorkingAnalysis is parked under the analysis and recovery maps. NoBattery also uses it
        /// under a blocking action.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_WorkingAnalysis
                WorkingAnalysis = 
                       new FsmBatterySlot_Default.FsmBatterySlot_WorkingAnalysis
                          ("FsmBatterySlot.WorkingAnalysis", 5);

        /// <summary>
        /// WorkingBlockingAction is parked under the blocking-action map when Ready starts one.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBatterySlot_Default.FsmBatterySlot_WorkingBlockingAction
                WorkingBlockingAction = 
                       new FsmBatterySlot_Default.FsmBatterySlot_WorkingBlockingAction
                          ("FsmBatterySlot.WorkingBlockingAction", 6);

        /// <summary>
        /// Its id of -1 keeps this instance out of _States and out of serialized streams.
        /// </summary>
        [NonSerialized]
        private readonly static FsmBatterySlot_Default
                Default =
                       new FsmBatterySlot_Default
                          ("FsmBatterySlot.Default", -1);
    }

    /// <summary>
    /// Shared handlers for every battery-slot state: idle-data updates, a heartbeat fallback that
    /// drops to GroupIncomplete whenever the charger or the discharger is missing, and an empty
    /// Default. Substates call base.EvtHeartbeat for the cases they do not handle themselves, which
    /// is how Ready and NoBattery reach GroupIncomplete.
    /// </summary>
    internal class FsmBatterySlot_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmBatterySlot_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Consumes only IIdleData; any other type goes to Default and is dropped. The state stays
        /// the same throughout, and no Exit or Entry runs.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            // After the type test, the as cast in the update call cannot yield null.
            if (data is IIdleData)
            {
                // The current state is saved, cleared for the update and put back in finally. If
                // UpdateIdleData throws, the same state is still current and the exception
                // propagates.
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Reached through base.EvtHeartbeat when a substate's own conditions did not apply.
        /// Example: in Ready with a valid battery but no charger, Ready's second check fails and
        /// this handler runs. It calls Ready's empty Exit, offers no commands and enters
        /// GroupIncomplete.
        /// </summary>
        protected internal override void
        EvtHeartbeat(
            JalmetecFsmContext context)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            //-----------------------------------------------------------
            // Handle all states that use the GroupIncomplete transaction
            //-----------------------------------------------------------
            #region GroupIncomplete -> Initialize
            if (fsm.IsChargerPresent == false ||
                fsm.IsDischargerPresent == false)
            {
                // Exit runs before the command set is emptied. GroupIncomplete is entered in
                // finally, so the slot lands there even if DoChangeCommandPossibilities throws.
                context.State.Exit(context);

                context.ClearState();
                try
                {
                    fsm.DoChangeCommandPossibilities
                        (JalmetecFsmCommands.None);
                }
                finally
                {
                    context.State = JalmetecFsmContext.FsmBatterySlot.GroupIncomplete;

                    // GroupIncomplete's Entry sends its GUI state and an empty command set again,
                    // right after the one sent above.
                    context.State.Entry(context);
                }
            }
            else
            {
                // With both devices present, base leads to Default and the heartbeat is dropped,
                // leaving the substate as it was.
                base.EvtHeartbeat(context);
            }
            #endregion
        }

        /// <summary>
        /// Empty, so a battery-slot state ignores any event it has no handler for instead of
        /// throwing.
        /// </summary>
        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Start state handed to the base constructor; it has no Entry or Exit of its own.
        /// </summary>
        internal class
        FsmBatterySlot_StartStateProcess : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_StartStateProcess(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The first heartbeat always moves to Initialize, without any checks.
            /// StartStateProcess's Exit and Initialize's Entry both run in that call.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                #region StartStateProcess -> Initialize
                context.State.Exit(context);
                context.State = JalmetecFsmContext.FsmBatterySlot.Initialize;
                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmBatterySlot_Initialize : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_Initialize(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows the init GUI state, offers no commands and asks the owner to start
            /// initialising. Later heartbeats poll IsInitialized.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.Init);

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.None);

                fsm.StateMachineInitializing();
            }

            /// <summary>
            /// Once IsInitialized is true the slot goes to GroupIncomplete even when both devices
            /// are present. GroupIncomplete's heartbeat moves on to NoBattery, so an initialised
            /// channel needs one more heartbeat to reach NoBattery.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region Initialize -> GroupIncomplete
                if (fsm.IsInitialized == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.GroupIncomplete;

                    context.State.Entry(context);
                }
                else
                {
                    // While the channel is not initialised and a device is missing, the init GUI
                    // state and the empty command set are sent again on every heartbeat. The state
                    // stays Initialize and does not fall back to GroupIncomplete.
                    if (fsm.IsChargerPresent == false ||
                        fsm.IsDischargerPresent == false)
                    {
                        AJalmetecChannelFsmState saveState =
                            context.State;

                        // The state is cleared only for the two owner calls and put back in
                        // finally, so Initialize stays current with no Exit or Entry.
                        context.ClearState();
                        try
                        {
                            fsm.DoGuiStateChanged
                                (GuiBatteryState.Init);

                            fsm.DoChangeCommandPossibilities
                                (JalmetecFsmCommands.None);
                        }
                        finally
                        {
                            context.State = saveState;
                        }
                    }
                    else
                    {
                        // Not initialised but both devices present: the group fallback sees both
                        // devices and drops the event, so Initialize keeps waiting.
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// The state for a channel whose charger or discharger is missing. Every battery-slot state
        /// except the Working ones can fall into it through the group heartbeat.
        /// </summary>
        internal class
        FsmBatterySlot_GroupIncomplete : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_GroupIncomplete(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Tells the GUI the group is incomplete and withdraws every command until both devices
            /// return.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.GroupIncomplete);

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.None);
            }

            /// <summary>
            /// Both devices present is the only way out, and it leads to NoBattery. Battery
            /// presence is not checked here, so a channel with a valid battery passes through
            /// NoBattery and reaches Ready on the following heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the GroupIncomplete transaction
                //-----------------------------------------------------------
                #region GroupIncomplete -> NoBattery
                if (fsm.IsChargerPresent == true &&
                    fsm.IsDischargerPresent == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                    context.State.Entry(context);
                }
                else
                {
                    if (fsm.IsChargerPresent == false ||
                        fsm.IsDischargerPresent == false)
                    {
                        AJalmetecChannelFsmState saveState =
                            context.State;

                        // The GUI state and empty command set are re-sent on every heartbeat while
                        // a device is missing, with GroupIncomplete restored in finally.
                        context.ClearState();
                        try
                        {
                            fsm.DoGuiStateChanged
                                (GuiBatteryState.GroupIncomplete);

                            fsm.DoChangeCommandPossibilities
                                (JalmetecFsmCommands.None);
                        }
                        finally
                        {
                            context.State = saveState;
                        }
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Idle with no usable battery. It is left for Ready when a battery is detected, for
        /// GroupIncomplete when a device is lost, or for a Working state on a command or the slot
        /// button.
        /// </summary>
        internal class
        FsmBatterySlot_NoBattery : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_NoBattery(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Offers recovery and blocking action but not analysis; Ready adds analysis once a
            /// valid battery is seen.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.NoBattery);

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.CanStartRecovery |
                     JalmetecFsmCommands.CanStartBlockingAction);
            }

            /// <summary>
            /// Enters WorkingAnalysis, not WorkingBlockingAction as Ready does, and pushes
            /// FsmBlockingAction.Initialize on top. WorkingAnalysis's Entry limits the commands to
            /// CanStop before Initialize's Entry shows the blocking-action GUI state. When the
            /// blocking action pops, WorkingAnalysis moves to Ready or NoBattery, and its Exit
            /// clears stop, error, analysis data and parameters.
            /// </summary>
            protected internal override void
            CmdBlockingAction(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region NoDevice -> WorkingAnalysis
                context.State.Exit(context);
                // WorkingAnalysis has to be current before PushState so that it, and not
                // NoBattery, is parked on the stack.
                context.State = JalmetecFsmContext.FsmBatterySlot.WorkingAnalysis;
                context.State.Entry(context);

                context.PushState(JalmetecFsmContext.FsmBlockingAction.Initialize);
                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// NoBattery's Exit is empty, so _PrepareBatteryRecovery is the first thing run, with
            /// the state cleared. The finally block enters WorkingAnalysis and pushes
            /// StartingBatteryRecovery even if the preparation throws, so the exception surfaces
            /// with the recovery map already active.
            /// </summary>
            protected internal override void
            CmdRecoverBattery(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region NoDevice -> WorkingAnalysis
                context.State.Exit(context);

                context.ClearState();
                try
                {
                    // Called with no current state, so any event the owner dispatches from inside
                    // this call would hit StateUndefinedException.
                    fsm._PrepareBatteryRecovery();
                }
                finally
                {
                    context.State = JalmetecFsmContext.FsmBatterySlot.WorkingAnalysis;
                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingBatteryRecovery);
                    // StartingBatteryRecovery's Entry sets BatteryRecovery on the owner. That flag
                    // later makes a restore request end the recovery instead of waiting for the
                    // devices.
                    context.State.Entry(context);
                }
                #endregion
            }

            /// <summary>
            /// A present and valid battery moves to Ready. Otherwise, with both devices present,
            /// the NoBattery GUI state and commands are re-sent each heartbeat. With a device
            /// missing, the group handler moves to GroupIncomplete.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the NotReady transition
                //-----------------------------------------------------------
                #region NotReady -> Ready
                if (fsm.IsBatteryPresent == true &&
                    fsm.IsBatteryValid == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                    // Ready's Entry also runs the device license check, which happens on every
                    // arrival in Ready.
                    context.State.Entry(context);
                }
                else
                {
                    if (fsm.IsChargerPresent == true &&
                        fsm.IsDischargerPresent == true)
                    {
                        AJalmetecChannelFsmState saveState =
                            context.State;

                        context.ClearState();
                        try
                        {
                            fsm.DoGuiStateChanged
                                (GuiBatteryState.NoBattery);

                            fsm.DoChangeCommandPossibilities
                                (JalmetecFsmCommands.CanStartRecovery |
                                 JalmetecFsmCommands.CanStartBlockingAction);
                        }
                        finally
                        {
                            context.State = saveState;
                        }
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// The slot button in NoBattery starts battery recovery with exactly the steps of
            /// CmdRecoverBattery: prepare with the state cleared, enter WorkingAnalysis, push
            /// StartingBatteryRecovery.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region NoDevice -> WorkingAnalysis
                AJalmetecChannelFsm fsm = context.Owner;

                context.State.Exit(context);

                context.ClearState();
                try
                {
                    // As in CmdRecoverBattery, the preparation runs after NoBattery's Exit and
                    // with no current state.
                    fsm._PrepareBatteryRecovery();
                }
                finally
                {
                    context.State = JalmetecFsmContext.FsmBatterySlot.WorkingAnalysis;
                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingBatteryRecovery);
                    context.State.Entry(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Idle with a valid battery and both devices present; the only battery-slot state from
        /// which an analysis can be scheduled.
        /// </summary>
        internal class
        FsmBatterySlot_Ready : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_Ready(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows ReadyForAnalysis, offers commands, then runs the license check.
            /// CanStartBlockingAction is included only while IsDischargerFree. Example: with a busy
            /// discharger the set is CanStartRecovery and CanStartAnalysis only.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.ReadyForAnalysis);

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.CanStartRecovery |
                     JalmetecFsmCommands.CanStartAnalysis |
                     (fsm.IsDischargerFree ? JalmetecFsmCommands.CanStartBlockingAction
                                           : JalmetecFsmCommands.None));

                // The license check runs only on entry. The heartbeat refresh below repeats the
                // command set but not this check.
                fsm.DoDeviceLicenseCheck();
            }

            /// <summary>
            /// IsBatteryValid is checked at the moment of the command. If the battery became
            /// invalid since the last heartbeat, the command reaches Default and is dropped, and
            /// the next heartbeat moves to NoBattery.
            /// </summary>
            protected internal override void
            CmdBlockingAction(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                if (fsm.IsBatteryValid)
                {
                    //-----------------------------------------------------------
                    // Handle all states that use the Ready transition
                    //-----------------------------------------------------------
                    #region Ready -> WorkingBlockingAction
                    context.State.Exit(context);
                    context.State = JalmetecFsmContext.FsmBatterySlot.WorkingBlockingAction;
                    context.State.Entry(context);

                    // WorkingBlockingAction is parked under FsmBlockingAction.Initialize. When
                    // Execute pops it sends EvtHeartbeat, which WorkingBlockingAction turns into
                    // Ready or NoBattery.
                    context.PushState
                        (JalmetecFsmContext.FsmBlockingAction.Initialize);
                    context.State.Entry(context);
                    #endregion
                }
                else
                {
                    base.CmdBlockingAction(context);
                }
            }

            /// <summary>
            /// Same recovery start as in NoBattery. Ready's Exit is empty, so only
            /// _PrepareBatteryRecovery runs between leaving Ready and entering WorkingAnalysis, and
            /// it does not check IsBatteryValid.
            /// </summary>
            protected internal override void
            CmdRecoverBattery(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region NoDevice -> WorkingAnalysis
                context.State.Exit(context);

                context.ClearState();
                try
                {
                    fsm._PrepareBatteryRecovery();
                }
                finally
                {
                    context.State = JalmetecFsmContext.FsmBatterySlot.WorkingAnalysis;
                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingBatteryRecovery);
                    context.State.Entry(context);
                }
                #endregion
            }

            /// <summary>
            /// Starts an analysis when the battery is valid: WorkingAnalysis is entered, which
            /// limits commands to CanStop, and FsmAnalyzing.Starting is pushed. Starting has no
            /// Entry, so the next heartbeat chooses between the BMS test and the analysis start.
            /// </summary>
            protected internal override void
            CmdSchedule(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                if (fsm.IsBatteryValid)
                {
                    //-----------------------------------------------------------
                    // Handle all states that use the Ready transition
                    //-----------------------------------------------------------
                    #region Ready -> WorkingAnalysis
                    context.State.Exit(context);
                    context.State = JalmetecFsmContext.FsmBatterySlot.WorkingAnalysis;
                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmAnalyzing.Starting);
                    context.State.Entry(context);
                    #endregion
                }
                else
                {
                    // With an invalid battery the schedule request goes to Default and is dropped.
                    base.CmdSchedule(context);
                }
            }

            /// <summary>
            /// Leaving takes priority over refreshing: a missing or invalid battery goes to
            /// NoBattery before device presence is checked. Example: if the battery and the charger
            /// vanish together, the slot goes to NoBattery on this heartbeat and reaches
            /// GroupIncomplete on the next one.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Ready transition
                //-----------------------------------------------------------
                #region Ready -> NoDevice
                if (fsm.IsBatteryPresent == false ||
                    fsm.IsBatteryValid == false)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                    context.State.Entry(context);
                }
                else
                {
                    // With everything present the GUI state and commands are re-sent each
                    // heartbeat, so a change in IsDischargerFree shows up in the offered commands
                    // without a transition.
                    if (fsm.IsChargerPresent == true &&
                        fsm.IsDischargerPresent == true)
                    {
                        AJalmetecChannelFsmState saveState =
                            context.State;

                        context.ClearState();
                        try
                        {
                            fsm.DoGuiStateChanged
                                (GuiBatteryState.ReadyForAnalysis);

                            fsm.DoChangeCommandPossibilities
                                (JalmetecFsmCommands.CanStartRecovery |
                                 JalmetecFsmCommands.CanStartAnalysis |
                                 (fsm.IsDischargerFree ? JalmetecFsmCommands.CanStartBlockingAction
                                                       : JalmetecFsmCommands.None));
                        }
                        finally
                        {
                            context.State = saveState;
                        }
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// The owner is only asked to request an analysis start, with the state cleared and put
            /// back around the call. Ready stays current and no transition happens here.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Ready transition
                //-----------------------------------------------------------
                #region Ready -> FsmAnalyzing.Starting
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState =
                    context.State;

                context.ClearState();
                try
                {
                    fsm.RequestingAnalysisStart();
                }
                finally
                {
                    context.State = saveState;
                }
                #endregion
            }
        }

        /// <summary>
        /// Parked at the bottom of the stack while an analysis, recovery or blocking-action map
        /// runs. It handles the EvtHeartbeat, Abort, EvtBatteryRemoved or EvtSlotButton that those
        /// maps raise after popping, and each of these handlers leaves for Ready or NoBattery.
        /// </summary>
        internal class
        FsmBatterySlot_WorkingAnalysis : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_WorkingAnalysis(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// CanStop is the only command offered while work runs.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.CanStop);
            }

            /// <summary>
            /// Runs on every way out, clearing stop and error flags, analysis data and parameters,
            /// so the next Ready or NoBattery starts without leftovers from the run.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ClearStopFlag();
                fsm.ClearErrorFlag();
                fsm.ClearAnalysisData();
                fsm.ClearAnalysisParameters();
            }

            /// <summary>
            /// Reached when a sub-map pops and forwards Abort, for example from AnalysisComplete,
            /// Error or the BMS test. A present and valid battery goes to Ready, anything else to
            /// NoBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingAnalysis -> Ready
                if (fsm.IsBatteryPresent == true &&
                    fsm.IsBatteryValid == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingAnalysis -> NoDevice
                else
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                    context.State.Entry(context);
                }
                #endregion
            }

            /// <summary>
            /// AnalysisComplete raises this after popping, once the battery is gone and no operator
            /// action or auto-close block is pending.
            /// </summary>
            protected internal override void
            EvtBatteryRemoved(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingAnalysis -> NoDevice
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// Receives the heartbeat sent after a pop, for example when BlockingAction.Execute,
            /// the recovery map or the readout of an aborted recovery finish. Between them the two
            /// conditions cover every combination of IsBatteryPresent and IsBatteryValid.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WorkingAnalysis transition
                //-----------------------------------------------------------
                #region WorkingAnalysis -> Ready
                if (fsm.IsBatteryPresent == true &&
                    fsm.IsBatteryValid == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WorkingAnalysis transition
                //-----------------------------------------------------------
                #region WorkingAnalysis -> NoBattery
                else
                {
                    if (fsm.IsBatteryPresent == false ||
                        fsm.IsBatteryValid == false)
                    {
                        context.State.Exit(context);

                        context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                        context.State.Entry(context);
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Raised again by AnalysisComplete and Error after they pop. Exit clears the analysis
            /// state and Ready is entered, whose Entry offers analysis again and runs the license
            /// check.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingAnalysis -> Ready
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                context.State.Entry(context);
                #endregion
            }
        }

        /// <summary>
        /// The blocking-action counterpart of WorkingAnalysis, entered from Ready when the battery
        /// is valid.
        /// </summary>
        internal class
        FsmBatterySlot_WorkingBlockingAction : FsmBatterySlot_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBatterySlot_WorkingBlockingAction(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// As in WorkingAnalysis, only CanStop is offered while the blocking action runs.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoChangeCommandPossibilities
                    (JalmetecFsmCommands.CanStop);
            }

            /// <summary>
            /// Unlike WorkingAnalysis, this Exit leaves analysis data alone and clears only the
            /// stop and error flags and the analysis parameters.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ClearStopFlag();
                fsm.ClearErrorFlag();
                fsm.ClearAnalysisParameters ();
            }

            /// <summary>
            /// Reached when the blocking-action map pops and forwards Abort; the target is Ready or
            /// NoBattery depending on the battery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> Ready
                if (fsm.IsBatteryPresent == true &&
                    fsm.IsBatteryValid == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> NoDevice
                else
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                    context.State.Entry(context);
                }
                #endregion
            }

            /// <summary>
            /// The blocking-action states drop EvtBatteryRemoved, so battery removal only acts here
            /// while WorkingBlockingAction itself is current.
            /// </summary>
            protected internal override void
            EvtBatteryRemoved(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> NoDevice
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// Handles the heartbeat that Execute sends after popping, choosing Ready or NoBattery
            /// from the battery flags.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> Ready
                if (fsm.IsBatteryPresent == true &&
                    fsm.IsBatteryValid == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> NoBattery
                else
                {
                    if (fsm.IsBatteryPresent == false ||
                        fsm.IsBatteryValid == false)
                    {
                        context.State.Exit(context);

                        context.State = JalmetecFsmContext.FsmBatterySlot.NoBattery;

                        context.State.Entry(context);
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// As with battery removal, the button only acts here when no blocking-action state is
            /// above WorkingBlockingAction.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the FsmBatterySlot transaction
                //-----------------------------------------------------------
                #region WorkingBlockingAction -> Ready
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmBatterySlot.Ready;

                context.State.Entry(context);
                #endregion
            }
        }
    }

    /// <summary>
    /// Two-step sub-map, ids 7 and 8, pushed from NoBattery or Ready. Initialize starts the owner's
    /// blocking action, and Execute waits for it to finish before popping back to the Working
    /// state.
    /// </summary>
    internal abstract class FsmBlockingAction
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmBlockingAction()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmBlockingAction_Default.FsmBlockingAction_Initialize
                Initialize = 
                       new FsmBlockingAction_Default.FsmBlockingAction_Initialize
                          ("FsmBlockingAction.Initialize", 7);

        /// <summary>
        /// Execute stays current while the owner's blocking action runs and is left only through
        /// Abort or completion.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBlockingAction_Default.FsmBlockingAction_Execute
                Execute = 
                       new FsmBlockingAction_Default.FsmBlockingAction_Execute
                          ("FsmBlockingAction.Execute", 8);

        [NonSerialized]
        private readonly static FsmBlockingAction_Default
                Default =
                       new FsmBlockingAction_Default
                          ("FsmBlockingAction.Default", -1);
    }


    /// <summary>
    /// Group defaults for the blocking-action map: idle data is consumed, everything else not
    /// overridden is dropped.
    /// </summary>
    internal class FsmBlockingAction_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmBlockingAction_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Same internal action as in the other maps: UpdateIdleData runs with the state cleared,
        /// and the state is put back in finally.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Empty, so blocking-action states drop every event they do not override, including
        /// commands and battery removal.
        /// </summary>
        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// First step of the blocking action; its Entry only sets the GUI state, and the action
        /// itself is started by the heartbeat.
        /// </summary>
        internal class
        FsmBlockingAction_Initialize : FsmBlockingAction_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBlockingAction_Initialize(
                string name,
                int id) : base (name, id)
            {
            }

            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                // Shows the blocking-action GUI state as soon as the map is pushed.
                fsm.DoGuiStateChanged(GuiBatteryState.BlockingAction);
            }

            /// <summary>
            /// Initialize has no Exit, so this pops straight back to the Working state and raises
            /// Abort there. That moves the slot to Ready or NoBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region Initialize -> Default
                context.State.Exit(context);

                context.PopState();

                context.Abort();
                #endregion
            }

            /// <summary>
            /// StartingBlockingAction is called only while IsBlockingActionStarted is false,
            /// because the &amp;&amp; stops at the first false operand. It is retried on each
            /// heartbeat until it returns true. If the action already counts as started, the state
            /// stays in Initialize without calling it.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region Initialize -> Executing
                if (fsm.IsBlockingActionStarted == false &&
                    fsm.StartingBlockingAction () == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmBlockingAction.Execute;

                    context.State.Entry(context);
                }
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the owner to report the blocking action finished and stopped.
        /// </summary>
        internal class
        FsmBlockingAction_Execute : FsmBlockingAction_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBlockingAction_Execute(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Same abort path as Initialize: pop and raise Abort on the Working state.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Execute transition
                //-----------------------------------------------------------
                #region Execute -> Default
                context.State.Exit(context);

                context.PopState();

                context.Abort();
                #endregion
            }

            /// <summary>
            /// All three must hold: started, finished, and StoppingBlockingAction returning true.
            /// The stop call is made only when the first two hold and is retried every heartbeat
            /// until it succeeds. Then the map pops and sends EvtHeartbeat, so the parked Working
            /// state moves to Ready or NoBattery in the same call.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Executing transition
                //-----------------------------------------------------------
                #region Execute -> FinishBlockingAction
                if (fsm.IsBlockingActionStarted == true &&
                    fsm.IsBlockingActionFinished == true &&
                    fsm.StoppingBlockingAction () == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Analysis sub-map, ids 9 to 18, pushed on WorkingAnalysis by CmdSchedule. It optionally tests
    /// the BMS, starts the analysis, runs measurement cycles through the FsmMeasurement map, stops
    /// the device, syncs the database and writes a report. It then loops for another cycle or ends
    /// in AnalysisComplete or Error, where it waits for the slot button, a stop or battery removal.
    /// </summary>
    internal abstract class FsmAnalyzing
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmAnalyzing()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_Starting
                Starting = 
                       new FsmAnalyzing_Default.FsmAnalyzing_Starting
                          ("FsmAnalyzing.Starting", 9);

        /// <summary>
        /// TestBMSAvailable is parked under a BMS readout and decides from its outcome whether the
        /// analysis starts.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_TestBMSAvailable
                TestBMSAvailable = 
                       new FsmAnalyzing_Default.FsmAnalyzing_TestBMSAvailable
                          ("FsmAnalyzing.TestBMSAvailable", 10);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_StartingAnalysis
                StartingAnalysis = 
                       new FsmAnalyzing_Default.FsmAnalyzing_StartingAnalysis
                          ("FsmAnalyzing.StartingAnalysis", 11);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_StartingMeasurement
                StartingMeasurement = 
                       new FsmAnalyzing_Default.FsmAnalyzing_StartingMeasurement
                          ("FsmAnalyzing.StartingMeasurement", 12);

        /// <summary>
        /// TestingBattery is parked under the measurement map for the length of one cycle.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_TestingBattery
                TestingBattery = 
                       new FsmAnalyzing_Default.FsmAnalyzing_TestingBattery
                          ("FsmAnalyzing.TestingBattery", 13);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_StoppingDevice
                StoppingDevice = 
                       new FsmAnalyzing_Default.FsmAnalyzing_StoppingDevice
                          ("FsmAnalyzing.StoppingDevice", 14);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_SyncDatabase
                SyncDatabase = 
                       new FsmAnalyzing_Default.FsmAnalyzing_SyncDatabase
                          ("FsmAnalyzing.SyncDatabase", 15);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_GenerateReport
                GenerateReport = 
                       new FsmAnalyzing_Default.FsmAnalyzing_GenerateReport
                          ("FsmAnalyzing.GenerateReport", 16);

        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_AnalysisComplete
                AnalysisComplete = 
                       new FsmAnalyzing_Default.FsmAnalyzing_AnalysisComplete
                          ("FsmAnalyzing.AnalysisComplete", 17);

        /// <summary>
        /// Error keeps resetting device logic until the device idles and is left only through Abort
        /// or the slot button.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmAnalyzing_Default.FsmAnalyzing_Error
                Error = 
                       new FsmAnalyzing_Default.FsmAnalyzing_Error
                          ("FsmAnalyzing.Error", 18);

        [NonSerialized]
        private readonly static FsmAnalyzing_Default
                Default =
                       new FsmAnalyzing_Default
                          ("FsmAnalyzing.Default", -1);
    }

    /// <summary>
    /// Group defaults for the analysis map. There is no heartbeat handler here, so a
    /// base.EvtHeartbeat call from an analysis state ends in the empty Default and the state keeps
    /// waiting.
    /// </summary>
    internal class FsmAnalyzing_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmAnalyzing_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Idle data is consumed with the state cleared and put back; other data types are dropped.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Entry point of the analysis map. It has no Entry, so it acts only on the first heartbeat
        /// after CmdSchedule.
        /// </summary>
        internal class
        FsmAnalyzing_Starting : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_Starting(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Clears analysis data on leaving, whichever branch is taken; StartingAnalysis later
            /// waits for AnalysisDataCleared before it continues.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ClearAnalysisData ();
            }

            /// <summary>
            /// With a readable BMS and no quick test, TestBMSAvailable is entered and the BMS
            /// readout map pushed on top of it. TestBMSAvailable's Entry resets the BMS read
            /// timeout, then StartingBMSReadout's Entry prepares the readout. Quick tests and
            /// channels without BMS access go straight to StartingAnalysis.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region Starting -> TestBMSAvailable
                if (fsm.CanReadBMS == true && fsm.IsQuickTest == false)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.TestBMSAvailable;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Initialize transition
                //-----------------------------------------------------------
                #region Starting -> StartingAnalysis
                else
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.StartingAnalysis;

                    context.State.Entry(context);
                }
                #endregion
            }
        }

        internal class
        FsmAnalyzing_TestBMSAvailable : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_TestBMSAvailable(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Resets the BMS read timeout before the readout map is pushed on top.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ResetBMSReadTimeout ();
            }

            /// <summary>
            /// HasError is checked before MustStop: with both set the analysis goes to Error and
            /// stays in the map. With MustStop alone it pops and raises Abort on WorkingAnalysis,
            /// which leaves for Ready or NoBattery. With neither flag the abort is dropped.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> Error
                if (fsm.HasError == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.Error;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> Abort
                else
                {
                    if (fsm.MustStop == true)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.Abort(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Raised by the readout map after a readout error or timeout. The analysis carries on
            /// to StartingAnalysis, so a failed BMS test does not stop it.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> StartingAnalysis
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.StartingAnalysis;

                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// Receives the heartbeat sent when the readout map pops. With HasBMSReadoutError still
            /// set, the event goes to the group, which has no heartbeat handler, so the state waits
            /// and an EvtError or Abort has to move it.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> StartingAnalysis
                if (fsm.HasBMSReadoutError == false)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.StartingAnalysis;

                    context.State.Entry(context);
                }
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the analysis data to be cleared, then starts the analysis on the owner.
        /// </summary>
        internal class
        FsmAnalyzing_StartingAnalysis : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_StartingAnalysis(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Same priority as in TestBMSAvailable: HasError goes to Error, MustStop pops and
            /// aborts the slot, otherwise the abort is dropped.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> Error
                if (fsm.HasError == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.Error;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region TestBMSAvailable -> Abort
                else
                {
                    if (fsm.MustStop == true)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.Abort(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Waits for AnalysisDataCleared, which follows the ClearAnalysisData call in
            /// Starting's Exit. StartingAnalysis runs on the owner with the state cleared, then
            /// StartingMeasurement is entered in finally even if that call throws.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StartingAnalysis transition
                //-----------------------------------------------------------
                #region StartingAnalysis -> StartingMeasurement
                if (fsm.AnalysisDataCleared == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.StartingAnalysis ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.StartingMeasurement;

                        context.State.Entry(context);
                    }
                }
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Prepares each measurement cycle; GenerateReport also returns here for every further
        /// cycle.
        /// </summary>
        internal class
        FsmAnalyzing_StartingMeasurement : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_StartingMeasurement(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Clears the cycle data on every entry, whether this is the first cycle or a later one
            /// reached from GenerateReport.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ClearCycleData ();
            }

            /// <summary>
            /// The same HasError, then MustStop, then drop order as the earlier analysis states.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region StartingMeasurement -> Error
                if (fsm.HasError == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.Error;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the TestBMSAvailable transition
                //-----------------------------------------------------------
                #region StartingMeasurement -> Abort
                else
                {
                    if (fsm.MustStop == true)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.Abort(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Once CycleDataCleared is set, TestingBattery is entered and
            /// FsmMeasurement.StartMeasurement pushed; StartMeasurement's Entry calls
            /// StartingMeasurement on the owner.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StartingMeasurement transition
                //-----------------------------------------------------------
                #region StartingMeasurement -> TestingBattery
                if (fsm.CycleDataCleared == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.TestingBattery;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmMeasurement.StartMeasurement);
                    context.State.Entry(context);
                }
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Parked while the measurement map runs. Any heartbeat or abort that reaches it moves on
        /// to StoppingDevice.
        /// </summary>
        internal class
        FsmAnalyzing_TestingBattery : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_TestingBattery(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Stores the last BMS readout and closes the analysis cycle. This also runs on the
            /// self-transition made by EvtRestoreRequired, not only when moving on to
            /// StoppingDevice.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.StoreLastReadBMSData ();
                fsm.AnalysisCycleFinished ();
            }

            /// <summary>
            /// Reached directly or through the measurement map's abort chain. Unlike the earlier
            /// analysis states it does not check HasError or MustStop and always goes to
            /// StoppingDevice, so the device is reset and the database synced before the analysis
            /// ends.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the TestingBattery transition
                //-----------------------------------------------------------
                #region TestingBattery -> StoppingDevice
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.StoppingDevice;

                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// The heartbeat sent when the measurement map pops lands here and moves on
            /// unconditionally.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the TestingBattery transition
                //-----------------------------------------------------------
                #region TestingBattery -> StoppingDevice
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.StoppingDevice;

                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// A self-transition: Exit stores BMS data and closes the cycle, then the empty Entry
            /// runs. It applies only while TestingBattery is current; while the measurement map is
            /// pushed, its states receive the event instead.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the TestingBattery transition
                //-----------------------------------------------------------
                #region TestingBattery -> TestingBattery
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.TestingBattery;

                context.State.Entry(context);
                #endregion
            }
        }

        /// <summary>
        /// Stops the device and waits for it to idle before the results are saved.
        /// </summary>
        internal class
        FsmAnalyzing_StoppingDevice : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_StoppingDevice(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows StoppingDevice in the GUI; the device itself is reset by the heartbeat and
            /// abort handlers.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.StoppingDevice);
            }

            /// <summary>
            /// A further abort does not leave this state; it only asks the owner to reset device
            /// logic again, so the analysis still finishes through SyncDatabase.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.ResetDeviceLogic();
                }
                finally
                {
                    context.State = saveState;
                }
            }

            /// <summary>
            /// Waits for IsDeviceIdling and calls ResetDeviceLogic on every heartbeat until then.
            /// Example: three heartbeats with a busy device make three reset calls, and a fourth
            /// with the device idle enters SyncDatabase.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StoppingDevice transition
                //-----------------------------------------------------------
                #region StoppingDevice -> SyncDatabase
                if (fsm.IsDeviceIdling == true)
                {
                    context.State.Exit(context);

                    context.State = JalmetecFsmContext.FsmAnalyzing.SyncDatabase;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StoppingDevice transition
                //-----------------------------------------------------------
                #region StoppingDevice -> StoppingDevice
                else
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.ResetDeviceLogic();
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                #endregion
            }

            /// <summary>
            /// A self-transition with Exit and Entry, so the StoppingDevice GUI state is sent
            /// again.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the StoppingDevice transition
                //-----------------------------------------------------------
                #region StoppingDevice -> StoppingDevice
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.StoppingDevice;

                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmAnalyzing_SyncDatabase : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_SyncDatabase(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows GenerateReport in the GUI while the database sync that starts here runs;
            /// DatabaseSynced is polled each heartbeat.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.GenerateReport);

                fsm.SyncDatabase();
            }

            /// <summary>
            /// Quick tests skip the report: once synced they call FinishedAnalysis and go to
            /// AnalysisComplete. Other analyses go to GenerateReport, which calls FinishedAnalysis
            /// itself when the report is done. Until DatabaseSynced is set the event is dropped.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the SyncDatabase transition
                //-----------------------------------------------------------
                #region SyncDatabase -> AnalysisComplete
                if (fsm.DatabaseSynced == true && fsm.IsQuickTest == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.FinishedAnalysis ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.AnalysisComplete;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the SyncDatabase transition
                //-----------------------------------------------------------
                #region SyncDatabase -> GenerateReport
                else
                {
                    if (fsm.DatabaseSynced == true)
                    {
                        context.State.Exit(context);

                        context.State = JalmetecFsmContext.FsmAnalyzing.GenerateReport;

                        context.State.Entry(context);
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Re-entering runs Entry, which starts the database sync again.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the SyncDatabase transition
                //-----------------------------------------------------------
                #region SyncDatabase -> SyncDatabase
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.SyncDatabase;

                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmAnalyzing_GenerateReport : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_GenerateReport(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Starts report generation on entry; ReportFinished is polled each heartbeat.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.GenerateReport();
            }

            /// <summary>
            /// Once ReportFinished is true the branches are tried in order. HasError calls
            /// FinishedAnalysis and goes to Error. MustCycle without MustStop calls
            /// NextAnalysisCycle and goes to StartingMeasurement. MustStop calls FinishedAnalysis
            /// and goes to Error. Anything else calls FinishedAnalysis and goes to
            /// AnalysisComplete. Example: no error, MustStop false and MustCycle true loops; the
            /// same with MustStop true ends in Error.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> Error (report finished and error)
                if (fsm.ReportFinished == true && fsm.HasError == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.FinishedAnalysis ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.Error;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> StartingMeasurement (cycle next time)
                else if (fsm.ReportFinished == true &&
                         fsm.MustStop == false &&
                         fsm.MustCycle == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        // NextAnalysisCycle runs with the state cleared. StartingMeasurement's
                        // Entry then clears the cycle data, and FinishedAnalysis is not called on
                        // this path.
                        fsm.NextAnalysisCycle ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.StartingMeasurement;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> Error
                else if (fsm.ReportFinished == true &&
                         fsm.MustStop == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.FinishedAnalysis ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.Error;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> AnalysisComplete
                else if (fsm.ReportFinished == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.FinishedAnalysis ();
                    }
                    finally
                    {
                        context.State = JalmetecFsmContext.FsmAnalyzing.AnalysisComplete;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> GenerateReport
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }


            /// <summary>
            /// Re-entering runs Entry, so GenerateReport is called on the owner again.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the GenerateReport transition
                //-----------------------------------------------------------
                #region GenerateReport -> GenerateReport
                context.State.Exit(context);

                context.State = JalmetecFsmContext.FsmAnalyzing.GenerateReport;

                context.State.Entry(context);
                #endregion
            }
        }

        /// <summary>
        /// End state of a successful analysis; the channel waits here until the device idles and
        /// then until a stop, battery removal or the slot button.
        /// </summary>
        internal class
        FsmAnalyzing_AnalysisComplete : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_AnalysisComplete(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows AnalysisComplete in the GUI.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.AnalysisComplete);
            }

            /// <summary>
            /// Pops back to WorkingAnalysis and raises Abort there, which picks Ready or NoBattery
            /// and clears the analysis data in WorkingAnalysis's Exit.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the AnalysisComplete transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> Default
                context.State.Exit(context);

                context.PopState();

                context.Abort();
                #endregion
            }

            /// <summary>
            /// Device idling is checked first: while the device is busy ResetDeviceLogic runs each
            /// heartbeat and nothing else is considered. Once idle, MustStop ends the analysis
            /// through Abort, and a removed battery ends it through EvtBatteryRemoved, which
            /// WorkingAnalysis turns into NoBattery. Removal is not acted on while operator actions
            /// are pending or auto-close is blocked.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the AnalysisComplete transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> AnalysisComplete
                if (fsm.IsDeviceIdling == false)
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.ResetDeviceLogic();
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the AnalysisComplete transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> Default (Stop)
                else if (fsm.MustStop == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the AnalysisComplete transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> Default (Battery Removed)
                else if (fsm.IsBatteryPresent == false &&
                         fsm.HaveOperatorActionsPending == false &&
                         fsm.BlockAutoCloseOnFinish == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtBatteryRemoved();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the AnalysisComplete transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> AnalysisComplete (Wait for Removing Battery)
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Exits and asks the owner to start again with the same battery while no state is
            /// current. The pop runs in finally, then the button is raised again on
            /// WorkingAnalysis, which moves to Ready. If the request throws, the stack is still
            /// popped and the exception propagates before the button is raised.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Ready transition
                //-----------------------------------------------------------
                #region AnalysisComplete -> FsmBatterySlot.Ready
                AJalmetecChannelFsm fsm = context.Owner;

                context.State.Exit(context);

                context.ClearState();
                try
                {
                    fsm.RequestingAnalysisStartWithSameBattery ();
                }
                finally
                {
                    context.PopState();
                }

                context.EvtSlotButton();
                #endregion
            }
        }

        /// <summary>
        /// End state of a failed or stopped analysis; the GUI error state comes from the owner.
        /// </summary>
        internal class
        FsmAnalyzing_Error : FsmAnalyzing_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmAnalyzing_Error(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The error GUI state is chosen by the owner through SendErrorGuiBatteryState.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.SendErrorGuiBatteryState ();
            }

            /// <summary>
            /// Pops back to WorkingAnalysis and raises Abort, which moves the slot to Ready or
            /// NoBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Error transition
                //-----------------------------------------------------------
                #region Error -> Default
                context.State.Exit(context);

                context.PopState();

                context.Abort();
                #endregion
            }

            /// <summary>
            /// Keeps resetting device logic until the device idles; after that the heartbeat is
            /// dropped and the state waits. It is left only through Abort or the slot button.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Heartbeat transition
                //-----------------------------------------------------------
                #region Error -> Error
                if (fsm.IsDeviceIdling == false)
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.ResetDeviceLogic();
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Heartbeat transition
                //-----------------------------------------------------------
                #region Error -> Error
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Same steps as in AnalysisComplete, with RequestingAnalysisStartAfterError as the
            /// owner call made while no state is current.
            /// </summary>
            protected internal override void
            EvtSlotButton(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Ready transition
                //-----------------------------------------------------------
                #region Error -> FsmBatterySlot.Ready
                AJalmetecChannelFsm fsm = context.Owner;

                context.State.Exit(context);

                context.ClearState();
                try
                {
                    fsm.RequestingAnalysisStartAfterError ();
                }
                finally
                {
                    context.PopState();
                }

                context.EvtSlotButton();
                #endregion
            }
        }
    }

    /// <summary>
    /// Measurement sub-map, ids 19 to 25, pushed on TestingBattery. StartMeasurement picks the
    /// first phase from the owner's Must flags. Each phase pushes a charging, discharging, delay or
    /// BMS map and, when that pops, picks the next phase or pops back to TestingBattery. One
    /// possible path is PreCharging, Discharging, DelayingBeforeRecharge, ReCharging.
    /// </summary>
    internal abstract class FsmMeasurement
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmMeasurement()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_StartMeasurement
                StartMeasurement = 
                       new FsmMeasurement_Default.FsmMeasurement_StartMeasurement
                          ("FsmMeasurement.StartMeasurement", 19);

        /// <summary>
        /// DelayingBeforePrecharge is parked under the delay map before a precharge that is not in
        /// the first cycle.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_DelayingBeforePrecharge
                DelayingBeforePrecharge = 
                       new FsmMeasurement_Default.FsmMeasurement_DelayingBeforePrecharge
                          ("FsmMeasurement.DelayingBeforePrecharge", 20);

        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_PreCharging
                PreCharging = 
                       new FsmMeasurement_Default.FsmMeasurement_PreCharging
                          ("FsmMeasurement.PreCharging", 21);

        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_Discharging
                Discharging = 
                       new FsmMeasurement_Default.FsmMeasurement_Discharging
                          ("FsmMeasurement.Discharging", 22);

        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_DelayingBeforeRecharge
                DelayingBeforeRecharge = 
                       new FsmMeasurement_Default.FsmMeasurement_DelayingBeforeRecharge
                          ("FsmMeasurement.DelayingBeforeRecharge", 23);

        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_ReCharging
                ReCharging = 
                       new FsmMeasurement_Default.FsmMeasurement_ReCharging
                          ("FsmMeasurement.ReCharging", 24);

        /// <summary>
        /// BMSEventLog is parked under a BMS readout chosen when only the event log still has to be
        /// read.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmMeasurement_Default.FsmMeasurement_BMSEventLog
                BMSEventLog = 
                       new FsmMeasurement_Default.FsmMeasurement_BMSEventLog
                          ("FsmMeasurement.BMSEventLog", 25);

        [NonSerialized]
        private readonly static FsmMeasurement_Default
                Default =
                       new FsmMeasurement_Default
                          ("FsmMeasurement.Default", -1);
    }


    /// <summary>
    /// Group defaults for the measurement map: a shared abort path, idle-data handling and an empty
    /// Default.
    /// </summary>
    internal class FsmMeasurement_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmMeasurement_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Every measurement phase aborts the same way: its Exit runs, the map pops to
        /// TestingBattery, and Abort is raised there, which moves the analysis to StoppingDevice.
        /// Because Exit runs, a charging or discharging phase still reports FinishedCharging or
        /// FinishedDischarging.
        /// </summary>
        protected internal override void
        Abort(JalmetecFsmContext context)
        {
            context.State.Exit(context);

            context.PopState();

            context.Abort();
        }

        /// <summary>
        /// With MayContinue true this pops and raises Abort on TestingBattery; with MayContinue
        /// false the heartbeat goes to Default and is dropped.
        /// </summary>
        protected internal override void
        EvtHeartbeat(
            JalmetecFsmContext context)
        {
            //-----------------------------------------------------------
            // Handle all states that use the Heartbeat transition
            //-----------------------------------------------------------
            #region FsmMeasurement_Default (MayContinue) -> FsmMeasurement_Default.Abort
            AJalmetecChannelFsm fsm = context.Owner;

            if (fsm.MayContinue == true)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }
            else
            {
                base.EvtHeartbeat(context);
            }
            #endregion
        }

        /// <summary>
        /// Idle data is consumed with the state cleared and put back; other types are dropped.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// First measurement state; it has no abort logic of its own and uses the group's.
        /// </summary>
        internal class
        FsmMeasurement_StartMeasurement : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_StartMeasurement(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Tells the owner a measurement starts; the phase is chosen on the next heartbeat.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.StartingMeasurement ();
            }

            /// <summary>
            /// The first matching condition wins: precharge (preceded by a delay unless this is the
            /// first cycle), then discharge, recharge, and the BMS event log. With none required
            /// the map pops and sends EvtHeartbeat, which TestingBattery turns into StoppingDevice.
            /// Example: MustPrecharge in the first cycle goes straight to PreCharging; in a later
            /// cycle it goes to DelayingBeforePrecharge and the delay map.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> DelayingBeforePrecharge
                if (fsm.MustPrecharge == true && fsm.IsFirstCycle == false)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.DelayingBeforePrecharge;

                    context.State.Entry(context);

                    // The delay map is pushed after DelayingBeforePrecharge's Entry has prepared
                    // the delay and set the overall charge timeout.
                    context.PushState
                        (JalmetecFsmContext.FsmDelayBeforeCharge.EnterMap);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> PreCharging
                else if (fsm.MustPrecharge == true && fsm.IsFirstCycle == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.PreCharging;

                    context.State.Entry(context);

                    // FsmCharging.StartingCharger is pushed after PreCharging's Entry has prepared
                    // precharging.
                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingCharger);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> Discharging
                else if (fsm.MustDischarge == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.Discharging;

                    context.State.Entry(context);

                    // FsmDischarging.StartingDischarger is pushed after the Discharging phase's
                    // Entry has prepared discharging and set the discharge wait timeout.
                    context.PushState
                        (JalmetecFsmContext.FsmDischarging.StartingDischarger);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> ReCharging
                else if (fsm.MustRecharge == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.ReCharging;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingCharger);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> BMSEventLog
                else if (fsm.MustReadBMSLog == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.BMSEventLog;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the OverallDischaged transition
                //-----------------------------------------------------------
                #region StartMeasurement -> EvtHeartbeat
                else
                {
                    // No phase required: the map is left straight away and TestingBattery moves on
                    // to StoppingDevice.
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the delay map and then always continues with a precharge.
        /// </summary>
        internal class
        FsmMeasurement_DelayingBeforePrecharge : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_DelayingBeforePrecharge(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows the delay GUI state, prepares the delay and sets the overall charge timeout
            /// before the delay map is pushed.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.DelayBeforePrecharge);
                fsm.PrepareDelayBeforeCharge ();
                fsm.SetOverallChargeTimeout ();
            }

            /// <summary>
            /// Receives the heartbeat sent when the delay map pops and always continues to
            /// PreCharging with FsmCharging.StartingCharger pushed. If the delay map left the
            /// charger enabled, StartingCharger goes straight to charging.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the DelayingBeforePrecharge transaction
                //-----------------------------------------------------------
                #region DelayingBeforePrecharge -> PreCharging
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmMeasurement.PreCharging;

                context.State.Entry(context);

                context.PushState
                    (JalmetecFsmContext.FsmCharging.StartingCharger);
                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmMeasurement_PreCharging : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_PreCharging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// SetGuiStateIfStarted follows the waiting GUI state, and SetOverallChargeTimeout is
            /// called here again after DelayingBeforePrecharge has already called it on that path.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.WaitingForPrecharge);
                fsm.SetGuiStateIfStarted (GuiBatteryState.PreCharging);
                fsm.SetOverallChargeTimeout ();
                fsm.PreparePrecharging();
            }

            /// <summary>
            /// FinishedCharging runs on every way out, including the abort path of the group.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.FinishedCharging ();
            }

            /// <summary>
            /// Runs when the charging map pops. Discharge is checked before recharge; with neither
            /// required the measurement map pops back to TestingBattery.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the PreCharging transition
                //-----------------------------------------------------------
                #region PreCharging -> Discharging
                if (fsm.MustDischarge == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.Discharging;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmDischarging.StartingDischarger);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the PreCharging transition
                //-----------------------------------------------------------
                #region PreCharging -> ReCharging
                else if (fsm.MustRecharge == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.ReCharging;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmCharging.StartingCharger);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the PreCharging transition
                //-----------------------------------------------------------
                #region PreCharging -> EvtHeartbeat
                else
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
            }
        }

        /// <summary>
        /// Parked under the discharging map during the discharge phase.
        /// </summary>
        internal class
        FsmMeasurement_Discharging : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_Discharging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows the waiting-for-discharge GUI state, prepares the discharge and sets the
            /// discharge wait timeout before the discharging map is pushed.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.WaitingForDischarge);
                fsm.PrepareDischarging ();
                fsm.SetOverallDischargeWaitTimeout ();
            }

            /// <summary>
            /// FinishedDischarging runs on every way out, including aborts.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.FinishedDischarging ();
            }

            /// <summary>
            /// Recharge after discharge goes through the delay map only when MustCycle is false.
            /// With MustCycle set, or with no recharge needed, the measurement map pops and
            /// TestingBattery moves on; further cycles are then started by GenerateReport's
            /// MustCycle branch.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Discharging transition
                //-----------------------------------------------------------
                #region Discharging -> DelayingBeforeRecharge
                if (fsm.MustRecharge == true && 
                    fsm.MustCycle == false)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmMeasurement.DelayingBeforeRecharge;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmDelayBeforeCharge.EnterMap);
                    context.State.Entry(context);
                }
                else
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transition
                //-----------------------------------------------------------
                #region Discharging -> EvtHeartbeat
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the delay map and then always continues with a recharge.
        /// </summary>
        internal class
        FsmMeasurement_DelayingBeforeRecharge : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_DelayingBeforeRecharge(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Shows the delay GUI state, prepares the delay and sets the overall charge timeout
            /// before the delay map is pushed.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.DelayBeforeRecharge);
                fsm.PrepareDelayBeforeCharge ();
                fsm.SetOverallChargeTimeout ();
            }

            /// <summary>
            /// The heartbeat sent when the delay map pops always leads to ReCharging with
            /// FsmCharging.StartingCharger pushed.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the DelayingBeforeRecharge transaction
                //-----------------------------------------------------------
                #region DelayingBeforeRecharge -> ReCharging
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmMeasurement.ReCharging;

                context.State.Entry(context);

                context.PushState
                    (JalmetecFsmContext.FsmCharging.StartingCharger);
                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmMeasurement_ReCharging : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_ReCharging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Same entry sequence as PreCharging, with the recharge GUI states and
            /// PrepareRecharging.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.WaitingForRecharge);
                fsm.SetGuiStateIfStarted (GuiBatteryState.ReCharging);
                fsm.SetOverallChargeTimeout ();
                fsm.PrepareRecharging();
            }

            /// <summary>
            /// FinishedCharging runs on every way out.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.FinishedCharging ();
            }

            /// <summary>
            /// ReCharging is the last phase: the heartbeat that reaches it when the charging map
            /// pops ends the measurement.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the PreCharging transition
                //-----------------------------------------------------------
                #region ReCharging -> EvtHeartbeat
                context.State.Exit(context);

                context.PopState();

                context.EvtHeartbeat();
                #endregion
            }
        }

        /// <summary>
        /// Has no Entry. The BMS readout pushed on top reads the event log in ReadingBMS when
        /// MustReadBMSLog and CanReadBMSLog hold. An EvtError from a failed readout is dropped
        /// here, so the state waits for the next heartbeat and then pops.
        /// </summary>
        internal class
        FsmMeasurement_BMSEventLog : FsmMeasurement_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmMeasurement_BMSEventLog(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Any heartbeat, including the one sent after the readout pops, ends the measurement.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the PreCharging transition
                //-----------------------------------------------------------
                #region ReCharging -> EvtHeartbeat
                context.State.Exit(context);

                context.PopState();

                context.EvtHeartbeat();
                #endregion
            }
        }
    }

    /// <summary>
    /// Delay sub-map, ids 26 to 35, pushed by DelayingBeforePrecharge and DelayingBeforeRecharge.
    /// It reads the BMS, waits out a cooldown, reads the BMS again, then waits for the charger,
    /// enables and initialises it. It pops as soon as the charger reports charging, leaving the
    /// charger enabled for the FsmCharging map that the parent pushes next.
    /// </summary>
    internal abstract class FsmDelayBeforeCharge
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmDelayBeforeCharge()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_EnterMap
                EnterMap = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_EnterMap
                          ("FsmDelayBeforeCharge.EnterMap", 26);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_StartingCharger
                StartingCharger = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_StartingCharger
                          ("FsmDelayBeforeCharge.StartingCharger", 27);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_ReadingBMSAtBegin
                ReadingBMSAtBegin = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_ReadingBMSAtBegin
                          ("FsmDelayBeforeCharge.ReadingBMSAtBegin", 28);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_CoolingDown
                CoolingDown = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_CoolingDown
                          ("FsmDelayBeforeCharge.CoolingDown", 29);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_ReadingBMSAtEnd
                ReadingBMSAtEnd = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_ReadingBMSAtEnd
                          ("FsmDelayBeforeCharge.ReadingBMSAtEnd", 30);

        /// <summary>
        /// Pushed over the delay map's Charging state when a restore is required; it waits for both
        /// devices to be present again.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitForChargerRestore
                WaitForChargerRestore = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitForChargerRestore
                          ("FsmDelayBeforeCharge.WaitForChargerRestore", 31);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitingForCharger
                WaitingForCharger = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitingForCharger
                          ("FsmDelayBeforeCharge.WaitingForCharger", 32);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_InitializingCharger
                InitializingCharger = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_InitializingCharger
                          ("FsmDelayBeforeCharge.InitializingCharger", 33);

        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_Charging
                Charging = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_Charging
                          ("FsmDelayBeforeCharge.Charging", 34);

        /// <summary>
        /// Entered when charging timed out without the charger charging; it waits for the charger
        /// to power down.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitForChargerPoweroff
                WaitForChargerPoweroff = 
                       new FsmDelayBeforeCharge_Default.FsmDelayBeforeCharge_WaitForChargerPoweroff
                          ("FsmDelayBeforeCharge.WaitForChargerPoweroff", 35);

        [NonSerialized]
        private readonly static FsmDelayBeforeCharge_Default
                Default =
                       new FsmDelayBeforeCharge_Default
                          ("FsmDelayBeforeCharge.Default", -1);
    }

    /// <summary>
    /// Group defaults for the delay map. Abort is ignored unless a substate overrides it; a state
    /// map timeout pops back to the parent phase.
    /// </summary>
    internal class FsmDelayBeforeCharge_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmDelayBeforeCharge_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// ReadingBMSAtBegin and ReadingBMSAtEnd override this to pop and forward the abort. The
        /// other delay states continue and stop only through their MayContinue checks on later
        /// heartbeats.
        /// </summary>
        protected internal override void
        Abort(JalmetecFsmContext context)
        {
            // Do nothing, losing the pow pulse through a short battery is.
            // VERY BAD. TestBMS never assumes, it uses a feedback function
            // to establish whether the operation of the battery went OK.
            // A battery flip will result in a HasError flag being SET.
        }

        /// <summary>
        /// Idle data is consumed with the state cleared and put back. Only the delay map's Charging
        /// state treats incoming data differently.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Shared timeout path: Exit runs, the owner records the timeout with no current state, the
        /// map pops in finally, and EvtHeartbeat is sent so DelayingBeforePrecharge or
        /// DelayingBeforeRecharge continues to its charging phase. No charger action happens here;
        /// only Charging disables the charger first.
        /// </summary>
        protected internal override void
        EvtStateMapTimeout(JalmetecFsmContext context)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            context.State.Exit(context);

            context.ClearState();
            try
            {
                fsm.StateMapTimedout ();
            }
            finally
            {
                context.PopState();
            }

            context.EvtHeartbeat();
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        internal class
        FsmDelayBeforeCharge_EnterMap : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_EnterMap(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Tells the owner the delay is waiting for the battery voltage to recover; the next
            /// heartbeat moves on.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.WaitingForBatteryVoltageRecovery();
            }

            /// <summary>
            /// The next heartbeat after entry always moves on to StartingCharger.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the EnterMap transaction
                //-----------------------------------------------------------
                #region EnterMap -> StartingCharger
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmDelayBeforeCharge.StartingCharger;

                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmDelayBeforeCharge_StartingCharger : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_StartingCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// No charger action happens in this state: it enters ReadingBMSAtBegin with a BMS
            /// readout pushed. WaitingForCharger returns here on timeout, so a long wait reads the
            /// BMS again.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the StartingCharger transaction
                //-----------------------------------------------------------
                #region StartingCharger -> ReadingBMSAtBegin
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmDelayBeforeCharge.ReadingBMSAtBegin;

                context.State.Entry(context);

                context.PushState
                    (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmDelayBeforeCharge_ReadingBMSAtBegin : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_ReadingBMSAtBegin(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Overrides the group's empty Abort. An abort forwarded up from the readout map
            /// therefore continues to the measurement phase and from there to TestingBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed opening readout does not stop the delay. With MayContinue and no cooldown
            /// time the cooldown is skipped; with MayContinue alone CoolingDown is entered. With
            /// MayContinue false the error is dropped and the next heartbeat aborts.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> ReadingBMSAtEnd
                if (fsm.MayContinue == true &&
                    fsm.HasCooldownTime == false)
                {
                    context.State.Exit(context);

                    // Without a cooldown time the owner is told to skip it while no state is
                    // current, and the closing readout starts at once. ReadingBMSAtEnd's Entry is
                    // empty, and the pushed readout's Entry prepares the read.
                    context.ClearState();
                    try
                    {
                        fsm.SkipCooldown ();
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmDelayBeforeCharge.ReadingBMSAtEnd;

                        context.State.Entry(context);

                        context.PushState
                            (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> CoolingDown
                else
                {
                    if (fsm.MayContinue == true)
                    {
                        context.State.Exit(context);

                        context.State =
                            JalmetecFsmContext.FsmDelayBeforeCharge.CoolingDown;

                       context.State.Entry(context);
                    }
                    else
                    {
                        base.EvtError(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Same choices as EvtError, plus an abort when MayContinue is false. Example:
            /// MayContinue true and HasCooldownTime true enter CoolingDown; MayContinue false
            /// exits, pops and raises Abort on the parent phase.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> ReadingBMSAtEnd
                if (fsm.MayContinue == true &&
                    fsm.HasCooldownTime == false)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.SkipCooldown ();
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmDelayBeforeCharge.ReadingBMSAtEnd;

                        context.State.Entry(context);

                        context.PushState
                            (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> CoolingDown
                else
                {
                    if (fsm.MayContinue == true)
                    {
                        context.State.Exit(context);

                        context.State =
                            JalmetecFsmContext.FsmDelayBeforeCharge.CoolingDown;

                        context.State.Entry(context);
                    }
                    else
                    {
                        //-----------------------------------------------------------
                        // Handle all states that use the ReadingBMSAtBegin transaction
                        //-----------------------------------------------------------
                        #region ReadingBMSAtBegin -> Default
                        if (fsm.MayContinue == false)
                        {
                            context.State.Exit(context);

                            context.PopState();

                            context.Abort();
                        }
                        else
                        {
                            base.EvtHeartbeat(context);
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits until the cooldown is over or the charger reports done.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_CoolingDown : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_CoolingDown(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Starts the cooldown on the owner; CooldownFinished in Exit closes it on every way
            /// out.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.StartingCooldown ();
            }

            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.CooldownFinished ();
            }

            /// <summary>
            /// The cooldown ends when FinishedCooldown or IsChargerDone is set, and then the
            /// closing readout is pushed. With MayContinue false the map is aborted instead, and
            /// Exit still reports CooldownFinished.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the CoolingDown transaction
                //-----------------------------------------------------------
                #region CoolingDown -> ReadingBMSAtEnd
                if (fsm.FinishedCooldown == true || fsm.IsChargerDone == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDelayBeforeCharge.ReadingBMSAtEnd;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        internal class
        FsmDelayBeforeCharge_ReadingBMSAtEnd : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_ReadingBMSAtEnd(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Like ReadingBMSAtBegin, this forwards an abort coming from the readout map to the
            /// parent phase.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed closing readout still moves on to WaitingForCharger while MayContinue
            /// holds; otherwise the error is dropped and the heartbeat aborts.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtEnd transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtEnd -> WaitingForCharger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDelayBeforeCharge.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                #region ReadingBMSAtEnd -> Error
                else
                {
                    base.EvtError(context);
                }
                #endregion
            }

            /// <summary>
            /// After the closing readout the delay moves on to the charger wait, or pops and aborts
            /// when MayContinue is false.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtEnd transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtEnd -> WaitingForCharger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDelayBeforeCharge.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtEnd transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtEnd -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Pushed over Charging by EvtRestoreRequired, so Charging stays parked without running
        /// Exit. Entry sets Restoring. When both devices are back it moves to WaitingForCharger,
        /// and the path through InitializingCharger pops back to Charging with EvtRestoreComplete
        /// because Restoring is set.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_WaitForChargerRestore : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_WaitForChargerRestore(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Restoring stays true until Charging handles EvtRestoreComplete, which is what routes
            /// InitializingCharger back to the parked Charging state.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.Restoring = true;
            }

            /// <summary>
            /// ApplyChargeTimeOffset runs when the devices return and the state hands over to
            /// WaitingForCharger.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ApplyChargeTimeOffset();
            }

            /// <summary>
            /// Until the charger and the discharger are both present the heartbeat goes to Default
            /// and the state waits.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> WaitForChargeRestore
                if (fsm.IsChargerPresent == true && 
                    fsm.IsDischargerPresent == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDelayBeforeCharge.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> CoolingDown
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits until the charger can be enabled, or times out and reads the BMS again.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_WaitingForCharger : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_WaitingForCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The wait timeout is reset on every entry, including re-entry from
            /// WaitForChargerPoweroff, InitializingCharger and the restore path.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ResetWaitForChargerTimeout ();
            }

            /// <summary>
            /// Checked in order. MayContinue false aborts. Otherwise the charger is enabled when
            /// HasVoltageDeltaVTStabalized or IsChargerDone is set and the charger is free;
            /// EnableCharger comes last, so it runs only when the other conditions hold. If that
            /// fails, a reached timeout returns to StartingCharger; else the state waits. Example:
            /// conditions met but the charger busy and the timeout reached lead to StartingCharger.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> Default
                if (fsm.MayContinue == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                #region WaitingForCharger -> InitializingCharger
                else if (fsm.MayContinue == true &&
                         ((fsm.HasVoltageDeltaVTStabalized == true) || (fsm.IsChargerDone == true)) &&
                         fsm.IsChargerFree == true && 
                         fsm.EnableCharger () == true)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDelayBeforeCharge.InitializingCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> StartingCharger
                else if (fsm.MayContinue == true &&
                         fsm.TimeoutReached == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDelayBeforeCharge.StartingCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> WaitingForCharger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the charger to report initialised after WaitingForCharger enabled it.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_InitializingCharger : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_InitializingCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The charger initialised: charging starts if continuing is allowed and no restore is
            /// running. During a restore the state pops and Charging below receives
            /// EvtRestoreComplete. Otherwise the event is ignored.
            /// </summary>
            protected internal override void
            EvtChargerInitialized(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Charging
                if (fsm.MayContinue == true && fsm.Restoring == false)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDelayBeforeCharge.Charging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default (restore complete)
                else if (fsm.MayContinue == true && fsm.Restoring == true)
                {
                    // The pop reveals the Charging state parked by EvtRestoreRequired.
                    // EvtRestoreComplete then clears Restoring and applies the charge blackout
                    // there, while Charging stays current.
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtRestoreComplete();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default
                else
                {
                    base.EvtChargerInitialized(context);
                }
                #endregion
            }

            /// <summary>
            /// With MayContinue false the charger must be disabled before the abort. If
            /// DisableCharger returns false, the state waits and tries again on the next heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default
                if (fsm.MayContinue == false && fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> InitializingCharger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// A restore request during initialisation goes back to WaitingForCharger, which
            /// enables the charger again. Restoring is not set on this path.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> WaitingForCharger
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmDelayBeforeCharge.WaitingForCharger;

                context.State.Entry(context);
                #endregion
            }
        }

        /// <summary>
        /// Charges until the charger reports charging, times out, or the run must stop.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_Charging : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_Charging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Tells the owner charging started and resets the charger timeout. A restore returning
            /// here does not re-run this Entry.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ChargingStarted();
                fsm.ResetChargerTimeout();
            }

            /// <summary>
            /// Every data object, idle data included, goes to UpdateChargeData; the group's
            /// idle-data handling is bypassed in this state.
            /// </summary>
            protected internal override void
            EvtDataRcv(
                JalmetecFsmContext context,
                IPoolable data)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateChargeData (data);
                }
                finally
                {
                    context.State = saveState;
                }
            }

            /// <summary>
            /// Branches in order. Bad charger parameters disable the charger, set HasError, pop and
            /// abort the phase. The charger charging pops and lets the parent continue with the
            /// charger left on. Not charging and timed out disables it and waits for power-off.
            /// MayContinue false disables it and aborts. A disabling branch needs DisableCharger to
            /// return true; otherwise the next branch is tried, and with none matching the state
            /// waits.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Error
                if (fsm.MayContinue == true &&
                    fsm.IsChargerParamsOk == false  &&
                    fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    // HasError is set with no current state; PopState in finally restores the
                    // parent phase, and Abort then runs on it outside the try.
                    context.ClearState();
                    try
                    {
                        fsm.HasError = true;
                    }
                    finally
                    {
                        context.PopState();
                    }

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Pop()
                else if (fsm.MayContinue == true &&
                         fsm.IsChargerCharging == true)
                {
                    // This branch ends the delay once IsChargerCharging is reported, without
                    // disabling. The parent's heartbeat pushes the charging map, whose
                    // StartingCharger sees IsChargerEnabled and goes straight to Charging.
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> WaitForChargerPoweroff (battery full)
                else if (fsm.MayContinue == true &&
                         fsm.IsChargerCharging == false &&
                         fsm.TimeoutReached == true &&
                         fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDelayBeforeCharge.WaitForChargerPoweroff;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Default (Cycle 0, KeepCharged)
                else if (fsm.MayContinue == false &&
                         fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Arrives from InitializingCharger after a restore. Restoring is cleared and the
            /// blackout applied with the state cleared and put back, so Charging stays current
            /// without Exit or Entry and its charger timeout is not reset.
            /// </summary>
            protected internal override void
            EvtRestoreComplete(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Charging
                context.ClearState();
                try
                {
                    fsm.Restoring = false;
                    fsm.ApplyChargeBlackout();
                }
                finally
                {
                    context.State = saveState;
                }
                #endregion
            }

            /// <summary>
            /// Pushes WaitForChargerRestore without calling Exit, so Charging is parked and resumes
            /// when the restore path pops back to it.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> EvtRestoreRequired
                context.PushState(JalmetecFsmContext.FsmDelayBeforeCharge.WaitForChargerRestore);
                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// The charger is disabled first if it is still enabled, then the owner records the
            /// timeout and the map pops with a heartbeat. If DisableCharger returns false, the
            /// group handler runs instead and does the same timeout and pop without the disable
            /// step.
            /// </summary>
            protected internal override void
            EvtStateMapTimeout(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> StopCharing
                if (fsm.IsChargerEnabled == false ||
                    fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.StateMapTimedout ();
                    }
                    finally
                    {
                        context.PopState();
                    }

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Charging
                else
                {
                    base.EvtStateMapTimeout(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the charger to power down after a charge that timed out without charging.
        /// </summary>
        internal class
        FsmDelayBeforeCharge_WaitForChargerPoweroff : FsmDelayBeforeCharge_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDelayBeforeCharge_WaitForChargerPoweroff(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Resets the power-off wait on entry.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ResetWaitForChargerPoweroff ();
            }

            /// <summary>
            /// After power-down a nearly full battery ends the delay: BatteryStillFull is called,
            /// the map pops and the parent phase continues. Otherwise the state returns to
            /// WaitingForCharger to try charging again. Until power-down the state waits.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerPoweroff transaction
                //-----------------------------------------------------------
                #region WaitForChargerPoweroff -> Ready (battery full, indicate end of charging)
                if (fsm.ChargerPoweredDown == true &&
                    fsm.IsBatteryNearFull == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.BatteryStillFull ();
                    }
                    finally
                    {
                        context.PopState();
                    }

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerPoweroff transaction
                //-----------------------------------------------------------
                #region WaitForChargerPoweroff -> WaitingForCharger (wait for charge-able battery)
                else if (fsm.ChargerPoweredDown == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDelayBeforeCharge.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerPoweroff transaction
                //-----------------------------------------------------------
                #region WaitForChargerPoweroff -> WaitForChargerPoweroff
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Discharge sub-map, ids 36 to 43, pushed by the measurement Discharging phase. It reads the
    /// BMS, waits for a free discharger, enables and initialises it, and discharges until done or
    /// stopped. It then waits for the discharger to be released, reads the BMS again and pops. A
    /// restore during discharge parks Discharging under WaitForDischargerRestore and returns to it
    /// through InitializingDischarger.
    /// </summary>
    internal abstract class FsmDischarging
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmDischarging()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_StartingDischarger
                StartingDischarger = 
                       new FsmDischarging_Default.FsmDischarging_StartingDischarger
                          ("FsmDischarging.StartingDischarger", 36);

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_ReadingBMSAtBegin
                ReadingBMSAtBegin = 
                       new FsmDischarging_Default.FsmDischarging_ReadingBMSAtBegin
                          ("FsmDischarging.ReadingBMSAtBegin", 37);

        /// <summary>
        /// Pushed over Discharging when a restore is required; it waits for both devices to be
        /// present again.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_WaitForDischargerRestore
               WaitForDischargerRestore = 
                       new FsmDischarging_Default.FsmDischarging_WaitForDischargerRestore
                          ("FsmDischarging.WaitForDischargerRestore", 38);

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_WaitingForDischarger
                WaitingForDischarger = 
                       new FsmDischarging_Default.FsmDischarging_WaitingForDischarger
                          ("FsmDischarging.WaitingForDischarger", 39);

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_InitializingDischarger
                InitializingDischarger = 
                       new FsmDischarging_Default.FsmDischarging_InitializingDischarger
                          ("FsmDischarging.InitializingDischarger", 40);

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_Discharging
                Discharging = 
                       new FsmDischarging_Default.FsmDischarging_Discharging
                          ("FsmDischarging.Discharging", 41);

        /// <summary>
        /// Keeps disabling the discharger until it is disabled or free, then starts the closing BMS
        /// readout.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_StopDischarging
                StopDischarging = 
                       new FsmDischarging_Default.FsmDischarging_StopDischarging
                          ("FsmDischarging.StopDischarging", 42);

        [NonSerialized]
        internal readonly static FsmDischarging_Default.FsmDischarging_ReadingBMSAtEnd
                ReadingBMSAtEnd = 
                       new FsmDischarging_Default.FsmDischarging_ReadingBMSAtEnd
                          ("FsmDischarging.ReadingBMSAtEnd", 43);

        [NonSerialized]
        private readonly static FsmDischarging_Default
                Default =
                       new FsmDischarging_Default
                          ("FsmDischarging.Default", -1);
    }

    /// <summary>
    /// Group defaults for the discharge map: idle data, a timeout path that pops back to the parent
    /// phase, and an empty Default.
    /// </summary>
    internal class FsmDischarging_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmDischarging_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Idle data is consumed with the state cleared and put back; FsmDischarging.Discharging
        /// routes discharger data itself before falling back here.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Same as in the delay map: no device action here; the owner records the timeout and the
        /// map pops with a heartbeat to the Discharging phase.
        /// </summary>
        protected internal override void
        EvtStateMapTimeout(JalmetecFsmContext context)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            context.State.Exit(context);

            context.ClearState();
            try
            {
                fsm.StateMapTimedout ();
            }
            finally
            {
                context.PopState();
            }

            context.EvtHeartbeat();
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        internal class
        FsmDischarging_StartingDischarger : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_StartingDischarger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The first heartbeat starts the opening BMS readout on top of ReadingBMSAtBegin.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the StartingDischarger transaction
                //-----------------------------------------------------------
                #region StartingDischarger -> ReadingBMSAtBegin
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmDischarging.ReadingBMSAtBegin;

                context.State.Entry(context);

                context.PushState
                    (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                context.State.Entry(context);
                #endregion
            }
        }

        internal class
        FsmDischarging_ReadingBMSAtBegin : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_ReadingBMSAtBegin(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Forwards an abort coming from the readout map to the parent phase.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed opening readout still moves on to WaitingForDischarger while MayContinue
            /// holds; otherwise the error is dropped.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> WaitingForDischarger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.WaitingForDischarger;

                    context.State.Entry(context);
                }
                #endregion
                #region ReadingBMSAtBegin -> Error
                else
                {
                    base.EvtError(context);
                }
                #endregion
            }

            /// <summary>
            /// After the opening readout the map waits for the discharger, or pops and aborts when
            /// MayContinue is false.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> WaitingForDischarger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.WaitingForDischarger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// The discharge counterpart of WaitForChargerRestore: Entry sets Restoring, and both
        /// devices present lead to WaitingForDischarger.
        /// </summary>
        internal class
        FsmDischarging_WaitForDischargerRestore : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_WaitForDischargerRestore(
                string name,
                int id) : base (name, id)
            {
            }

            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.Restoring = true;
            }

            /// <summary>
            /// ApplyDischargeTimeOffset runs when the devices return and the state hands over to
            /// WaitingForDischarger.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ApplyDischargeTimeOffset();
            }

            /// <summary>
            /// Until both devices are present the heartbeat is dropped and the state waits.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitForDischargerRestore transaction
                //-----------------------------------------------------------
                #region WaitForDischargerRestore -> WaitingForDischarger
                if (fsm.IsChargerPresent == true && 
                    fsm.IsDischargerPresent == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.WaitingForDischarger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitForDischargerRestore transaction
                //-----------------------------------------------------------
                #region WaitForDischargerRestore -> Default
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits until the discharger is free and can be enabled, reading the BMS again on timeout.
        /// </summary>
        internal class
        FsmDischarging_WaitingForDischarger : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_WaitingForDischarger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The wait timeout is reset on every entry, including the return from
            /// InitializingDischarger and the restore path.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ResetWaitForDischargerTimeout();
            }

            /// <summary>
            /// Unlike the charger wait, the timeout is checked before enabling: once TimeoutReached
            /// is set the BMS is read again before another attempt. EnableDischarger runs only when
            /// MayContinue holds, no timeout is reached and the discharger is free. With
            /// MayContinue false the map aborts.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitingForDischarger transaction
                //-----------------------------------------------------------
                #region WaitingForDischarger -> ReadingBMSAtBegin
                if (fsm.MayContinue == true &&
                    fsm.TimeoutReached == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.ReadingBMSAtBegin;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForDischarger transaction
                //-----------------------------------------------------------
                #region WaitingForDischarger -> InitializingDischarger
                else if (fsm.MayContinue == true &&
                         fsm.IsDischargerFree == true && 
                         fsm.EnableDischarger () == true)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDischarging.InitializingDischarger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForDischarger transaction
                //-----------------------------------------------------------
                #region WaitingForDischarger -> Default
                else if (fsm.MayContinue == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForDischarger transaction
                //-----------------------------------------------------------
                #region WaitingForDischarger -> WaitingForDischarger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Ignored, so no restore state is pushed before the discharger has been initialised.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(JalmetecFsmContext context)
            {
            }
        }

        /// <summary>
        /// Waits for the discharger to report initialised after WaitingForDischarger enabled it.
        /// </summary>
        internal class
        FsmDischarging_InitializingDischarger : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_InitializingDischarger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The overall discharging timeout is set on entering initialisation, before
            /// Discharging is entered.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.SetOverallDischargingTimeout ();
            }

            /// <summary>
            /// Forwards an abort to the parent phase, which exits with FinishedDischarging and
            /// aborts up to TestingBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// Mirrors the charger case. Without a restore it enters Discharging. During a restore
            /// it pops to the parked Discharging and sends EvtRestoreComplete. With MayContinue
            /// false the event is dropped and the heartbeat handles the stop.
            /// </summary>
            protected internal override void
            EvtDischargerInitialized(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> Discharging
                if (fsm.MayContinue == true && fsm.Restoring == false)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmDischarging.Discharging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> Default (restore complete)
                else if (fsm.MayContinue == true && fsm.Restoring == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtRestoreComplete();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> Default
                else
                {
                    base.EvtDischargerInitialized(context);
                }
                #endregion
            }

            /// <summary>
            /// With MayContinue false the discharger is disabled first if still enabled. If
            /// DisableDischarger returns false, the second block still exits, pops and aborts, so
            /// the map is left either way; only the disable attempt differs.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> Default
                if (fsm.MayContinue == false)
                {
                    if (fsm.IsDischargerEnabled == false || fsm.DisableDischarger () == true)
                    {
                        context.State.Exit(context);
                        context.PopState();
                        context.Abort();
                        return;
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> Default
                if (fsm.MayContinue == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitDischarger transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> InitializingDischarger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// A restore request during initialisation goes back to WaitingForDischarger, which
            /// enables the discharger again.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the WaitForDischargerRestore transaction
                //-----------------------------------------------------------
                #region InitializingDischarger -> WaitingForDischarger
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmDischarging.WaitingForDischarger;

                context.State.Entry(context);
                #endregion
            }
        }

        /// <summary>
        /// Runs the discharge and goes to StopDischarging once the discharger is off.
        /// </summary>
        internal class
        FsmDischarging_Discharging : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_Discharging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Stores the BMS data read in ReadingBMSAtBegin as the discharge starts.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DoGuiStateChanged(GuiBatteryState.Discharging);
                fsm.DischargingStarted();
                fsm.StoreLastReadBMSData ();
            }

            /// <summary>
            /// DischargingStopped runs on every way out, including the move to StopDischarging.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.DischargingStopped();
            }

            /// <summary>
            /// Discharger data updates the discharge. Anything else goes through the group handler,
            /// so idle data is still handled and other types are dropped.
            /// </summary>
            protected internal override void
            EvtDataRcv(
                JalmetecFsmContext context,
                IPoolable data)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                if (data is IDischargerData)
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.UpdateDischargeData((data as IDischargerData));
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                else
                {
                    base.EvtDataRcv(context, data);
                }
            }

            /// <summary>
            /// Each branch first makes sure the discharger is off: already disabled, or
            /// DisableDischarger returning true. Bad parameters with MayContinue set HasError;
            /// IsDischargerDone or MayContinue false end normally. Every case goes to
            /// StopDischarging. If disabling fails, the state stays and tries again on the next
            /// heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> Error
                if (fsm.MayContinue == true && 
                    fsm.IsDischargerParamsOk == false  &&
                    (fsm.IsDischargerEnabled == false || fsm.DisableDischarger () == true))
                {
                    context.State.Exit(context);

                    // HasError is set with no current state, and StopDischarging is entered in
                    // finally, so the closing readout still runs after an error.
                    context.ClearState();
                    try
                    {
                        fsm.HasError = true;
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmDischarging.StopDischarging;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> NullFall (done)
                else if (fsm.MayContinue == true && 
                         fsm.IsDischargerDone == true && 
                         (fsm.IsDischargerEnabled == false || fsm.DisableDischarger () == true))
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.StopDischarging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> NullFall (discharger stopped = battery cut-off)
                else if (fsm.MayContinue == false && (fsm.IsDischargerEnabled == false || fsm.DisableDischarger () == true))
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.StopDischarging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Restoring is cleared and the discharge blackout applied with the state cleared and
            /// put back, so Discharging stays current without its Entry running again.
            /// </summary>
            protected internal override void
            EvtRestoreComplete(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> Discharging
                context.ClearState();
                try
                {
                    fsm.Restoring = false;
                    fsm.ApplyDischargeBlackout ();
                }
                finally
                {
                    context.State = saveState;
                }
                #endregion
            }

            /// <summary>
            /// Pushes WaitForDischargerRestore without calling Exit, so DischargingStopped is not
            /// reported for a restore.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> WaitForDischargerRestore
                context.PushState(JalmetecFsmContext.FsmDischarging.WaitForDischargerRestore);
                context.State.Entry(context);
                #endregion
            }

            /// <summary>
            /// With the discharger off, StateMapTimedout runs and StopDischarging is entered, so
            /// the closing readout still happens. If disabling fails, the group handler pops
            /// straight back to the phase without that readout.
            /// </summary>
            protected internal override void
            EvtStateMapTimeout(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> StopDischaring
                if (fsm.IsDischargerEnabled == false || fsm.DisableDischarger () == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.StateMapTimedout ();
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmDischarging.StopDischarging;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Discharging transaction
                //-----------------------------------------------------------
                #region Discharging -> Discharging
                else
                {
                    base.EvtStateMapTimeout(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the discharger to be released before the closing BMS readout.
        /// </summary>
        internal class
        FsmDischarging_StopDischarging : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_StopDischarging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Leaves once the discharger is disabled or free. Until then DisableDischarger is
            /// called again on each heartbeat with the state cleared, and its result is not used.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StopDischarging transaction
                //-----------------------------------------------------------
                #region StopDischarging -> ReadingBMSAtEnd
                if (fsm.IsDischargerEnabled == false ||  fsm.IsDischargerFree == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmDischarging.ReadingBMSAtEnd;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StopDischarging transaction
                //-----------------------------------------------------------
                #region StopDischarging -> StopDischarging
                else
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.DisableDischarger();
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                #endregion
            }

            /// <summary>
            /// Ignored while stopping, so no restore state is pushed over StopDischarging.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
            }
        }

        /// <summary>
        /// Closing BMS readout of the discharge map.
        /// </summary>
        internal class
        FsmDischarging_ReadingBMSAtEnd : FsmDischarging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmDischarging_ReadingBMSAtEnd(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Forwards an abort coming from the readout map to the parent phase.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed closing readout still pops to the phase with a heartbeat while MayContinue
            /// holds, but StoreLastReadBMSData is skipped, unlike the heartbeat path.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtEnd -> Default
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                #region ReadingBMSAtEnd -> Error
                else
                {
                    base.EvtError(context);
                }
                #endregion
            }

            /// <summary>
            /// After a successful readout the last BMS data is stored with the state cleared, the
            /// map pops in finally, and the phase receives a heartbeat. With MayContinue false the
            /// map aborts instead.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtEnd -> Default
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.StoreLastReadBMSData ();
                    }
                    finally
                    {
                        context.PopState();
                    }

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Ignored, as in the other discharge states after initialisation.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
            }
        }
    }

    /// <summary>
    /// Charging sub-map, ids 44 to 52. PreCharging and ReCharging push it at StartingCharger for
    /// measurements; NoBattery and Ready push it at StartingBatteryRecovery for battery recovery.
    /// The owner's BatteryRecovery flag tells the states which case applies: in recovery a restore
    /// request ends the map instead of waiting for the devices.
    /// </summary>
    internal abstract class FsmCharging
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmCharging()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_StartingBatteryRecovery
                StartingBatteryRecovery = 
                       new FsmCharging_Default.FsmCharging_StartingBatteryRecovery
                          ("FsmCharging.StartingBatteryRecovery", 44);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_StartingCharger
                StartingCharger = 
                       new FsmCharging_Default.FsmCharging_StartingCharger
                          ("FsmCharging.StartingCharger", 45);

        /// <summary>
        /// Pushed over Charging when a restore is required outside recovery.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_WaitForChargerRestore
                WaitForChargerRestore = 
                       new FsmCharging_Default.FsmCharging_WaitForChargerRestore
                          ("FsmCharging.WaitForChargerRestore", 46);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_ReadingBMSAtBegin
                ReadingBMSAtBegin = 
                       new FsmCharging_Default.FsmCharging_ReadingBMSAtBegin
                          ("FsmCharging.ReadingBMSAtBegin", 47);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_WaitingForCharger
                WaitingForCharger = 
                       new FsmCharging_Default.FsmCharging_WaitingForCharger
                          ("FsmCharging.WaitingForCharger", 48);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_InitializingCharger
                InitializingCharger = 
                       new FsmCharging_Default.FsmCharging_InitializingCharger
                          ("FsmCharging.InitializingCharger", 49);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_Charging
                Charging = 
                       new FsmCharging_Default.FsmCharging_Charging
                          ("FsmCharging.Charging", 50);

        /// <summary>
        /// Keeps disabling the charger until it is disabled or free, then starts the closing BMS
        /// readout.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_StopCharging
                StopCharging = 
                       new FsmCharging_Default.FsmCharging_StopCharging
                          ("FsmCharging.StopCharging", 51);

        [NonSerialized]
        internal readonly static FsmCharging_Default.FsmCharging_ReadingBMSAtEnd
                ReadingBMSAtEnd = 
                       new FsmCharging_Default.FsmCharging_ReadingBMSAtEnd
                          ("FsmCharging.ReadingBMSAtEnd", 52);

        [NonSerialized]
        private readonly static FsmCharging_Default
                Default =
                       new FsmCharging_Default
                          ("FsmCharging.Default", -1);
    }


    /// <summary>
    /// Group defaults for the charging map: Abort is ignored unless a substate overrides it, idle
    /// data is consumed, and a state map timeout pops back to the parent.
    /// </summary>
    internal class FsmCharging_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmCharging_Default(
            string name,
            int id) : base (name, id)
        {
        }

        protected internal override void
        Abort(JalmetecFsmContext context)
        {
            // Do nothing, losing the pow pulse through a short battery is.
            // VERY BAD. TestBMS never assumes, it uses a feedback function
            // to establish whether the operation of the battery went OK.
            // A battery flip will result in a HasError flag being SET.
        }
        /// <summary>
        /// Idle data is consumed with the state cleared and put back; the Charging state routes all
        /// data to UpdateChargeData instead.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Same as in the delay map: no charger action; the owner records the timeout and the map
        /// pops with a heartbeat to the parent, which is a measurement phase or WorkingAnalysis.
        /// </summary>
        protected internal override void
        EvtStateMapTimeout(JalmetecFsmContext context)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            context.State.Exit(context);

            context.ClearState();
            try
            {
                fsm.StateMapTimedout ();
            }
            finally
            {
                context.PopState();
            }

            context.EvtHeartbeat();
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Entry point for battery recovery, pushed on WorkingAnalysis by NoBattery or Ready.
        /// </summary>
        internal class
        FsmCharging_StartingBatteryRecovery : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_StartingBatteryRecovery(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Sets BatteryRecovery. StartingCharger clears it again, so a recovery whose wait
            /// times out and passes through StartingCharger continues without the flag.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.BatteryRecovery = true;
            }

            /// <summary>
            /// Recovery skips the opening BMS readout and goes straight to WaitingForCharger on the
            /// next heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                //-----------------------------------------------------------
                // Handle all states that use the StartingCharger transaction
                //-----------------------------------------------------------
                #region FsmCharging_StartingBatteryRecovery -> FsmCharging_WaitingForCharger
                context.State.Exit(context);

                context.State =
                    JalmetecFsmContext.FsmCharging.
                        WaitingForCharger;

                context.State.Entry(context);
                #endregion
            }

            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                // Battery connection status verification.
                // Detect if battery stayed connected during battery removal.
                // The idle data of the discharger determines if a battery is connected.
                if (fsm.BatteryRecovery == true)
                {
                    // In recovery the map pops and WorkingAnalysis gets a heartbeat, which moves
                    // the slot to Ready or NoBattery. Without BatteryRecovery the request reaches
                    // Default and is dropped.
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                else
                {
                    base.EvtRestoreRequired(context);
                }
            }
        }

        /// <summary>
        /// Entry point for measurement charging and the target of WaitingForCharger's timeout.
        /// </summary>
        internal class
        FsmCharging_StartingCharger : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_StartingCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Clears BatteryRecovery, so every state entered after this one treats the map as
            /// measurement charging.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.BatteryRecovery = false;
            }

            /// <summary>
            /// An already enabled charger, as left by the delay map, goes straight to Charging.
            /// Otherwise the BMS is read first, on top of ReadingBMSAtBegin.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StartingCharger transaction
                //-----------------------------------------------------------
                #region StartingCharger -> Charging
                if (fsm.IsChargerEnabled == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.Charging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StartingCharger transaction
                //-----------------------------------------------------------
                #region StartingCharger -> ReadingBMSAtBegin
                else
                {                       
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.ReadingBMSAtBegin;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Entry sets Restoring, Exit applies the charge time offset, and both devices present lead
        /// to WaitingForCharger.
        /// </summary>
        internal class
        FsmCharging_WaitForChargerRestore : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_WaitForChargerRestore(
                string name,
                int id) : base (name, id)
            {
            }

            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.Restoring = true;
            }

            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ApplyChargeTimeOffset();
            }

            /// <summary>
            /// Until both devices are present the heartbeat is dropped and the state waits.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> WaitForChargeRestore
                if (fsm.IsChargerPresent == true && 
                    fsm.IsDischargerPresent == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> CoolingDown
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Opening BMS readout of the charging map.
        /// </summary>
        internal class
        FsmCharging_ReadingBMSAtBegin : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_ReadingBMSAtBegin(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Forwards an abort coming from the readout map to the parent.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed opening readout still moves on to WaitingForCharger while MayContinue
            /// holds; otherwise the error is dropped.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> WaitingForCharger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State = 
                        JalmetecFsmContext.FsmCharging.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                #region ReadingBMSAtBegin -> Error
                else
                {
                    base.EvtError(context);
                }
                #endregion
            }

            /// <summary>
            /// After the opening readout the map waits for the charger, or pops and aborts when
            /// MayContinue is false.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> WaitingForCharger
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits until the charger is free and can be enabled.
        /// </summary>
        internal class
        FsmCharging_WaitingForCharger : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_WaitingForCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// The wait timeout is reset on every entry.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ResetWaitForChargerTimeout ();
            }

            /// <summary>
            /// Unlike the delay map's wait, enabling does not depend on HasVoltageDeltaVTStabalized
            /// or IsChargerDone. With MayContinue false, DisableCharger has to return true before
            /// the abort; otherwise the state waits. A timeout returns to StartingCharger, which
            /// clears BatteryRecovery.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> Default
                if (fsm.MayContinue == false && fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> InitializingCharger
                else if (fsm.MayContinue == true &&
                         fsm.IsChargerFree == true && 
                         fsm.EnableCharger () == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.InitializingCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> StartingCharger
                else if (fsm.MayContinue == true &&
                         fsm.TimeoutReached == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.StartingCharger;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the WaitingForCharger transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> WaitingForCharger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// In recovery the map pops and WorkingAnalysis receives a heartbeat; otherwise the
            /// request reaches Default and is dropped.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                // Battery connection status verification.
                // Detect if battery stayed connected during battery removal.
                // The idle data of the discharger determines if a battery is connected.
                if (fsm.BatteryRecovery == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                else
                {
                    base.EvtRestoreRequired(context);
                }
            }
        }

        /// <summary>
        /// Waits for the charger to report initialised after WaitingForCharger enabled it.
        /// </summary>
        internal class
        FsmCharging_InitializingCharger : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_InitializingCharger(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Forwards an abort to the parent. In recovery that parent is WorkingAnalysis, which
            /// leaves for Ready or NoBattery.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// Without a restore it enters Charging. During a restore it pops to the parked
            /// Charging and sends EvtRestoreComplete. With MayContinue false the event is dropped.
            /// </summary>
            protected internal override void
            EvtChargerInitialized(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Charging
                if (fsm.MayContinue == true && fsm.Restoring == false)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.Charging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default (restore complete)
                else if (fsm.MayContinue == true && fsm.Restoring == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtRestoreComplete();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default
                else
                {
                    base.EvtChargerInitialized(context);
                }
                #endregion
            }

            /// <summary>
            /// With MayContinue false the charger is disabled first if still enabled. If
            /// DisableCharger returns false, the second block still exits, pops and aborts, so the
            /// map is left either way.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default
                if (fsm.MayContinue == false)
                {
                    if (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                        return;
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> Default
                if (fsm.MayContinue == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.Abort();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the InitCharger transaction
                //-----------------------------------------------------------
                #region InitializingCharger -> InitializingCharger
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// In recovery the map ends whether or not DisableCharger succeeds; the first block
            /// only adds the disable attempt. Outside recovery the state goes back to
            /// WaitingForCharger, which enables the charger again.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                // Battery connection status verification.
                // Detect if battery stayed connected during battery removal.
                // The idle data of the discharger determines if a battery is connected.
                if (fsm.BatteryRecovery == true)
                {
                    if (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.EvtHeartbeat();
                        return;
                    }
                }

                if (fsm.BatteryRecovery == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                //-----------------------------------------------------------
                // Handle all states that use the WaitForChargerRestore transaction
                //-----------------------------------------------------------
                #region WaitingForCharger -> EvtHeartBeat
                else
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.WaitingForCharger;

                    context.State.Entry(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Charges until the charger is done, reports bad parameters, or the run must stop, then
        /// stops through StopCharging.
        /// </summary>
        internal class
        FsmCharging_Charging : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_Charging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Tells the owner charging started, sends the started GUI state and stores the BMS
            /// data from the opening readout. A delay-map handoff also enters here, and
            /// StoreLastReadBMSData then stores whatever readout the owner last kept.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ChargingStarted();
                fsm.SendStartedGuiState();
                fsm.StoreLastReadBMSData ();
            }

            /// <summary>
            /// ChargingStopped runs on every way out, including the move to StopCharging.
            /// </summary>
            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.ChargingStopped();
            }

            /// <summary>
            /// Every data object goes to UpdateChargeData while charging, with the state cleared
            /// and put back.
            /// </summary>
            protected internal override void
            EvtDataRcv(
                JalmetecFsmContext context,
                IPoolable data)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateChargeData (data);
                }
                finally
                {
                    context.State = saveState;
                }
            }

            /// <summary>
            /// Each branch first makes sure the charger is off: already disabled, or DisableCharger
            /// returning true. Bad parameters with MayContinue set HasError; IsChargerDone or
            /// MayContinue false end normally. Every case goes to StopCharging. If disabling fails,
            /// the state stays and tries again on the next heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Error
                if (fsm.MayContinue == true && 
                    fsm.IsChargerParamsOk == false  &&
                    (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true))
                {
                    context.State.Exit(context);

                    // HasError is set with no current state, and StopCharging is entered in
                    // finally, so the closing readout still runs after an error.
                    context.ClearState();
                    try
                    {
                        fsm.HasError = true;
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmCharging.StopCharging;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> NullFall (done)
                else if (fsm.MayContinue == true && 
                         fsm.IsChargerDone == true && 
                         (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true))
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.StopCharging;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Child
                else if (fsm.MayContinue == false && (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true))
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.StopCharging;

                    context.State.Entry(context);
                }
                #endregion
                #region Charging -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }

            /// <summary>
            /// Restoring is cleared and the charge blackout applied with the state cleared and put
            /// back, so Charging stays current without its Entry running again.
            /// </summary>
            protected internal override void
            EvtRestoreComplete(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                AJalmetecChannelFsmState saveState = context.State;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Charging
                context.ClearState();
                try
                {
                    fsm.Restoring = false;
                    fsm.ApplyChargeBlackout();
                }
                finally
                {
                    context.State = saveState;
                }
                #endregion
            }

            /// <summary>
            /// In recovery a restore request stops charging: StopCharging is entered whether or not
            /// DisableCharger succeeds, and its heartbeat finishes the stop. Outside recovery
            /// WaitForChargerRestore is pushed over Charging without calling Exit.
            /// </summary>
            protected internal override void
            EvtRestoreRequired(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                // Battery connection status verification.
                // Detect if battery stayed connected during battery removal.
                // The idle data of the discharger determines if a battery is connected.
                if (fsm.BatteryRecovery == true)
                {
                    if (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true)
                    {
                        context.State.Exit(context);

                        context.State =
                            JalmetecFsmContext.FsmCharging.StopCharging;

                        context.State.Entry(context);
                        return;
                    }
                }

                if (fsm.BatteryRecovery == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.StopCharging;

                    context.State.Entry(context);
                }
                else
                {
                    context.PushState(JalmetecFsmContext.FsmCharging.WaitForChargerRestore);
                    context.State.Entry(context);
                }
            }

            /// <summary>
            /// With the charger off, StateMapTimedout runs and StopCharging is entered, so the
            /// closing readout still happens. If disabling fails, the group handler pops straight
            /// back to the parent without that readout.
            /// </summary>
            protected internal override void
            EvtStateMapTimeout(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> StopCharing
                if (fsm.IsChargerEnabled == false || fsm.DisableCharger () == true)
                {
                    context.State.Exit(context);

                    context.ClearState();
                    try
                    {
                        fsm.StateMapTimedout ();
                    }
                    finally
                    {
                        context.State =
                            JalmetecFsmContext.FsmCharging.StopCharging;

                        context.State.Entry(context);
                    }
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the Charging transaction
                //-----------------------------------------------------------
                #region Charging -> Charging
                else
                {
                    base.EvtStateMapTimeout(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Waits for the charger to be released before the closing BMS readout.
        /// </summary>
        internal class
        FsmCharging_StopCharging : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_StopCharging(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Leaves once the charger is disabled or free. Until then DisableCharger is called
            /// again on each heartbeat with the state cleared, and its result is not used.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the MissedHeartbeat transaction
                //-----------------------------------------------------------
                #region FsmCharging_StopCharging -> FsmCharging_ReadingBMSAtEnd
                if (fsm.IsChargerEnabled == false ||  fsm.IsChargerFree == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmCharging.ReadingBMSAtEnd;

                    context.State.Entry(context);

                    context.PushState
                        (JalmetecFsmContext.FsmBMSReadout.StartingBMSReadout);
                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the MissedHeartbeat transaction
                //-----------------------------------------------------------
                #region FsmCharging_StopCharging -> FsmCharging_StopCharging
                else
                {
                    AJalmetecChannelFsmState saveState = context.State;

                    context.ClearState();
                    try
                    {
                        fsm.DisableCharger();
                    }
                    finally
                    {
                        context.State = saveState;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Closing BMS readout of the charging map.
        /// </summary>
        internal class
        FsmCharging_ReadingBMSAtEnd : FsmCharging_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmCharging_ReadingBMSAtEnd(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Forwards an abort coming from the readout map to the parent.
            /// </summary>
            protected internal override void
            Abort(JalmetecFsmContext context)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }

            /// <summary>
            /// A failed closing readout still pops to the parent with a heartbeat while MayContinue
            /// holds; otherwise the error is dropped and the heartbeat aborts.
            /// </summary>
            protected internal override void
            EvtError(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                #region ReadingBMSAtBegin -> Error
                else
                {
                    base.EvtError(context);
                }
                #endregion
            }

            /// <summary>
            /// Unlike the discharge map, no BMS data is stored here; Charging's Entry stored the
            /// opening readout. With MayContinue true the map pops with a heartbeat, with it false
            /// the map aborts.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                if (fsm.MayContinue == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSAtBegin transaction
                //-----------------------------------------------------------
                #region ReadingBMSAtBegin -> Default
                else
                {
                    if (fsm.MayContinue == false)
                    {
                        context.State.Exit(context);

                        context.PopState();

                        context.Abort();
                    }
                    else
                    {
                        base.EvtHeartbeat(context);
                    }
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Readout sub-map, ids 53 to 56, pushed wherever a BMS read is needed. It pops with
    /// EvtHeartbeat when the read is done or the BMS cannot be read, and with EvtError on a readout
    /// error or timeout, so the parked state decides how to continue.
    /// </summary>
    internal abstract class FsmBMSReadout
    {
        //===========================================================
        // Member methods.
        //===========================================================

        protected
        FsmBMSReadout()
        {
        }

        //===========================================================
        // Member data.
        //===========================================================

        [NonSerialized]
        internal readonly static FsmBMSReadout_Default.FsmBMSReadout_StartingBMSReadout
                StartingBMSReadout = 
                       new FsmBMSReadout_Default.FsmBMSReadout_StartingBMSReadout
                          ("FsmBMSReadout.StartingBMSReadout", 53);

        [NonSerialized]
        internal readonly static FsmBMSReadout_Default.FsmBMSReadout_ReadingBMS
                ReadingBMS = 
                       new FsmBMSReadout_Default.FsmBMSReadout_ReadingBMS
                          ("FsmBMSReadout.ReadingBMS", 54);

        /// <summary>
        /// Entered from ReadingBMS only when an event log still has to be read.
        /// </summary>
        [NonSerialized]
        internal readonly static FsmBMSReadout_Default.FsmBMSReadout_StartingBMSLogReadout
                StartingBMSLogReadout = 
                       new FsmBMSReadout_Default.FsmBMSReadout_StartingBMSLogReadout
                          ("FsmBMSReadout.StartingBMSLogReadout", 55);

        [NonSerialized]
        internal readonly static FsmBMSReadout_Default.FsmBMSReadout_ReadingBMSLog
                ReadingBMSLog = 
                       new FsmBMSReadout_Default.FsmBMSReadout_ReadingBMSLog
                          ("FsmBMSReadout.ReadingBMSLog", 56);

        [NonSerialized]
        private readonly static FsmBMSReadout_Default
                Default =
                       new FsmBMSReadout_Default
                          ("FsmBMSReadout.Default", -1);
    }

    /// <summary>
    /// Group defaults for the readout map: idle data, a guarded abort and an empty Default.
    /// </summary>
    internal class FsmBMSReadout_Default : AJalmetecChannelFsmState
    {
        //-----------------------------------------------------------
        // Member methods.
        //-----------------------------------------------------------

        internal
        FsmBMSReadout_Default(
            string name,
            int id) : base (name, id)
        {
        }

        /// <summary>
        /// Idle data is consumed with the state cleared and put back; other data types are dropped.
        /// </summary>
        protected internal override void
        EvtDataRcv(
            JalmetecFsmContext context,
            IPoolable data)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            if (data is IIdleData)
            {
                AJalmetecChannelFsmState saveState = context.State;

                context.ClearState();
                try
                {
                    fsm.UpdateIdleData((data as IIdleData));
                }
                finally
                {
                    context.State = saveState;
                }
            }
            else
            {
                base.EvtDataRcv(context, data);
            }
        }

        /// <summary>
        /// Leaves only when MayContinue is false and BMSReadoutAbort returns true. The pop runs the
        /// current state's Exit, which for the reading states stops the readout, and Abort is
        /// forwarded to the parked state. Otherwise the abort is dropped and the readout continues.
        /// </summary>
        protected internal override void
        Abort(JalmetecFsmContext context)
        {
            AJalmetecChannelFsm fsm = context.Owner;

            //-----------------------------------------------------------
            // Handle all states that use the FinishBMSReadout transition
            //-----------------------------------------------------------
            #region FsmMeasurement_BMSReadout.Default -> Default
            if (fsm.MayContinue == false && fsm.BMSReadoutAbort () == true)
            {
                context.State.Exit(context);

                context.PopState();

                context.Abort();
            }
            else
            {
                base.Abort(context);
            }
            #endregion
        }

        protected internal override void
        Default(JalmetecFsmContext context)
        {
        }

        /// <summary>
        /// Prepares a readout and starts it once the logic state can be switched.
        /// </summary>
        internal class
        FsmBMSReadout_StartingBMSReadout : FsmBMSReadout_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBMSReadout_StartingBMSReadout(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Prepares the readout on entry; the read itself starts on a heartbeat.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.PrepareBMSReadout ();
            }

            /// <summary>
            /// A channel without BMS access pops at once with a heartbeat, so the caller proceeds
            /// as after a successful read. Otherwise the logic state is switched to ReadBMS and the
            /// readout started. StartBMSReadout is called only after ChangeLogicState returns true,
            /// and both must succeed; on failure the state retries on the next heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StartingBMS transition
                //-----------------------------------------------------------
                #region StartingBMS -> Done
                if (fsm.CanReadBMS == false)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StartingBMS transition
                //-----------------------------------------------------------
                #region StartingBMS -> ReadingBMS
                else if (fsm.ChangeLogicState (LogicState.ReadBMS) == true &&
                         fsm.StartBMSReadout () == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmBMSReadout.ReadingBMS;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StartingBMS transition
                //-----------------------------------------------------------
                #region StartingBMS -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Polls the running readout for an error, completion or timeout.
        /// </summary>
        internal class
        FsmBMSReadout_ReadingBMS : FsmBMSReadout_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBMSReadout_ReadingBMS(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Sets the temporary ReadingBMS GUI state and resets the read timeout; Exit stops the
            /// readout and ends the temporary state on every way out.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.SetTemporaryState(GuiBatteryState.ReadingBMS);
                fsm.ResetBMSReadTimeout ();
            }

            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.StopBMSReadout();
                fsm.FinishedTemporaryState();
            }

            /// <summary>
            /// Checked in order: readout error, done with an event log still to read, done,
            /// timeout. An error wins over done. Example: done with MustReadBMSLog and
            /// CanReadBMSLog set and HasReadBMSEventLog false goes on to the log readout; with the
            /// log already read the map pops with a heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMS transition
                //-----------------------------------------------------------
                #region ReadingBMS -> Error
                if (fsm.HasBMSReadoutError == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtError();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMS transition
                //-----------------------------------------------------------
                #region ReadingBMS -> StartingBMSLogReadout
                else if (fsm.IsBMSReadoutDone == true &&
                         fsm.MustReadBMSLog == true &&
                         fsm.CanReadBMSLog == true &&
                         fsm.HasReadBMSEventLog == false)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmBMSReadout.StartingBMSLogReadout;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMS transition
                //-----------------------------------------------------------
                #region ReadingBMS -> Done
                else if (fsm.IsBMSReadoutDone == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMS transition
                //-----------------------------------------------------------
                #region ReadingBMS -> Error
                else if (fsm.TimeoutReached == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtError();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMS transition
                //-----------------------------------------------------------
                #region ReadingBMS -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Prepares the event-log readout and starts it once the logic state can be switched.
        /// </summary>
        internal class
        FsmBMSReadout_StartingBMSLogReadout : FsmBMSReadout_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBMSReadout_StartingBMSLogReadout(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Prepares the log readout on entry; ReadingBMS's Exit has already stopped the plain
            /// readout.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.PrepareBMSLogReadout ();
            }

            /// <summary>
            /// ChangeLogicState to ReadEventLog must succeed before StartBMSLogReadout is called;
            /// both must return true, otherwise the state retries on the next heartbeat.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the StartingBMS transition
                //-----------------------------------------------------------
                #region StartingBMSLogReadout -> ReadingBMSLog
                if (fsm.ChangeLogicState (LogicState.ReadEventLog) == true &&
                    fsm.StartBMSLogReadout () == true)
                {
                    context.State.Exit(context);

                    context.State =
                        JalmetecFsmContext.FsmBMSReadout.ReadingBMSLog;

                    context.State.Entry(context);
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the StartingBMS transition
                //-----------------------------------------------------------
                #region StartingBMSLogReadout -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }

        /// <summary>
        /// Polls the running event-log readout for an error, completion or timeout.
        /// </summary>
        internal class
        FsmBMSReadout_ReadingBMSLog : FsmBMSReadout_Default
        {
            //-----------------------------------------------------------
            // Member methods.
            //-----------------------------------------------------------

            internal
            FsmBMSReadout_ReadingBMSLog(
                string name,
                int id) : base (name, id)
            {
            }

            /// <summary>
            /// Sets the temporary event-log GUI state and resets the log read timeout; Exit stops
            /// the log readout and ends the temporary state.
            /// </summary>
            protected internal override void
            Entry(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.SetTemporaryState(GuiBatteryState.ReadingBMSEventLog);
                fsm.ResetBMSLogReadTimeout ();
            }

            protected internal override void
            Exit(JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                fsm.StopBMSLogReadout();
                fsm.FinishedTemporaryState();
            }

            /// <summary>
            /// An error or a timeout pops with EvtError, completion pops with a heartbeat, and
            /// otherwise the state waits. The log error is checked before completion, so a finished
            /// readout that also reports an error is treated as failed.
            /// </summary>
            protected internal override void
            EvtHeartbeat(
                JalmetecFsmContext context)
            {
                AJalmetecChannelFsm fsm = context.Owner;

                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSLog transition
                //-----------------------------------------------------------
                #region ReadingBMSLog -> Error
                if (fsm.HasBMSLogReadoutError == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtError();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSLog transition
                //-----------------------------------------------------------
                #region ReadingBMSLog -> Done
                else if (fsm.IsBMSLogReadoutDone == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtHeartbeat();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSLog transition
                //-----------------------------------------------------------
                #region ReadingBMSLog -> Error
                else if (fsm.TimeoutReached == true)
                {
                    context.State.Exit(context);

                    context.PopState();

                    context.EvtError();
                }
                #endregion
                //-----------------------------------------------------------
                // Handle all states that use the ReadingBMSLog transition
                //-----------------------------------------------------------
                #region ReadingBMSLog -> Child
                else
                {
                    base.EvtHeartbeat(context);
                }
                #endregion
            }
        }
    }
}
}
