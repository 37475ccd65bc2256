/*
 * Simulates one charge/discharge channel on a background thread that wakes every 250 ms and
 * advances simulated time in much larger steps. Callers on other threads only raise request flags
 * (PrepareDischarging, StartCharging) or set stop flags on the running generator under _mutex. The
 * generation thread turns those flags into changes of _state and sends idle, charge or discharge
 * data and events through the measurement handler. When the handler is also an IVariableStore,
 * voltage, state and generator counters are saved after every pass and read back in Initialize, so
 * an interrupted run resumes its counters when the next charge or discharge starts. _handler is
 * only assigned in Initialize, so Initialize must run before the notify methods or the thread use
 * it.
 */
using System;
using System.Linq;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.DataGenerators;
using System.Globalization;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Text;

namespace BelnoRo.Devices.DemoAnalyzer.Channels
{
    /// <summary>
    /// States the generation thread dispatches on; the member name is what SaveCurrentState stores
    /// and RestoreLastState parses, so renaming a member stops saved values from restoring.
    /// </summary>
    public enum DemoChannelState
    {
        Idle,
        Discharging,
        Charging,
    }

    public class DemoChannel : MeasurementChannel, ICombinedChannel, IDemoChannel
    {
        /// <summary>
        /// Keys in the handler's IVariableStore: voltage and state are read in RestoreLastState,
        /// the three running counters in TryRestorePeviousMeasurement.
        /// </summary>
        private const string SlotVoltageKey = "DemoBatteryVoltage";
        private const string CurrentStateKey = "DemoCurrentState";
        private const string RunningCapacityKey = "DemoCapacity";
        private const string RunningEnergyKey = "DemoEnergy";
        private const string RunningTimeMS = "DemoTimeMS";
        /// <summary>
        /// Real sleep between generation passes and the base unit of simulated steps; e.g. an idle
        /// pass advances 250 × 40 = 10000 ms of simulated time per 250 ms of wall time.
        /// </summary>
        internal const int MilliSecondsPerTick = 250;

        /// <summary>
        /// Starting budget for Tick, which shortens simulated steps while the budget lasts.
        /// </summary>
        internal const int MinimalMaxStepSizeMS = 1000;

        /// <summary>
        /// Keeps DoDataGeneration looping; StopThread clears it, and the loop ends after its
        /// current pass and sleep.
        /// </summary>
        private readonly AtomicBool _running = new AtomicBool();

        private IMeasurementHandler _handler;

        private readonly DemoAnalyzer _device;
        /// <summary>
        /// Serializes the request and stop methods against each other; the generation thread reads
        /// the flags and _state without taking it.
        /// </summary>
        private readonly object _mutex = new object();
        /// <summary>
        /// Remaining budget in simulated milliseconds, drained by Tick and replaced by
        /// SetStepDuration.
        /// </summary>
        private int _maxStepInMS = MinimalMaxStepSizeMS;
        /// <summary>
        /// When set, the next discharge pass uses a 250 ms step instead of 25000 ms, so data right
        /// after a start or current change arrives quickly.
        /// </summary>
        private bool _currentChangeComing = true;

        private DischargeDataGenerator _discharger;
        private ChargeDataGenerator _charger;
        /// <summary>
        /// Whichever of _charger or _discharger is active, or null when idle; SaveCurrentState and
        /// the restore read and write the counters through it.
        /// </summary>
        private DataGenerator _generator;
        private DemoParameters _parameters;
        /// <summary>
        /// Total simulated milliseconds passed to the handler; sent as IdleData.TimeMS.
        /// </summary>
        private ulong _ticksCount;

        /// <summary>
        /// Set by StartCharging; while false, a charge pass sends idle data instead of charge data.
        /// </summary>
        private readonly AtomicBool _sendChargeData = new AtomicBool();
        /// <summary>
        /// True only for channel 0, and passed on to each ChargeDataGenerator it creates.
        /// </summary>
        private readonly bool _generateChargeCurrentOutput;

        /// <summary>
        /// Multiples of MilliSecondsPerTick by which one pass of the charge, discharge and idle
        /// handler advances simulated time.
        /// </summary>
        private const int ChargeTimeMultiplier = 200;
        private const int DischargeTimeMultiplier = 100;
        private const int IdleTimeMultiplier = 40;

        private DemoChannelState _state;
        /// <summary>
        /// Request flags set by caller threads and consumed by HandleIdleState; volatile so the
        /// generation thread sees them without the lock.
        /// </summary>
        private volatile bool _startDischarger;
        /// <summary>
        /// Whether the last discharge current request was clamped to the device peak.
        /// </summary>
        private volatile bool _dischargeClipping;
        private volatile bool _startCharger;
        private double _batteryVoltage;
        /// <summary>
        /// Set by RestoreLastState when the saved state was not Idle; cleared by
        /// TryRestorePeviousMeasurement.
        /// </summary>
        private bool _mustRestore;

        public override TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics { get; } = new TransactionManagerStatistics<BMSTransaction>();

        public DemoChannel(int id, DemoAnalyzer device)
            : base(id, device)
        {
            _device = device;
            _generateChargeCurrentOutput = (id == 0);
        }

        /// <summary>
        /// Restoring comes first: a saved non-idle state skips Reset, which would otherwise
        /// overwrite the restored voltage with the default parameters' MinimumVoltage.
        /// </summary>
        public override void Initialize(IMeasurementHandler channelHandler)
        {
            _handler = channelHandler;
            RestoreLastState();
            if (!_mustRestore)
            {
                Reset();
            }
            StartDataGenerationThread();
        }

        private void RestoreLastState()
        {
            // Without a store nothing is restored and _mustRestore stays false, so Initialize
            // resets.
            IVariableStore store = _handler as IVariableStore;
            if (store == null) return;
            string value;
            if (store.TryGetValue(SlotVoltageKey, out value))
            {
                // SaveCurrentState writes this with the invariant culture, so it is parsed the
                // same way; an unparsable value throws out of Initialize.
                _batteryVoltage = double.Parse(value, CultureInfo.InvariantCulture);
            }

            if (store.TryGetValue(CurrentStateKey, out value))
            {
                // Enum.Parse throws on a name that is not a DemoChannelState member. Only whether
                // the state was non-idle is kept; the next start request decides which generator
                // receives the counters.
                DemoChannelState state = (DemoChannelState)Enum.Parse(typeof(DemoChannelState), value);
                _mustRestore = state != DemoChannelState.Idle;
            }
        }

        private void StartDataGenerationThread()
        {
            _running.Set(true);
            // The thread is named after the device's unique identifier and this channel's ID.
            Core.Utils.StartGlobalThread(DoDataGeneration, String.Format("{0} {1} Data Generator", _device.UniqueIdentifier, ID), true, ApartmentState.MTA);
        }

        public override void Disconnected(string source)
        {
            StopThread();
        }

        public override void NotifyConnected()
        {
            _handler.LogMessage(MessageType.Info, Strings.DeviceConnectedSuccessfully);            
        }

        public override void NotifyDisconnected()
        {
            _handler.LogMessage(MessageType.Info, Strings.DeviceDisconnected);            
        }

        public override void NotifyReconnected()
        {
            _handler.LogMessage(MessageType.Info, Strings.DeviceReconnected);            
        }

        public override void NotifyConnectionFailed(string errorMessage)
        {
            _handler.LogMessage(MessageType.Info, Core.Utils.Format(Strings.DeviceConnectionFailed, errorMessage));          
        }

        private void StopThread()
        {
            _running.Reset();
        }

        internal void Reset()
        {
            // Clears pending requests and drops generators so the thread sees Idle on its next
            // pass; SetUsedParameters then resets the voltage to a fresh DemoParameters'
            // MinimumVoltage.
            _startCharger = _startDischarger = false;
            _state = DemoChannelState.Idle;
            _charger = null;
            _discharger = null;
            SetUsedParameters(new DemoParameters());
        }

        public override void SetLedState(LedState state, LedColor color)
        {
        }

        /// <summary>
        /// A request that is set but not yet picked up by the thread counts as busy, so a second
        /// request is refused.
        /// </summary>
        private bool IsTrueIdle()
        {
            return _state == DemoChannelState.Idle && !_startDischarger && !_startCharger;
        }

        public override bool IsBusy
        {
            get
            {
                return !IsTrueIdle();
            }
        }

        public void SetUsedParameters(DemoParameters parameters)
        {
            _parameters = parameters;
            // Every parameter change resets the simulated battery to that parameter set's minimum
            // voltage.
            _batteryVoltage = _parameters.MinimumVoltage;
        }

        /// <summary>
        /// Non-positive values are ignored; a positive value replaces the remaining Tick budget
        /// rather than adding to it.
        /// </summary>
        public void SetStepDuration(int stepInMilliSeconds)
        {
            if (stepInMilliSeconds > 0)
            {
                SetMaxStepInMS(stepInMilliSeconds);
            }
        }

        private void SetMaxStepInMS(int maxStep)
        {
            _maxStepInMS = maxStep;
        }

        public bool PrepareDischarging(DischargeOptions options)
        {
            lock (_mutex)
            {
                // Refused while any request is pending or a run is active; the discharge actually
                // starts on the thread's next idle pass, which raises
                // DischargeEvents.PrepareReady.
                if (!IsTrueIdle()) return false;            
                _startDischarger = true;
                _dischargeClipping = false;
                return true;
            }
        }

        public bool SetDischargeCurrent(double current)
        {
            lock (_mutex)
            {
                // Accepted only during an active discharge that has a generator.
                if (_state != DemoChannelState.Discharging) return false;
                if (_discharger == null) return false;

                // Makes the next discharge pass use the short 250 ms step.
                _currentChangeComing = true;
                // Requests above the device peak are clamped. HardwareClippingEnabled fires on every
                // clamped call; HardwareClippingDisabled fires once, when a request drops below the peak.
                if (current > _device.DeviceRatings.DischargeCurrentPeak)
                {
                    _dischargeClipping = true;
                    current = _device.DeviceRatings.DischargeCurrentPeak;
                    _handler.DischargeEvent(DischargeEvents.HardwareClippingEnabled, EventArgs.Empty);
                }
                else if (_dischargeClipping && current < _device.DeviceRatings.DischargeCurrentPeak)
                {
                    _dischargeClipping = false;
                    _handler.DischargeEvent(DischargeEvents.HardwareClippingDisabled, EventArgs.Empty);
                }

                // The clamped value goes to the generator, and its result is returned. With
                // DemoAnalyzer's peak of 22: 30 is clamped to 22 and raises Enabled; a following
                // 22 is neither above nor below the peak, so clipping stays on; 20 then raises
                // Disabled.
                return _discharger.SetDischargeCurrent(current);
            }
        }

        public bool StopDischarge()
        {
            lock (_mutex)
            {
                if (_state != DemoChannelState.Discharging) return false;
                // The stop takes effect on the generation thread's next pass, which raises
                // DischargeEvents.Stopped.
                _discharger.MustStop = true;
                return true;
            }
        }

        public IDevice DischargeDevice
        {
            get { return _device; }
        }

        public bool IsDischargerPresent
        {
            get { return true; } // for Demo, always present
        }

        public DischargerVersion DischargerVersion
        {
            get { return DischargerVersion.Demo; }
        }

        public bool IsDischarging
        {
            get { return _state == DemoChannelState.Discharging; }
        }

        /// <summary>
        /// The Cast expects every channel of the device to be a DemoChannel, as DemoAnalyzer
        /// creates them; this channel is in that list too.
        /// </summary>
        public bool IsDischargerAvailable
        {
            // must check other channels because they might have a running measurement
            get { return (_state == DemoChannelState.Idle && !_device.MeasurmentChannels.Cast<DemoChannel>().Any(c => c.IsDischarging)); }
        }

        /// <summary>
        /// A fixed 1 Hz is reported; generation itself is paced by MilliSecondsPerTick.
        /// </summary>
        double IDischargeChannel.DataPointRateHz
        {
            get { return 1.0; }
        }

        public bool StartCharging(double adapterOutputVoltage, bool enableChargeCurrentRouting, bool enableChargeSignalRouting, bool sendChargeData = true)
        {
            lock (_mutex)
            {
                // Same rule as PrepareDischarging; StartCharge on the generation thread raises
                // ChargeEvents.StartSuccess.
                if (!IsTrueIdle()) return false;
                _sendChargeData.Set(sendChargeData);
                _startCharger = true;
                return true;
            }
        }

        public bool StopCharging()
        {
            lock (_mutex)
            {
                if (_state != DemoChannelState.Charging) return false;
                // Charge data stops at once; the next pass sees MustStop, switches to Idle and
                // raises ChargeEvents.Stopped.
                _sendChargeData.Reset();
                _charger.MustStop = true;
                return true;
            }
        }

        public IDevice ChargeDevice
        {
            get { return _device; }
        }

        public bool IsChargerPresent
        {
            get { return true; }
        }

        public bool IsCharging
        {
            get { return _state == DemoChannelState.Charging; }
        }

        public bool IsChargerAvailable
        {
            // Unlike IsDischargerAvailable, other channels are not checked.
            get { return _state == DemoChannelState.Idle; }
        }

        public bool CanRouteChargeCurrent
        {
            get { return true; }
        }

        double IChargeChannel.DataPointRateHz
        {
            get { return 1.0; }
        }

        /// <summary>
        /// Each stop method rechecks the state under the lock, so a run that ends between the check
        /// and the call just returns false.
        /// </summary>
        public override void Stop()
        {
            if (IsDischarging)
            {
                StopDischarge();
            }
            if (IsCharging)
            {
                StopCharging();
            }
        }

        public override IChannelData AnalogDataValues
        {
            get { return null; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopThread();
            }
        }

        /// <summary>
        /// Each pass handles the current state, saves state and then sleeps 250 ms; an exception is
        /// logged and the loop goes on, and state is still saved for that pass.
        /// </summary>
        private void DoDataGeneration()
        {
            while (_running)
            {
                try
                {
                    switch (_state)
                    {
                        case DemoChannelState.Idle:
                            {
                                HandleIdleState();
                                break;
                            }
                        case DemoChannelState.Charging:
                            {
                                HandleChargeState();
                                break;
                            }
                        case DemoChannelState.Discharging:
                            {
                                HandleDischargeState();
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    LogException(Source.MeasurementData, ex);
                }
                SaveCurrentState();
                Thread.Sleep(MilliSecondsPerTick);
            }
        }

        private void SaveCurrentState()
        {
            IVariableStore store = _handler as IVariableStore;
            if (store == null) return;
            store.SetValue(SlotVoltageKey, _batteryVoltage.ToString(CultureInfo.InvariantCulture));
            store.SetValue(CurrentStateKey, _state.ToString());
            if (_generator == null) return;
            store.SetValue(RunningCapacityKey, _generator.RunningCapacity.ToString(CultureInfo.InvariantCulture));
            store.SetValue(RunningEnergyKey, _generator.RunningEnergy.ToString(CultureInfo.InvariantCulture));
            store.SetValue(RunningTimeMS, _generator.GenerationTimeMS.ToString());
        }

        /// <summary>
        /// Returns the simulated milliseconds actually advanced. While budget remains, a step
        /// larger than it becomes budget minus 250 (at least 250) and is subtracted: from 1000 with
        /// idle steps of 10000 this gives 750 (budget 250), then 250 (budget 0), then full 10000
        /// steps until SetStepDuration refills it. A step within the budget just reduces it, e.g.
        /// 250 from 1000 leaves 750.
        /// </summary>
        private int Tick(int normalTickMS)
        {
            int ms = normalTickMS;
            if (ms > _maxStepInMS && _maxStepInMS > 0)
            {
                ms = _maxStepInMS > MilliSecondsPerTick ? _maxStepInMS - MilliSecondsPerTick : MilliSecondsPerTick;
            }

            if (ms <= _maxStepInMS)
            {
                _maxStepInMS -= ms;
            }

            _handler.Tick(ms);
            _ticksCount += (ulong)ms;

            return ms;

        }

        /// <summary>
        /// Start requests win over idle data, discharge before charge; the idle step is still
        /// advanced afterwards, so a start pass also moves time by up to 10000 ms.
        /// </summary>
        private void HandleIdleState()
        {
            if (_startDischarger)
            {
                StartDischarge();
            }
            else if (_startCharger)
            {
                StartCharge();
            }
            else
            {
                GenerateIdleData();
            }

            Tick(MilliSecondsPerTick * IdleTimeMultiplier);
        }

        private void GenerateIdleData()
        {
            SendDeviceAvailability(true, true);
            // Both charger and discharger are announced available before every idle data point.
            SendIdleData();
        }

        private void SendDeviceAvailability(bool charger, bool discharger)
        {
            _handler.IdleEvent(IdleEvents.ChargerAvailable, new IdleAvailabilityEventArgs(charger));
            _handler.IdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(discharger));
        }

        private void SendIdleData()
        {
            try
            {
                // The pooled object is released as soon as IdleEvent returns.
                IdleData data = ObjectPool.New<IdleData>();
                data.TimeMS = _ticksCount;
                data.VBat = _batteryVoltage;
                _handler.IdleEvent(IdleEvents.IdleData, new IdleDataEventArgs(data));
                data.Release();
            }
            catch (InvalidOperationException)
            {
                // Shutdown
            }
        }

        private void StartCharge()
        {
            // Runs on the generation thread; both availabilities are announced false for the run.
            _state = DemoChannelState.Charging;
            _startCharger = false;
            _generator = _charger = new ChargeDataGenerator(_parameters, _generateChargeCurrentOutput);
            SendDeviceAvailability(false, false);
            // Restore runs after the generator exists and before StartSuccess, so the first
            // data already carries the resumed counters.
            TryRestorePeviousMeasurement();
            _handler.ChargeEvent(ChargeEvents.StartSuccess, EventArgs.Empty);
        }

        private void HandleChargeState()
        {
            // A stop request is handled at the start of a pass, so no charge data is sent on that
            // pass.
            if (_charger.MustStop)
            {
                StopCharge();
            } 
            else
            {
                GenerateChargeData();
            }
        }

        private void GenerateChargeData()
        {
            // Up to 50000 ms (250 × 200) per pass; the handler's clock advances before GetData and
            // the generator's after it.
            int timeMS = Tick(MilliSecondsPerTick * ChargeTimeMultiplier);
            IChargerData currentData = _charger.GetData();
            // The channel voltage follows the generator, so idle data after a stop carries the
            // last charge voltage.
            UpdateBatteryVoltage(currentData.VBat);
            if (_sendChargeData)
            {
                Debug(Source.MeasurementData, "Battery Voltage: {0}, Charge Current: {1}, Capacity: {2}, Energy: {3}",
                    _batteryVoltage, currentData.ChargeCurrent, currentData.Capacity_Ah, currentData.Energy_Wh);
                _handler.ChargeEvent(ChargeEvents.ChargeData, new ChargeDataEventArgs(currentData));
                currentData.Release();
            }
            else
            {
                SendIdleData();
            }
            _charger.Tick((ulong)timeMS);            
        }

        private void StopCharge()
        {
            // Idle is set before Stopped is raised, so handlers reacting to it already see
            // IsCharging false; one 250 ms step is advanced.
            _state = DemoChannelState.Idle;
            _generator = _charger = null;
            Tick(MilliSecondsPerTick);
            _handler.ChargeEvent(ChargeEvents.Stopped, EventArgs.Empty);
        }

        private void StartDischarge()
        {
            _state = DemoChannelState.Discharging;
            _startDischarger = false;
            _currentChangeComing = true;
            // CurrentApplied is handed to the generator so it can raise
            // DischargeEvents.CurrentApplied through the handler.
            _generator = _discharger = new DischargeDataGenerator(_parameters, CurrentApplied);
            SendDeviceAvailability(false, false);
            TryRestorePeviousMeasurement();
            _handler.DischargeEvent(DischargeEvents.PrepareReady, EventArgs.Empty);
        }

        private void CurrentApplied()
        {
            _handler.DischargeEvent(DischargeEvents.CurrentApplied, EventArgs.Empty);
        }

        private void HandleDischargeState()
        {
            if (_discharger.MustStop)
            {
                StopDischarger();
            }
            else
            {
                GenerateDischargeData();
            }
        }

        private void StopDischarger()
        {
            _state = DemoChannelState.Idle;
            _generator = _discharger = null;
            Tick(MilliSecondsPerTick);
            _handler.DischargeEvent(DischargeEvents.Stopped, EventArgs.Empty);
        }

        private void GenerateDischargeData()
        {
            // 250 ms right after a start or a current change, otherwise 25000 ms (250 × 100); the
            // flag is cleared at the end of the pass.
            int timeMS = Tick(_currentChangeComing ? MilliSecondsPerTick : MilliSecondsPerTick * DischargeTimeMultiplier);

            IDischargerData dischargeData = _discharger.GetData();

            // The VBatUnLoad value becomes the channel voltage used by idle data and
            // SaveCurrentState.
            UpdateBatteryVoltage(dischargeData.VBatUnLoad);

            Debug(Source.MeasurementData, "Battery Voltage: {0}, Discharge Current: {1}, Capacity: {2}, Energy: {3}",
                _batteryVoltage, dischargeData.DischargeCurrent, dischargeData.Capacity_Ah, dischargeData.Energy_Wh);

            _handler.DischargeEvent(DischargeEvents.DischargeData, new DischargeDataEventArgs(dischargeData));
            dischargeData.Release();
            _discharger.Tick((ulong)timeMS);
            _currentChangeComing = false;
        }

        private void UpdateBatteryVoltage(double voltage)
        {
            _batteryVoltage = voltage;
        }

        /// <summary>
        /// Applies saved counters to whichever generator just started, charge or discharge. A
        /// missing key leaves the generator's own value, and a value that fails to parse is logged
        /// and replaced by 0. _mustRestore is cleared even without a store or generator, so this
        /// runs at most once after Initialize.
        /// </summary>
        private void TryRestorePeviousMeasurement()
        {
            IVariableStore store = _handler as IVariableStore;
            if (!_mustRestore)
            {
                // no previous measurement running
                return;
            }

            if (_generator != null && store != null)
            {
                double value;
                string textValue;
                if (store.TryGetValue(RunningCapacityKey, out textValue))
                {
                    // Float with AllowThousands under the invariant culture reads back what
                    // SaveCurrentState wrote with ToString(InvariantCulture).
                    if (!double.TryParse(textValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                    {
                        _device.Log(Source.DeviceManager, new FormatException("capacity " + textValue + " is not a valid double"), "failed to restore demo channel data");
                        _generator.RunningCapacity = 0;
                    }
                    else
                    {
                        _generator.RunningCapacity = value;
                    }
                }

                if (store.TryGetValue(RunningEnergyKey, out textValue))
                {
                    if (!double.TryParse(textValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                    {
                        _device.Log(Source.DeviceManager, new FormatException("energy " + textValue + " is not a valid double"), "failed to restore demo channel data");
                        _generator.RunningEnergy = 0;
                    }
                    else
                    {
                        _generator.RunningEnergy = value;
                    }
                }

                if (store.TryGetValue(RunningTimeMS, out textValue))
                {
                    ulong timeMs;
                    // Written with the default ToString and parsed with the default ulong rules.
                    if (!ulong.TryParse(textValue, out timeMs))
                    {
                        _device.Log(Source.DeviceManager, new FormatException("time " + textValue + " is not a valid long"), "failed to restore demo channel data");
                        _generator.GenerationTimeMS = 0;
                    }
                    else
                    {
                        _generator.GenerationTimeMS = timeMs;
                    }
                }
            }
            _mustRestore = false;
        }
    }
}
