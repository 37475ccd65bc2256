/*
 * Runs one device channel that can charge a battery, discharge it through a shared inverter and
 * pass BMS traffic to the device. Raw samples come in through AddDataPoint, are checked and pushed
 * into two queues: a long-period queue for reported values and limit checks, and a short-period
 * queue for current regulation. Each short-queue interval runs ShortQueueIntervalUpdate, which
 * sends data at most once per second and then advances StateProcess. Public requests such as
 * StartCharging, PrepareDischarging and StopDischarge only write _requestedChannelState;
 * StateProcess acts on that request, walks the start, run and abort states through
 * DoStateTransition, and clears the request once the target is reached. Inverter replies arrive
 * asynchronously in DischargeStatusCatcher, which sets the status and flags that the state machine
 * and the regulator poll on later ticks.
 */
using System;
using System.Linq;
using System.Threading;

using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Filters;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.BA750.Communication;
using BelnoRo.Text;

namespace BelnoRo.Devices.BA750.Channels
{
    /// <summary>
    /// Represents the BA750 specific implementation of a devices channel
    /// </summary>
    internal class DeviceChannel : MeasurementChannel, ICombinedChannel, IBMSChannel
    {
        #region data

        private const double MaxRatedDischargeCurrentDiviation = 0.005;

        /// <summary>
        /// Contains the threshold for requesting a faster set discharge current request.
        /// </summary>
        private const double FastSwitchThreshold = 0.1;

        /// <summary>
        /// The small discharge current increase steps.
        /// </summary>
        private const double SmallStepIncrease = 0.002;

        /// <summary>
        /// The minimum discharge current for gain calculation.
        /// </summary>
        private const double MinimumCurrentForGainCalculation = 0.25;

        /// <summary>
        /// The gain multiplier.
        /// </summary>
        private const double GainMultiplier = 0.55;

        /// <summary>
        /// The default impedance gain
        /// </summary>
        private const double DefaultImpedanceGain = 1d;

        /// <summary>
        /// The high impedance gain.
        /// </summary>
        private const double HighImpedanceGain = 0.3d;

        /// <summary>
        /// The default impedance level.
        /// </summary>
        private const double DefaultImpedanceLevel = 100d;

        /// <summary>
        /// The high impedance level.
        /// </summary>
        private const double HighImpedanceLevel = 400d;

        /// <summary>
        /// Contains the maximum start discharge duration after the all ready response from the inverter.
        /// </summary>
        private const int DischargeStartTimeoutAfterAllReady = 4000;

        /// <summary>
        /// Contains the current difference where a discharge current update will be forced.
        /// </summary>
        private const double CurrentDifferenceForceQuickUpdate = 0.200d;

        /// <summary>
        /// Contains the voltage difference where a discharge current update will be forced.
        /// </summary>
        private const double VoltageDifferenceForceQuickUpdate = 0.200d;

        /// <summary>
        /// Contains the maximum time in seconds where the discharger has to respond, after requesting it to start discharging.
        /// </summary>
        private const int DischargerDetectTimeout = 40;

        /// <summary>
        ///The complete time allowend for stopping a discharge
        /// </summary>
        private const int StoppingDischargeOverallTime = 3;

        /// <summary>
        /// Contains the maximum allowed correction factor. If more current needs to be requested, then it's better
        /// that we abort.
        /// </summary>
        private const double MaximumCorrectionFactorAllowed = 10;

        /// <summary>
        /// Contains the near battery end detection voltage.
        /// </summary>
        private const double NearBatteryEndDetectionVoltage = 21.0d;

        /// <summary>
        /// Contains the critical temperature spacing. After the critical temperature is detected once, the temperature must drop this much
        /// before the critical temperature is reset.
        /// </summary>
        private const int CriticalTemperatureSpacing = 5;

        /// <summary>
        /// Contains the current which is sent to empty the discharge conductors after a discharge.
        /// </summary>
        private const double EmptyDischargeConductorsCurrent = 3;

        /// <summary>
        /// Contains the maximum amount of discharger status retries before restarting the discharging process.
        /// </summary>
        private const int DischargerNoResponseStatusRetry = 10;

        /// <summary>
        /// Contains the maximum amount of discharger limit set to the same value before restarting the discharging process.
        /// </summary>
        private const int DischargerSameCurrentSetRetry = 60;

        /// <summary>
        /// Contains the amount of ticks required before we request the discharger status.
        /// </summary>
        private const int RequestDischargerStatusTicks = 4;

        /// <summary>
        /// Determines the amount of current difference required between the current that's already discharged, and the one to be discharged, to set a new current.
        /// </summary>
        private const double NewDischargeCurrentDifference = 0.001;

        /// <summary>
        /// The near battery end debounce time.
        /// </summary>
        private const int NearBatteryEndDebounce = 10;

        /// <summary>
        /// The near battery end current debounce time.
        /// </summary>
        private const int DischargeCurrentDebounce = 10;

        /// <summary>
        /// The maximum boosts allowed.
        /// </summary>
        private const int MaximumBoosterRetries = 6;

        /// <summary>
        /// The invalidate discharge debounce m s reset value.
        /// </summary>
        private const int InvalidateDischargeDebounceMSResetValue = 4000;

        /// <summary>
        /// The invalidate charge debounce m s reset value.
        /// </summary>
        private const int InvalidateChargeDebounceMSResetValue = 4000;

        /// <summary>
        /// The data send blackout time.
        /// After a reconnect or measurement start, the data point only available after this blackout time.
        /// </summary>
        private const int DataSendBlackoutMS = 1500;

        /// <summary>
        /// The minimum inverter's low voltage which for detecting a V5 discharger.
        /// </summary>
        private const double MinInverter5V = 4.5;

        /// <summary>
        /// The minimum inverter's low voltage which for detecting a v3 discharger.
        /// </summary>
        private const double MinInverter3V = 3d;

        /// <summary>
        /// The minimum inverter's high voltage for detecting a discharger.
        /// </summary>
        private const double MinInverter12V = 8d;

        /// <summary>
        /// Contains the last send data time.
        /// </summary>
        private ulong _lastSendDataTime;

        /// <summary>
        /// Averaging queue that supplies every reported value, the idle, charge and discharge data
        /// and the hardware limit checks. Its MilliSecondPassed clock is also the time base for the
        /// one-second send interval and for the discharge and charge start times.
        /// </summary>
        private readonly ChannelDataQueue _longPeriodChannelData;


        /// <summary>
        /// Shorter averaging queue that feeds the discharge current regulator and the discharger
        /// version detection. Its UpdateIntervalPassed event, subscribed in Initialize, is the tick
        /// that runs ShortQueueIntervalUpdate and so drives the whole state machine.
        /// </summary>
        private readonly ChannelDataQueue _currentCalculationLoop;
        /// <summary>
        /// Smoothing factor for the Q estimate in GetCorrectedCurrent: each learning step moves Q
        /// 15 % of the way from its old value toward the new deviation r.
        /// </summary>
        private const double CurrentAlphaIIR = 0.15d;
        /// <summary>
        /// Base tolerance rr for setpoints of 1.5 and above; GetCorrectedCurrent scales every rr by
        /// an impedance-dependent gain before using it.
        /// </summary>
        private const double HighCurrentCorrectionR = 0.1d;
        /// <summary>
        /// Tolerance rr that GetCorrectedCurrent picks for setpoints below CurrentAlphaIIR.
        /// </summary>
        private const double LowCurrentCorrectionR = 0.05d;
        /// <summary>
        /// Tolerance rr that GetCorrectedCurrent picks for setpoints from CurrentAlphaIIR up to,
        /// but not including, 1.5.
        /// </summary>
        private const double UltraLowCurrentCorrectionR = 0.02d;
        /// <summary>
        /// Minimum gain K for setpoints of 1 and above; at or below it GetCorrectedCurrent makes no
        /// adjustment.
        /// </summary>
        private const double HighCurrentRegulationKThreshold = 0.0075d;
        /// <summary>
        /// Minimum gain K for setpoints below 1; at or below it GetCorrectedCurrent makes no
        /// adjustment.
        /// </summary>
        private const double LowCurrentRegulationKThreshold = 0.001d;

        /// <summary>
        /// Previous discharge sample that was sent; CalculateDischargeData integrates Ah and Wh
        /// from it to the new sample. It is cleared on entering and leaving discharge, so each run
        /// integrates from zero.
        /// </summary>
        private DischargerData _lastSendDischargeData;
        /// <summary>
        /// Previous charge sample that was sent; CalculateChargeData integrates from it. It is
        /// cleared in EnterCharging and ExitCharging, so each charge integrates from zero.
        /// </summary>
        private ChargerData _lastSendChargeData;

        /// <summary>
        /// Receiver of all channel events, ticks and log messages. It is null until Initialize, so
        /// every Do* helper calls it with ?. and the Initializing state waits for it.
        /// </summary>
        private IMeasurementHandler _handler;

        /// <summary>
        /// Owning device, which holds the inverter, relays, registers, LEDs and BMS interface;
        /// every call to it passes this channel's ChannelID.
        /// </summary>
        private readonly Device _device;

        /// <summary>
        /// The maxium voltage difference allowed for a point to be valid quick  queue/ unload
        /// </summary>
        private const double MaxVoltageUnloadDiff = 2d;

        /// <summary>
        /// Absolute ceiling for one unloaded voltage reading in SanityCheckPacket, checked in
        /// addition to the allowed difference from the queue value.
        /// </summary>
        private const double MaxVoltageUnload = 69d;

        /// <summary>
        /// The maxium voltage difference allowed for a point to be valid quick  queue/ loss
        /// </summary>
        private const double MaxVoltageLossDiff = 3d;

        /// <summary>
        /// Absolute ceiling for one voltage-loss reading in SanityCheckPacket, checked only while
        /// discharging.
        /// </summary>
        private const double MaxVoltageLoss = 10d;

        /// <summary>
        /// Largest allowed jump between a sample's charge current and the queue's charge current in
        /// SanityCheckPacket.
        /// </summary>
        private const double MaxChargeCurrentDiff = 5d;

        /// <summary>
        /// Absolute ceiling for one charge current reading in SanityCheckPacket.
        /// </summary>
        private const double MaxChargeCurrent = 7d;

        /// <summary>
        /// Largest allowed jump between a sample's averaged discharge current and the queue's
        /// discharge current, checked only while discharging.
        /// </summary>
        private const double MaxDischargeCurrentDiff = 5d;

        /// <summary>
        /// Absolute ceiling for one averaged discharge current reading, checked only while
        /// discharging.
        /// </summary>
        private const double MaxDischargeCurrent = 38d;

        /// <summary>
        /// Determines how long the disconnection jitter is.
        /// </summary>
        private const int ACCableDebounceTime = 50;

        #endregion

        #region fields

        /// <summary>
        /// Determines whether the button is pressed or not.
        /// </summary>
        private readonly AtomicBool _buttonPushed = new AtomicBool();

        /// <summary>
        /// Determines whether the booster is ready or busy.
        /// Busy means that the booster is boosting.
        /// 
        /// Will be set by the response for BA750 protocol packets, where it will be reset
        /// when the booster is busy, and set when booster is ready.
        /// </summary>
        private readonly AtomicBool _boostConverterReady = new AtomicBool(true);

        /// <summary>
        /// Determines whether the boost converter has a error condition.
        /// </summary>
        private readonly AtomicBool _boostConverterFault = new AtomicBool();

        /// <summary>
        /// Determines whether the AC Cable is connected or not.
        /// </summary>
        private readonly AtomicBool _acCableConnected = new AtomicBool();
                
        /// <summary>
        /// Contains the last io state.
        /// </summary>
        private readonly AtomicEnum<ChannelBitmask> _lastIoState = new AtomicEnum<ChannelBitmask>(ChannelBitmask.None);

        /// <summary>
        /// Contains the discharge start time.
        /// </summary>
        private readonly AtomicULong _dischargeStartTime = new AtomicULong(ulong.MaxValue);

        /// <summary>
        /// Options from the last PrepareDischarging call, or defaults when it was passed null;
        /// SampleRawData decides whether StopDischarge ends the raw sample dump that
        /// PrepareDischarging started.
        /// </summary>
        private DischargeOptions _dischargeOptions;

        /// <summary>
        /// Contains the discharger's status result.
        /// </summary>
        private readonly AtomicObject<IDischargerStatus> _dischargerStatus = new AtomicObject<IDischargerStatus>();

        /// <summary>
        /// Determines whether we're allowed to parse the discharger status for possible responses or hardware warnings.
        /// This gets raised on the first set-current that's executed successfully.
        /// </summary>
        private readonly AtomicBool _mayValidateInverterStatus = new AtomicBool();

        /// <summary>
        /// Determines whether the discharger hardware has clipping.
        /// </summary>
        private readonly AtomicBool _hardwareClipping = new AtomicBool();

        /// <summary>
        /// Set after the first successful SetDischargeCurrent with a positive setpoint; the next
        /// valid status reply while discharging then raises _mayValidateInverterStatus.
        /// </summary>
        private readonly AtomicBool _firstTimeCurrentSet = new AtomicBool();
        
        /// <summary>
        /// Determines whether the discharger hardware has DC error.
        /// </summary>
        private readonly AtomicBool _hardwareDcError =new AtomicBool();

        /// <summary>
        /// Determines whether the discharger has AC error.
        /// </summary>
        private readonly AtomicBool _hardwareAcError = new AtomicBool();

        /// <summary>
        /// Determines whether near battery end is detected or not.
        /// </summary>
        private readonly AtomicBool _nearBatteryEnd = new AtomicBool();

        /// <summary>
        /// Counts consecutive ticks on which CheckNearBatteryEnd saw every near-end condition. It
        /// is zeroed on any tick that misses one, and _nearBatteryEnd is raised once the count
        /// reaches NearBatteryEndDebounce.
        /// </summary>
        private readonly AtomicInt _nearBatteryEndDebounce = new AtomicInt();

        /// <summary>
        /// Determines whether discharger critical temperature has been reached once.
        /// </summary>
        private readonly AtomicBool _criticalTemperature = new AtomicBool();

        /// <summary>
        /// Determines whether the current set change was successful.
        /// </summary>
        private readonly AtomicBool _currentChangeSetSuccessfull = new AtomicBool();

        /// <summary>
        /// Raised when UpdateDischargeCurrent takes a new setpoint; the next non-null status reply
        /// while Discharging raises the CurrentApplied event and clears it, so each change is
        /// confirmed once.
        /// </summary>
        private readonly AtomicBool _dischargeCurrentChanged = new AtomicBool();

        /// <summary>
        /// Raised when a status reply reports a change in DC power clipping; while set,
        /// GetCorrectedCurrent holds back upward corrections. A new setpoint, a status with an
        /// error code, or an applied correction clears it.
        /// </summary>
        private readonly AtomicBool _dischargeLimitApplied = new AtomicBool();

        /// <summary>
        /// Setpoint the regulator is working toward. It is copied from _newDischargeCurrent when
        /// the two differ by at least NewDischargeCurrentDifference.
        /// </summary>
        private readonly AtomicDouble _setDischargeCurrent = new AtomicDouble();
        /// <summary>
        /// Latest setpoint accepted by SetDischargeCurrent. It is also the value resent when a
        /// version-2 status reports that the current was not applied.
        /// </summary>
        private readonly AtomicDouble _newDischargeCurrent = new AtomicDouble();
        /// <summary>
        /// Corrected current actually sent to the discharger. It differs from the setpoint by the
        /// learned correction and is clamped so it never stays negative.
        /// </summary>
        private readonly AtomicDouble _appliedDischargeCurrent = new AtomicDouble();

        /// <summary>
        /// Ratio of applied to requested current after each correction. A new setpoint is first
        /// scaled by it, and a value above MaximumCorrectionFactorAllowed ends the discharge.
        /// Example: applied 4.4 for requested 4 gives 1.1.
        /// </summary>
        private readonly AtomicDouble _correctionFactor = new AtomicDouble(1);

        /// <summary>
        /// Counts booster restarts after a fault in the current StartingDischargeBooster run; it is
        /// reset on each entry to that state.
        /// </summary>
        private readonly AtomicInt _boosterRetries = new AtomicInt();

        /// <summary>
        /// Counts resends of the applied current while the previous request is still unanswered. It
        /// is reset after each successful send, and UpdateDischargeCurrent fails once it reaches
        /// DischargerNoResponseStatusRetry.
        /// </summary>
        private readonly AtomicInt _dischargerStatusRetries = new AtomicInt();

        /// <summary>
        /// Counts regulator ticks where the measurement was off the setpoint by more than half the
        /// applied current, for setpoints above 1. It is reset when the measurement is back in
        /// range and no limit hold is active; above DischargerSameCurrentSetRetry the discharge
        /// ends.
        /// </summary>
        private readonly AtomicInt _dischargerSetSameCurrent = new AtomicInt();

        /// <summary>
        /// Ticks left before a correction-factor or same-current failure is acted on. It starts at
        /// DischargeCurrentDebounce and is reloaded whenever both values are back in range.
        /// </summary>
        private readonly AtomicInt _dischargeCurrentEndDebounce = new AtomicInt(DischargeCurrentDebounce);

        /// <summary>
        /// Countdown of regulator ticks without a send before a plain status request goes out. It
        /// is reloaded to RequestDischargerStatusTicks after every status request and every applied
        /// set.
        /// </summary>
        private readonly AtomicInt _requestDischargerStatus = new AtomicInt();

        /// <summary>
        /// Tracks the packet counter of each sample; a true TryValidate result is what
        /// CheckPacketCount reports as lost packets.
        /// </summary>
        private readonly CounterSyncValidator _packetCountValidator = new CounterSyncValidator(0u, 8, CounterValidatorType.TriggerAlways, "Packet Counter");

        /// <summary>
        /// Tracks the device reset counter; a true TryValidate result leads to reading the reset
        /// registers.
        /// </summary>
        private readonly CounterSyncValidator _resetCounterValidator = new CounterSyncValidator(0u, 8, CounterValidatorType.TriggerChanged, "Reset Counter");

        /// <summary>
        /// Tracks the receive FIFO counter; a true TryValidate result leads on to the warning check
        /// in CheckFifoCount.
        /// </summary>
        private readonly CounterSyncValidator _rxBufferCounterValidator = new CounterSyncValidator(0u, 8, CounterValidatorType.TriggerChanged, "RX Buffered");

        /// <summary>
        /// Tracks the transmit FIFO counter; a true TryValidate result leads on to the warning
        /// check in CheckFifoCount.
        /// </summary>
        private readonly CounterSyncValidator _txBufferCounterValidator = new CounterSyncValidator(0u, 8, CounterValidatorType.TriggerChanged, "TX Buffered");

        /// <summary>
        /// Chosen in StartCharging. When false, SendChargerData sends idle data during charging
        /// instead of charge data.
        /// </summary>
        private readonly AtomicBool _sendChargeData = new AtomicBool();

        /// <summary>
        /// Set by Reconnected after a reset during discharge. GetCorrectedCurrent then sends the
        /// setpoint unchanged while the measured current stays under 0.5, and clears the flag once
        /// current flows again.
        /// </summary>
        private readonly AtomicBool _restoringDischarge = new AtomicBool();

        /// <summary>
        /// Filtered estimate X of the measured discharge current, moved toward each measurement by
        /// gain K in GetCorrectedCurrent; it starts at 0 in EnterDischarging.
        /// </summary>
        private readonly AtomicDouble _currentCorrectionX = new AtomicDouble();

        /// <summary>
        /// Deviation estimate Q that drives the gain. It is seeded with 0.5 in EnterDischarging,
        /// with the request in SetDischargeCurrent until status validation starts, and with the
        /// setpoint while restoring.
        /// </summary>
        private readonly AtomicDouble _currentCorrectionQ = new AtomicDouble();

        /// <summary>
        /// Gain K = Q / (Q + rr), always between 0 and 1 while Q and rr are positive. A larger K
        /// corrects faster; at or below the threshold no correction is made.
        /// </summary>
        private readonly AtomicDouble _currentCorrectionK = new AtomicDouble();

        /// <summary>
        /// Contains discharged Ah
        /// </summary>
        private readonly AtomicDouble _dischargeAh = new AtomicDouble();

        /// <summary>
        /// Contains the discharge Wh
        /// </summary>
        private readonly AtomicDouble _dischargeWh = new AtomicDouble();

        /// <summary>
        /// Contains the charge start time.
        /// </summary>
        private readonly AtomicULong _chargeStartTime = new AtomicULong(ulong.MaxValue);

        /// <summary>
        /// Raised by the charge scheduler through DoChargerEnable; StartingCharge waits for it
        /// before moving to Charging.
        /// </summary>
        private readonly AtomicBool _startCharger = new AtomicBool();
        
        /// <summary>
        /// Contains the charged Ah
        /// </summary>
        private readonly AtomicDouble _chargeAh = new AtomicDouble();

        /// <summary>
        /// Contains the charged Wh
        /// </summary>
        private readonly AtomicDouble _chargeWh = new AtomicDouble();

        /// <summary>
        /// Contains the device channels state.
        /// </summary>
        private readonly AtomicEnum<InternalSlotState> _channelState = new AtomicEnum<InternalSlotState>(InternalSlotState.Initializing);

        /// <summary>
        /// Pending request written by the public methods and read by StateProcess. Initializing
        /// means no request is pending, and DoStateTransition resets it to that value once the
        /// requested state has been entered.
        /// </summary>
        private readonly AtomicEnum<InternalSlotState> _requestedChannelState = new AtomicEnum<InternalSlotState>(InternalSlotState.Initializing);

        /// <summary>
        /// Determines whether the channel's state needs to be exit when we're about to leave from a state.
        /// </summary>
        private readonly AtomicBool _stateNeedsExit = new AtomicBool();

        /// <summary>
        /// Determines whether states are allowed to start their timeout debouncinging.
        /// </summary>
        private readonly AtomicLong _stateTimeout = new AtomicLong();

        /// <summary>
        /// Determines when on which we detected we in the StartDischarging (before BOOST completed) state.
        /// </summary>
        private readonly AtomicLong _dischargeStartingStateTimeout = new AtomicLong();

        /// <summary>
        /// Debounces the limit result of ValidateDischargeValues; ValidateDischarge acts only on
        /// what this filter returns.
        /// </summary>
        private readonly DebounceFilter _invalidateDischarge = new DebounceFilter(
            InvalidateDischargeDebounceMSResetValue,
            200);

        /// <summary>
        /// Debounces the limit result of ValidateChargeValues; ValidateCharge acts only on what
        /// this filter returns.
        /// </summary>
        private readonly DebounceFilter _invalidateCharge = new DebounceFilter(
            InvalidateChargeDebounceMSResetValue,
            200);
                
        /// <summary>
        /// Contains the ac cable disconnected debounce
        /// </summary>
        private readonly AtomicInt _acCableDebounce = new AtomicInt(ACCableDebounceTime);

        /// <summary>
        /// Step within the current inverter command exchange: check for a reply, wait, optionally
        /// request status, wait again, then resend. Each Inv* command method restarts it.
        /// </summary>
        private readonly AtomicEnum<InverterSubState> _inverterSubState = new AtomicEnum<InverterSubState>();

        /// <summary>
        /// Relay combination chosen in StartCharging and written in EnterCharging.
        /// </summary>
        private readonly AtomicEnum<RelayRegister> _chargeConfiguration = new AtomicEnum<RelayRegister>();
        #endregion
        
        #region constructor
        
        public DeviceChannel(
            int id,
            Device device)
            : base(id, device)
        {
            // Both queues get the same device and are filled from the same samples in
            // AddDataPoint, but the long one feeds reports and limits while the short one feeds
            // regulation and the tick.
            _device = device;
            _longPeriodChannelData = new ChannelDataQueue(
                1000,
                "LongPeriod",
                device);
            _currentCalculationLoop = new ChannelDataQueue(
                200,
                "CurrentLoopPeriod",
                device);
        }
        #endregion

        internal void SetCalibrationData(
            ICalibrationData calibrationData)
        {
            // Both queues need the same calibration, since limits and reports read the long queue
            // while the regulator reads the short one.
            _longPeriodChannelData.SetCalibrationData(ChannelID, calibrationData);
            _currentCalculationLoop.SetCalibrationData(ChannelID, calibrationData);
        }

        internal void AddDataPoint(
            ChannelDataPoint data)
        {
            // Order matters here: counters and IO flags are evaluated, and the sample is
            // sanity-checked, which also runs CalculateValues on it, before it enters either
            // queue.
            CheckPacketCounters(data);

            ProcessIOBitmask(data.ChannelBitmask);

            SanityCheckPacket(data, _longPeriodChannelData);

            _longPeriodChannelData.AddDataPoint(data, false);
                        
            _currentCalculationLoop.AddDataPoint(data, false);
        }

        private void CheckPacketCounters(
            ChannelDataPoint data)
        {
            // Each counter has its own validator, so a gap in one does not disturb the expected
            // values of the others.
            CheckPacketCount(data.PacketCounter);
            CheckResetCount(data.ResetCounter);
            CheckFifoCount(data.UsbTxFullCounter, _txBufferCounterValidator, "TX");
            CheckFifoCount(data.UsbRxFullCounter, _rxBufferCounterValidator, "RX");
        }

        private void CheckResetCount(
            byte resetCount)
        {
            // Only when the validator flags the reset counter are the device's reset registers
            // read; the cause is then logged asynchronously by _checkResetCause.
            if (!_resetCounterValidator.TryValidate(resetCount))
            {
                return;
            }

            _device.ReadResetRegisters(_checkResetCause);
        }

        private void _checkResetCause(
            byte resetCause,
            byte resetCount)
        {
            Warning(
                Source.DeviceManager,
                $"Reset count changed, (resetCause: {resetCause} - resetCount: {resetCount})");
        }

        private void CheckFifoCount(
            byte newValue,
            CounterSyncValidator validator,
            string fifoName)
        {
            // The expected value is read before TryValidate, so the warning can show the old
            // count.
            var oldValue = validator.ExpectedCount;
            if (!validator.TryValidate(newValue))
            {
                return;
            }

            // Flagged changes that end below 5 pass silently. Example: a change from 2 to 3 is not
            // logged, a change from 4 to 6 is.
            if (newValue >= 5)
            {
                Warning(Source.DeviceManager,
                    $"Fifo ({fifoName}) has changed it's count from {oldValue} to {newValue}");
            }
        }

        private void CheckPacketCount(
            byte packetCount)
        {
            // Read before TryValidate, so the log shows which packet was expected.
            var expectedPacket = _packetCountValidator.ExpectedCount;

            if (!_packetCountValidator.TryValidate(packetCount))
            {
                return;
            }

            // Gaps are not logged while Idle or Initializing, only in active states.
            if (_channelState == InternalSlotState.Idle
                || CurrentState == InternalSlotState.Initializing)
            {
                return;
            }

            DoLogMessage(MessageType.Debug, $"Packet's lost, expected packet ID {expectedPacket} but received {packetCount}");
        }

        /// <summary>
        /// Sanities the check current and voltage
        /// </summary>
        /// <param name="data"></param>
        private bool SanityCheckPacket(ChannelDataPoint data, IChannelData queue)
        {
            bool result = true;
            
            data.CalculateValues(_device);

            // Each value is compared with the running queue value; a jump above the allowed
            // difference or a reading above the ceiling marks the sample. Example: queue 48.0 and
            // sample 50.5 differ by 2.5, which is above MaxVoltageUnloadDiff.
            if (Math.Abs(queue.BatVoltUnload - data.VoltageUnload) > MaxVoltageUnloadDiff
                || data.VoltageUnload > MaxVoltageUnload)
            {
                result = false;
            }

            // Voltage loss and discharge current are only checked while discharging; charge
            // current and unloaded voltage are always checked.
            if (IsDischarging)
            {
                if (Math.Abs(queue.BatDischargeVoltLoss - data.VoltLoss) > MaxVoltageLossDiff
                    || data.VoltLoss > MaxVoltageLoss)
                {
                    result = false;
                }
            }

            if (Math.Abs(queue.BatChargeCurrent - data.ChargeCurrent) > MaxChargeCurrentDiff
                || data.ChargeCurrent > MaxChargeCurrent)
            {
                result = false;
            }

            if (IsDischarging)
            {
                if (Math.Abs(queue.BatDischargeCurrent - data.DischargeCurrentAVG) > MaxDischargeCurrentDiff
                    || data.DischargeCurrentAVG > MaxDischargeCurrent)
                {
                    result = false;
                }
            }

            return result;
        }

        private void ProcessIOBitmask(
            ushort ioState)
        {
            // The 16-bit IO word from the sample is read as ChannelBitmask flags.
            var state = (ChannelBitmask)ioState;
            
            // Compared with the previous word before the new one is stored. Outside Idle every
            // change is logged and the device re-checks its shadow registers for this channel.
            if (_channelState != InternalSlotState.Idle
                && state != _lastIoState)
            {
                this.LogWarning(Source.DeviceManager, Utils.Format(
                    "IO State Changed from '{0}' to '{1}'", 
                    _lastIoState.Value, 
                    state));
                
                _device.CheckShadowRegisters(ChannelID);
            }

            // Each handler keeps its own previous flag and reacts only when that flag changes.
            CheckButtonStateChanged(state);
            CheckBoosterFaultChanged(state);
            CheckBoosterReadyChanged(state);
            CheckACCableConnected(state);
            
            _lastIoState.Set(state);
        }

        private void CheckButtonStateChanged(
            ChannelBitmask ioState)
        {
            // Update returns whether the value changed, so one event goes out per press and one
            // per release.
            if (!_buttonPushed.Update(ioState.HasFlag(ChannelBitmask.ButtonPressed)))
            {
                return;
            }

            DoButtonEvent(new ChannelButtonEventArgs(ChannelButtons.StartButton, _buttonPushed));
        }

        private void CheckBoosterFaultChanged(
            ChannelBitmask ioState)
        {
            var state = ioState.HasFlag(ChannelBitmask.BoostConverterFault);
            // Set returns the previous value, which is used to detect a change.
            bool oldState = _boostConverterFault.Set(state);

            // Nothing is logged when the flag is unchanged or when the device has no boost
            // circuit.
            if (state == oldState
                || !_device.GotBoostCircuit)
            {
                return;
            }

            // Once the handler reports that discharge has started, fault changes are not logged
            // here.
            if (_handler.DischargeStarted)
            {
                return;
            }

            DoLogMessage(
                MessageType.Info,
                state ? Utils.Format(Strings.BoostCircuitFailed, FullName) : Utils.Format(Strings.BoostCircuitClearedFailedFlag, FullName));
        }

        private void CheckBoosterReadyChanged(
            ChannelBitmask ioState)
        {
            // Ready is the inverse of the busy bit; RestartBoosterLogic clears
            // _boostConverterReady so the next sample decides again.
            bool state = !ioState.HasFlag(ChannelBitmask.BoostConverterBusy);
            bool changed = _boostConverterReady.Update(state);
            if (changed)
            {
                base.Debug(Source.DeviceManager, state ? "Boost converter ready" : "Boost converter busy");
            }
        }

        private void CheckACCableConnected(
            ChannelBitmask ioState)
        {
            // The connection is derived from the discharger voltages in the short queue, not from
            // ioState: any detected version above None counts as connected.
            bool state = DischargerVersion > DischargerVersion.None;

            if (_acCableConnected != state)
            {
                // when disconnected, the jitter stops
                if (!state && _acCableDebounce > 0 && _acCableDebounce.Decrement() > 0)
                {
                    // A disconnect is accepted only after consecutive disconnected samples have
                    // counted _acCableDebounce down; any connected sample reloads it. A connect is
                    // accepted at once.
                    return;
                }

                _acCableConnected.Set(state);
                // Reloaded after each accepted change, so the next disconnect needs a full count
                // again.
                _acCableDebounce.Set(ACCableDebounceTime);

                if (_acCableConnected)
                {
                    DoLogMessage(MessageType.Info, Utils.Format(Strings.ACCableConnected, Name));
                    // A connect also clears the error logged with the handler.
                    DoClear_LogError();
                }
                else
                {
                    DoLogMessage(MessageType.Warning, Utils.Format(Strings.ACCableDisconnected, Name));
                }
            }
            else
            {
                // we keep the debouncing going
                _acCableDebounce.Set(ACCableDebounceTime);
            }
        }

        internal void InverterInitializeFailed(
            string reason)
        {
            // Moves straight to DischargeError; the next StateProcess tick turns that into an
            // abort that releases the inverter.
            DoStateTransition(InternalSlotState.DischargeError);

            Error(Source.DeviceManager, reason);

            DoLogMessage(MessageType.Warning, reason);
            DoDischargeEvent(
                DischargeEvents.DischargeException,
                new DischargeExceptionEventArgs(new DischargeException(reason)));
        }

        internal double GetVRefVoltage()
        {
            return _longPeriodChannelData.VRefCounts;
        }

        private bool ValidateCharge()
        {
            string message;
            // Within limits after debouncing, the charge continues; otherwise the channel goes
            // back to Idle and the handler gets a ChargeException.
            if (ValidateChargeValues(out message))
            {
                return true;
            }

            DoStateTransition(InternalSlotState.Idle);

            Error(Source.DeviceManager, message);

            DoLogMessage(MessageType.Warning, message);

            DoChargeEvent(
                ChargeEvents.ChargeException,
                new ChargeExceptionEventArgs(new ChargeException(message)));
            return false;
        }

        private bool ValidateChargeValues(
            out string message)
        {
            bool valid = true;
            message = null;

            // Voltage is checked first, so only one message is produced even when both limits are
            // exceeded.
            if (_longPeriodChannelData.BatVoltUnload > _device.DeviceRatings.MaximumVoltage)
            {
                message = Utils.Format(
                    Strings.VoltageReachedHardwareLimit,
                    _longPeriodChannelData.BatVoltUnload,
                    _device.DeviceRatings.MaximumVoltage);
                valid = false;
            }
            else if (_longPeriodChannelData.BatChargeCurrent > _device.DeviceRatings.MaximumChargeCurrent)
            {
                message = Utils.Format(
                    Strings.ChargeCurrentReachedHardwareLimit,
                    _longPeriodChannelData.BatChargeCurrent,
                    _device.DeviceRatings.MaximumChargeCurrent);
                valid = false;
            }

            // The debounced result, not the raw one, is returned to ValidateCharge.
            return _invalidateCharge.DebounceValue(valid);
        }

        private bool ValidateDischarge()
        {
            string message;
            if (ValidateDischargeValues(out message))
            {
                return true;
            }

            // The request is set to the same state as the transition, so DoStateTransition clears
            // it on success; DischargeError then requests TargetStopDischarging on its next tick.
            _requestedChannelState.Set(InternalSlotState.DischargeError);

            DoStateTransition(InternalSlotState.DischargeError);

            Error(Source.DeviceManager, message);
            DoLogMessage(MessageType.Warning, message);

            DoDischargeEvent(
                DischargeEvents.DischargeException,
                new DischargeExceptionEventArgs(new DischargeException(message)));
            return false;
        }

        private bool ValidateDischargeValues(
            out string message)
        {
            message = null;
            var valid = true;

            if (_longPeriodChannelData.BatVoltUnload > _device.DeviceRatings.MaximumVoltage)
            {
                message = Utils.Format(
                    Strings.VoltageReachedHardwareLimit,
                    _longPeriodChannelData.BatVoltUnload,
                    _device.DeviceRatings.MaximumVoltage);
                valid = false;
            }
            else if (_longPeriodChannelData.BatDischargeCurrent > 33d)
            {
                message = Utils.Format(
                    Strings.DischargeCurrentReachedHardwareLimit,
                    _longPeriodChannelData.BatDischargeCurrent,
                    33d);
                valid = false;
            }
            else if (_longPeriodChannelData.DischargePower > 1000d)
            {
                message = Utils.Format(
                    Strings.DischargePowerReachedHardwareLimit,
                    _longPeriodChannelData.DischargePower,
                    1000d);
                valid = false;
            }

            return _invalidateDischarge.DebounceValue(valid);
        }

        private void ShortQueueIntervalUpdate(
            ChannelDataQueue queue)
        {
            // Nothing is sent and the state machine does not advance while the device reports
            // itself invalid.
            if (!_device.IsValid())
            {
                return;
            }

            // Near battery end is evaluated before sending, so the flag is up to date for this
            // tick's data.
            CheckNearBatteryEnd();

            // At most one send per second; which queue supplies the data is decided by
            // MustSendFromLongQueue.
            if (MaySendData() && !MustSendFromLongQueue())
            {
                SendDeviceData(queue);
            }
            else if (MaySendData())
            {
                SendDeviceData(_longPeriodChannelData);
            }

            // The state machine runs on every valid tick, even when no data was sent.
            StateProcess();
        }
        
        private bool MustSendFromLongQueue()
        {
            if (HasBigCurrentDifference()
                || HasBigVoltageDifference())
            {
                if (!_nearBatteryEnd)
                {
                    return CurrentState == InternalSlotState.Charging;
                }
            }

            return true;
        }

        private bool MaySendData()
        {
            // The difference is cast to long so a send time pushed ahead by Reconnected gives a
            // negative value instead of wrapping to a huge unsigned one. Example: after
            // Reconnected moves the last send from 10000 to 11500, a clock of 12000 gives 500 and
            // nothing is sent; 12600 gives 1100 and sending resumes.
            return (long)(_longPeriodChannelData.MilliSecondPassed - _lastSendDataTime) > 1000L;
        }

        private bool HasBigCurrentDifference()
        {
            return false;
        }

        private bool HasBigVoltageDifference()
        {
            return false;
        }

        private void SendDeviceData(
            ChannelDataQueue queue)
        {
            // The tick carries the milliseconds since the previous send and moves the send time
            // forward, so it must run once per send.
            SendTimeTick();
            DoProcessChannelData(queue);
            SendHardwareData(queue);

            // What is reported depends on the state: idle data, charge data, or discharge data
            // during the last two start steps and while discharging.
            switch (_channelState.Value)
            {
                case InternalSlotState.Idle:
                    // In Idle the availability of both discharger and charger is refreshed on
                    // every send.
                    UpdateDischargerAvailability();
                    DoIdleEvent(IdleEvents.ChargerAvailable, new IdleAvailabilityEventArgs(true));

                    SendIdleData(queue);
                    break;

                case InternalSlotState.Charging:
                    SendChargerData(queue);
                    break;

                case InternalSlotState.StartingDischargeWaitForDischarger:
                case InternalSlotState.StartingDischargeSetConfiguration:
                case InternalSlotState.Discharging:
                    SendDischargerData(queue);
                    break;

                case InternalSlotState.StoppingDischarge:
                    // While stopping, the discharger is reported unavailable and only idle data is
                    // sent.
                    DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));

                    SendIdleData(queue);
                    break;

                case InternalSlotState.StartingCharge:
                case InternalSlotState.StartingDischargeDisableFan:
                case InternalSlotState.StartingDischargeBooster:
                case InternalSlotState.AbortingStartDischargeBooster:
                case InternalSlotState.AbortingStartDischargeFan:
                case InternalSlotState.AbortingDischarge:
                    SendIdleData(queue);
                    break;
            }
        }

        private void SendTimeTick()
        {
            var mSecondsPassed = _longPeriodChannelData.MilliSecondPassed;
            // The gap is passed as an int, which holds about 24 days of milliseconds.
            DoTick((int)(mSecondsPassed - _lastSendDataTime));
            _lastSendDataTime = mSecondsPassed;
        }

        private void SendHardwareData(
            ChannelDataQueue queue)
        {
            // Device-wide hardware data is forwarded only through channel B, so it goes out once
            // per device rather than once per channel.
            if (ChannelID == Channel.B)
            {
                _device.SendHardwareData(queue);
            }
        }

        internal void UpdateDischargerAvailability()
        {
            // Listeners get the result of AllowedToDischarge for this channel; AbortingDischarge
            // and PrepareDischarging call this on every channel because claiming or releasing the
            // shared inverter changes all of them.
            if (AllowedToDischarge(_longPeriodChannelData))
            {
                DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(true));
            }
            else
            {
                DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
            }
        }

        private bool AllowedToDischarge(IChannelData queue)
        {
            // Requires a present, unclaimed inverter and an unloaded voltage in the half-open
            // range from MinimumVoltage to MaximumVoltage. Example: with limits 10 and 60, a
            // voltage of 10 passes and 60 fails.
            return _device.Inverter != null
                && _device.Inverter.IsFree
                && queue.BatVoltUnload >= _device.DeviceRatings.MinimumVoltage
                && queue.BatVoltUnload < _device.DeviceRatings.MaximumVoltage;
        }

        private void SendIdleData(
            ChannelDataQueue queue)
        {
            // The pooled object is filled, handed to the handler and released when the event call
            // returns.
            var data = ObjectPool.New<IdleData>();
            data.TimeMS = queue.MilliSecondPassed;
            data.VBat = queue.BatVoltUnload;
            data.BoosterVoltage = queue.BoosterVoltage;
            data.DacOutputVoltage = queue.DacOutputVoltage;
            data.HighDischargerVoltage = queue.DischargerHighVoltage;
            data.LowDischargerVoltage = queue.DischargerLowVoltage;
            data.FastChange = false;
            DoIdleEvent(IdleEvents.IdleData, new IdleDataEventArgs(data));
            data.Release();
        }

        private void SendDischargerData(
            IChannelData queue)
        {
            var data = ObjectPool.New<DischargerData>();

            data.FastChange = false;
            data.DischargeCurrent = queue.BatDischargeCurrent;
            // Impedance is reported only once the setpoint is above FastSwitchThreshold; below
            // that 0 is sent.
            data.Impedance = _setDischargeCurrent > FastSwitchThreshold ? queue.BatImpedance : 0d; 
            // Time is relative to the start that EnterDischarging stores.
            data.TimeMS = queue.MilliSecondPassed - _dischargeStartTime;
            data.VBatLoad = queue.BatVoltLoad;
            data.VBatUnLoad = queue.BatVoltUnload;
            // SteerCurrent reports the corrected current sent to the discharger, not the setpoint.
            data.SteerCurrent = _appliedDischargeCurrent;
            data.BoosterVoltage = queue.BoosterVoltage;
            data.DacOutputVoltage = queue.DacOutputVoltage;
            data.HighDischargerVoltage = queue.DischargerHighVoltage;
            data.LowDischargerVoltage = queue.DischargerLowVoltage;
            data.InverterTemperature = _device.InverterTemperaturePercentage;
            data.Vdda = queue.Vdda;

            CalculateDischargeData(data);

            DoDischargeEvent(
                DischargeEvents.DischargeData,
                new DischargeDataEventArgs(data));

            data.Release();
        }

        private void CalculateDischargeData(
            DischargerData data)
        {
            // On the first sample after entering discharge, the previous current, voltage and time
            // are all taken as zero.
            var lastDischCurrent = _lastSendDischargeData != null
                ? _lastSendDischargeData.DischargeCurrent
                : 0d;

            var lastVOut = _lastSendDischargeData != null
                ? _lastSendDischargeData.VBatLoad
                : 0d;

            var lastTimeMS = _lastSendDischargeData != null
                ? _lastSendDischargeData.TimeMS
                : 0;

            double ah;
            double wh;
            // Utils.CalculateAhWh returns the increment for the interval between the previous and
            // this sample from both currents and loaded voltages; the totals build up in
            // _dischargeAh and _dischargeWh.
            Utils.CalculateAhWh(
                lastTimeMS,
                data.TimeMS,
                lastDischCurrent,
                data.DischargeCurrent,
                lastVOut,
                data.VBatLoad,
                out ah,
                out wh);

            _dischargeAh.Add(ah);
            _dischargeWh.Add(wh);

            data.Capacity_Ah = _dischargeAh;
            data.Energy_Wh = _dischargeWh;

            // This sample becomes the previous one for the next interval.
            ObjectPool.Swap(ref _lastSendDischargeData, data);
        }

        private void SendChargerData(
            ChannelDataQueue queue)
        {
            // With charge data disabled, idle data is reported even while charging.
            if (!_sendChargeData)
            {
                SendIdleData(queue);
                return;
            }

            var data = ObjectPool.New<ChargerData>();
            data.FastChange = false;
            data.ChargeCurrent = queue.BatChargeCurrent;
            // Time is relative to the start set in EnterCharging.
            data.TimeMS = queue.MilliSecondPassed - _chargeStartTime;
            data.VBat = queue.BatVoltUnload;
            data.BoosterVoltage = queue.BoosterVoltage;
            data.DacOutputVoltage = queue.DacOutputVoltage;
            data.HighDischargerVoltage = queue.DischargerHighVoltage;
            data.LowDischargerVoltage = queue.DischargerLowVoltage;
            data.Vdda = queue.Vdda;

            CalculateChargeData(data);

            DoChargeEvent(ChargeEvents.ChargeData, new ChargeDataEventArgs(data));

            data.Release();
        }

        private void CalculateChargeData(
            ChargerData data)
        {
            // Same integration as CalculateDischargeData, but with charge current and the unloaded
            // voltage VBat.
            var lastChargeCurrent = _lastSendChargeData != null
                ? _lastSendChargeData.ChargeCurrent
                : 0d;

            var lastVOut = _lastSendChargeData != null
                ? _lastSendChargeData.VBat
                : 0d;

            var lastTimeMS = _lastSendChargeData != null
                ? _lastSendChargeData.TimeMS
                : 0;

            double ah;
            double wh;
            Utils.CalculateAhWh(
                lastTimeMS,
                data.TimeMS,
                lastChargeCurrent,
                data.ChargeCurrent,
                lastVOut,
                data.VBat,
                out ah,
                out wh);

            _chargeAh.Add(ah);
            _chargeWh.Add(wh);

            data.Capacity_Ah = _chargeAh;
            data.Energy_Wh = _chargeWh;

            // This sample becomes the previous one for the next charge interval.
            ObjectPool.Swap(ref _lastSendChargeData, data);
        }
        
        #region state implementation

        private bool MustAbortStartDischarge(
            string stateTimeoutMessage,
            InternalSlotState destinationStateOnError)
        {
            // Shared guard for the discharge start states: returns true once the state has been
            // left toward destinationStateOnError, false when the current step may go on.
            var currentState = _channelState.Value;

            // Either the overall start deadline set in EnterStartingDischargeDisableFan or the
            // per-state deadline expiring issues a stop request; the request check below picks
            // that up in the same call.
            if (_dischargeStartingStateTimeout.Value < DateTime.UtcNow.Ticks
                || _stateTimeout < DateTime.UtcNow.Ticks)
            {
                this.LogWarning(Source.DeviceManager, $"during discharge start the state {currentState} timed-out");
                DoLogMessage(MessageType.Warning, stateTimeoutMessage);
                // internal device timed-out
                if (!StopDischarge())
                {
                    this.LogWarning(Source.DeviceManager, $"failed to stop discharging while timeout. state: {currentState}");
                }
            }

            // Losing the discharger slot on the device during start also issues a stop request.
            if (!_device.IsDischargerSlot(ChannelID))
            {
                DoLogMessage(MessageType.Warning, Utils.Format(Strings.StartingDischargeStateInvalid, currentState.ToString()));
                // irregular termination of the channel, stop discharge
                if (!StopDischarge())
                {
                    this.LogWarning(Source.DeviceManager, $"we are not the discharge owner state: {currentState}");
                }
            }

            var targetState = _requestedChannelState.Value;
            // A stop or abort request, whether issued just above or from outside, leaves the start
            // sequence through destinationStateOnError.
            if (targetState == InternalSlotState.TargetStopDischarging
                || targetState == InternalSlotState.TargetAbortingStartDischarge)
            {
                DoStateTransition(destinationStateOnError);
                return true;
            }
            // During start the request must still be TargetStartingDischarge; any other value
            // throws, because no other request is expected here.
            if (_requestedChannelState != InternalSlotState.TargetStartingDischarge)
            {
                throw new InvalidOperationException($"don't expected target {_requestedChannelState.Value} in state {currentState}");
            }

            return false;
        }

        private void AbortStartingDischarge(
            string errorMessage,
            string failedToStopMessage,
            InternalSlotState destinationState)
        {
            // Logs, requests a stop and moves to destinationState only if StopDischarge accepted
            // the request; otherwise the state stays and the next tick runs it again.
            this.LogError(Source.DeviceManager, errorMessage);

            if (StopDischarge())
            {
                DoStateTransition(destinationState);
            }
            else
            {
                this.LogWarning(Source.DeviceManager, failedToStopMessage);
            }
        }

        /// <summary>
        /// Processes the internal state of the channel
        /// </summary>
        private void StateProcess()
        {
            // Snapshot of state, request, inverter sub-state, last status and booster flag, used
            // for logging.
            var stateInfo = "\r\n\tinternal state process: "
                + $"(state: {_channelState.Value} - target: {_requestedChannelState.Value})"
                + $" invLogic: (state: {_inverterSubState.Value} - lastStatus: {_dischargerStatus.Value})"
                + $" booster: { (_boostConverterReady ? "ready" : "busy") }";

            // Logged at warning level for states from Charging through StoppingDischarge in enum
            // order, except the steady Discharging state.
            if (_channelState >= InternalSlotState.Charging
                && _channelState <= InternalSlotState.StoppingDischarge
                && _channelState != InternalSlotState.Discharging)
            {
                this.LogWarning(
                    Source.DeviceManager,
                    stateInfo);
            }

            switch (_channelState.Value)
            {
                    #region Initializing

                case InternalSlotState.Initializing:
                    // Stays in Initializing until Initialize has supplied a handler.
                    if (_handler == null)
                    {
                        return;
                    }

                    DoStateTransition(InternalSlotState.Idle);
                    break;

                    #endregion

                    #region Idle

                case InternalSlotState.Idle:
                    // From Idle only a charge start or a discharge start request leads anywhere; a
                    // discharge start begins by disabling the inverter fan.
                    switch (_requestedChannelState.Value)
                    {
                        case InternalSlotState.StartingCharge:
                            DoStateTransition(InternalSlotState.StartingCharge);
                            break;

                        case InternalSlotState.TargetStartingDischarge:
                            DoStateTransition(InternalSlotState.StartingDischargeDisableFan);
                            break;
                    }
                    break;

                    #endregion

                    #region StartingCharge

                case InternalSlotState.StartingCharge:
                    // Limits are checked first; on failure ValidateCharge has already moved to
                    // Idle.
                    if (!ValidateCharge())
                    {
                        break;
                    }

                    // A stop request that arrives before the scheduler released the charger goes
                    // straight back to Idle.
                    if (_requestedChannelState == InternalSlotState.Idle)
                    {
                        DoStateTransition(InternalSlotState.Idle);
                        break;
                    }

                    // The charge scheduler sets _startCharger through DoChargerEnable.
                    if (_startCharger)
                    {
                        DoStateTransition(InternalSlotState.Charging);
                    }
                    break;

                    #endregion

                    #region Charging

                case InternalSlotState.Charging:
                    if (!ValidateCharge())
                    {
                        break;
                    }

                    // Any request other than Idle is ignored while charging.
                    if (_requestedChannelState != InternalSlotState.Idle)
                    {
                        break;
                    }

                    DoStateTransition(InternalSlotState.Idle);
                    break;

                    #endregion

                    #region StartingDischargeDisableFan

                case InternalSlotState.StartingDischargeDisableFan:
                    if (MustAbortStartDischarge(Strings.DisableFanStateTimedout, InternalSlotState.AbortingStartDischargeFan))
                    {
                        break;
                    }

                    // The fan-off command was sent on entry. CheckResponse and Delay1 give the
                    // reply two ticks; if none has arrived, SendCommand resends it and
                    // InvDisableFan restarts the sequence at CheckResponse.
                    switch (_inverterSubState.Value)
                    {
                        case InverterSubState.CheckResponse:
                            // allowError is true, so a reply with an error flag still counts as
                            // answered for the fan command.
                            if (InvCheckResponse(true))
                            {
                                DoStateTransition(InternalSlotState.StartingDischargeBooster);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.Delay1);
                            break;

                        case InverterSubState.Delay1:
                            if (InvCheckResponse(true))
                            {
                                DoStateTransition(InternalSlotState.StartingDischargeBooster);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.SendCommand);
                            break;

                        case InverterSubState.SendCommand:
                            if (InvDisableFan())
                            {
                                break;
                            }

                            // A failed resend aborts the start through the fan-restore path.
                            AbortStartingDischarge(
                                "failed to retry disable fan command",
                                "failed to stop discharging",
                                InternalSlotState.AbortingStartDischargeFan);
                            break;

                        default:
                            throw new DebugException("invalid inverter sub state");
                    }
                    break;

                    #endregion

                    #region StartingDischargeBoost

                case InternalSlotState.StartingDischargeBooster:
                    if (MustAbortStartDischarge(Strings.BoostCircuitFailedDueToTimeout, InternalSlotState.AbortingStartDischargeBooster))
                    {
                        break;
                    }

                    // Both flags are updated from the IO bitmask of incoming samples.
                    var boostConverterReady = _boostConverterReady.Value;
                    var boostConverterError = _boostConverterFault.Value;

                    if (boostConverterError)
                    {
                        // A fault restarts the booster up to MaximumBoosterRetries times; the
                        // counter is incremented before the restart, so it includes the current
                        // try.
                        if (_boosterRetries.Increment() <= MaximumBoosterRetries
                            && RestartBoosterLogic())
                        {
                            break;
                        }

                        AbortStartingDischarge(
                            $"failed to boost to required voltage after {MaximumBoosterRetries} retries", 
                            "failed to stop starting booster",
                            InternalSlotState.AbortingStartDischargeBooster);
                    }
                    else if(boostConverterReady)
                    {
                        // With no fault and the busy bit clear, the boost is done; otherwise the
                        // state keeps waiting until a deadline in MustAbortStartDischarge expires.
                        DoStateTransition(InternalSlotState.StartingDischargeWaitForDischarger);
                    }
                    break;

                    #endregion

                    #region StartingDischargeWaitForSuccess

                case InternalSlotState.StartingDischargeWaitForDischarger:
                    if (MustAbortStartDischarge(Strings.CouldntResetInverter, InternalSlotState.AbortingStartDischargeFan))
                    {
                        break;
                    }

                    // Entry sent the inverter reset. The steps check for a reply, request status
                    // and wait, check again, request status once more and wait, check, and finally
                    // resend the reset, which restarts the steps. Error replies do not count here.
                    switch (_inverterSubState.Value)
                    {
                        case InverterSubState.CheckResponse:
                            if (!InvCheckResponse(false))
                            {
                                // InvRequestStatus clears the stored status, so the reply to this
                                // request is what the next check sees.
                                if (!InvRequestStatus())
                                {
                                    AbortStartingDischarge(
                                        "failed to request inverter status during reset", 
                                        "failed to stop discharging while checking the inverter status",
                                        InternalSlotState.StoppingDischarge);
                                    break;
                                }

                                _inverterSubState.Set(InverterSubState.Delay1);
                                break;
                            }

                            // An error-free reply moves on to sending the discharge limits.
                            DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
                            break;

                        case InverterSubState.Delay1:
                            if (InvCheckResponse(false))
                            {
                                DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.RequestStatus);
                            break;

                        case InverterSubState.RequestStatus:
                            if (!InvRequestStatus())
                            {
                                AbortStartingDischarge(
                                    "failed to request inverter status during reset", 
                                    "failed to stop discharging while checking the inverter status",
                                    InternalSlotState.StoppingDischarge);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.Delay3);
                            break;

                        case InverterSubState.Delay3:
                            if (InvCheckResponse(false))
                            {
                                DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.SendCommand);
                            break;

                        case InverterSubState.SendCommand:
                            if (InvCheckResponse(false))
                            {
                                DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
                                break;
                            }

                            if (InvClearError())
                            {
                                break;
                            }

                            AbortStartingDischarge(
                                $"failed to retry the reset command",
                                "failed to stop discharging while resetting the inverter",
                                InternalSlotState.StoppingDischarge);
                            break;

                        default:
                            throw new DebugException("invalid inverter sub state");
                    }
                    break;

                    #endregion

                    #region StartingDischargeSetConfiguration

                case InternalSlotState.StartingDischargeSetConfiguration:
                    if (MustAbortStartDischarge(Strings.CouldntSetInverterLicense, InternalSlotState.StoppingDischarge))
                    {
                        break;
                    }

                    // Entry sent the discharge limits; one tick is allowed for the reply before
                    // they are resent.
                    switch (_inverterSubState.Value)
                    {
                        case InverterSubState.CheckResponse:
                            if (InvCheckResponse(false))
                            {
                                // Reaching TargetStartingDischarge enters Discharging and clears
                                // the start request.
                                DoStateTransition(InternalSlotState.TargetStartingDischarge);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.SendCommand);
                            break;

                        case InverterSubState.SendCommand:
                            if (InvSetDeviceLicense())
                            {
                                break;
                            }

                            AbortStartingDischarge(
                                $"failed to retry the set configuration command",
                                "failed to stop discharging while setting the configuration",
                                InternalSlotState.StoppingDischarge);
                            break;

                        default:
                            throw new DebugException("invalid inverter sub state");
                    }
                    break;

                    #endregion

                    #region Discharging

                case InternalSlotState.Discharging:
                    // In Discharging the request decides the tick: Initializing (no request) runs
                    // the regulator, a start request restarts the whole sequence, and a stop or
                    // abort leaves through StoppingDischarge.
                    switch (_requestedChannelState.Value)
                    {
                        case InternalSlotState.TargetStartingDischarge:
                            // if we're about to start discharging, we actually want to
                            // reset the discharge and start again.

                            this.LogWarning(Source.DeviceManager, "Restart discharge due to start request");
                            DoStateTransition(InternalSlotState.StartingDischargeDisableFan);
                            break;

                        case InternalSlotState.TargetStopDischarging:
                        case InternalSlotState.TargetAbortingStartDischarge:
                            this.LogWarning(Source.DeviceManager, "Stopping discharge due to stop request");
                            DoStateTransition(InternalSlotState.StoppingDischarge);
                            break;

                        case InternalSlotState.Initializing:
                            // Hardware limits come first; on failure ValidateDischarge has already
                            // moved to DischargeError.
                            if (!ValidateDischarge())
                            {
                                break;
                            }

                            // update discharge
                            if (!UpdateDischargeCurrent())
                            {
                                // A false result means a set-current or status request could not
                                // be sent, or the previous request stayed unanswered too often.
                                var message = Strings.StopDischargeDueToCommunicationError;

                                base.Debug(Source.DeviceManager, message);

                                DoLogMessage(MessageType.Info, message);
                                DoDischargeEvent(
                                    DischargeEvents.DischargeException,
                                    new DischargeExceptionEventArgs(new DischargeException(message)));
                                DoStateTransition(InternalSlotState.StoppingDischarge);
                            }

                            bool inverterError;
                            // Needing more than MaximumCorrectionFactorAllowed times the setpoint,
                            // or too many ticks off target, ends the discharge only after the
                            // countdown from DischargeCurrentDebounce runs out on consecutive
                            // ticks.
                            if (_correctionFactor > MaximumCorrectionFactorAllowed
                                || _dischargerSetSameCurrent > DischargerSameCurrentSetRetry)
                            {
                                if (_dischargeCurrentEndDebounce.Decrement() > 0)
                                {
                                    break;
                                }

                                // Over-temperature wins in the log and selects the InverterError
                                // event; otherwise InverterLowVoltageError is raised.
                                inverterError = _device.Inverter?.HasOverTemperature ?? false;
                                if (inverterError)
                                {
                                    base.Error(Source.DeviceManager, "discharge over temperature");
                                }
                                else if (_correctionFactor > MaximumCorrectionFactorAllowed)
                                {
                                    base.Error(Source.DeviceManager, "failed on correction factor");
                                }
                                else if (_dischargerSetSameCurrent > DischargerSameCurrentSetRetry)
                                {
                                    base.Error(Source.DeviceManager, "failed on set same current");
                                }

                                var stoppingMessage = Strings.StopDischargeDueToLowBatteryVoltage;

                                base.Debug(Source.DeviceManager, stoppingMessage);
                                DoDischargeEvent(
                                    inverterError ? DischargeEvents.InverterError : DischargeEvents.InverterLowVoltageError, 
                                    EventArgs.Empty);
                                DoStateTransition(InternalSlotState.StoppingDischarge);
                            }
                            else
                            {
                                // Back in range, the debounce is reloaded, so a failure has to
                                // persist again from the start.
                                _dischargeCurrentEndDebounce.Set(DischargeCurrentDebounce);
                            }
                            break;

                        default:
                            // Any other request while discharging throws, because none is expected
                            // here.
                            throw new InvalidOperationException("Invalid request target state");
                    }
                    break;

                    #endregion

                    #region StoppingDischarge

                case InternalSlotState.StoppingDischarge:
                    // The stop phase lasts until the StoppingDischargeOverallTime deadline set in
                    // EnterStoppingDischarge, then moves on to AbortingDischarge.
                    if (_stateTimeout < DateTime.UtcNow.Ticks)
                    {
                        DoStateTransition(InternalSlotState.AbortingDischarge);
                        break;
                    }

                    // EnterStoppingDischarge cleared the status, so the first tick sends the
                    // empty-conductor current; it is resent each tick until a reply is stored,
                    // after which nothing more is sent.
                    if (_dischargerStatus.Value != null)
                    {
                        break;
                    }

                    _device.SetDischargeCurrent(
                        EmptyDischargeConductorsCurrent,
                        null,
                        DischargeStatusCatcher);
                    break;

                    #endregion

                    #region AbortingStartDischargeBooster

                case InternalSlotState.AbortingStartDischargeBooster:
                    // Waits until the booster reports ready, turning the relays off and forcing a
                    // register write on each tick meanwhile.
                    if (_boostConverterReady)
                    {
                        DoStateTransition(InternalSlotState.AbortingStartDischargeFan);
                        break;
                    }

                    if (!_device.SetRelays(ChannelID, 0))
                    {
                        AbortStartingDischarge(
                            "failed to disable the booster + discharge relay", 
                            "failed to abort the booster", 
                            InternalSlotState.AbortingStartDischargeFan);
                        break;
                    }

                    if (!_device.SendRegisters(ChannelID, true))
                    {
                        AbortStartingDischarge(
                            "failed to write register during booster + relay disable",
                            "failed to abort the booster (during register write)",
                            InternalSlotState.AbortingStartDischargeFan);
                        break;
                    }
                    break;

                    #endregion

                    #region AbortingStartDischargeFan

                case InternalSlotState.AbortingStartDischargeFan:
                    // Restores normal fan operation; error replies are accepted, and one tick is
                    // allowed before the command is resent.
                    switch (_inverterSubState.Value)
                    {
                        case InverterSubState.CheckResponse:
                            if (InvCheckResponse(true))
                            {
                                DoStateTransition(InternalSlotState.AbortingDischarge);
                                break;
                            }

                            _inverterSubState.Set(InverterSubState.SendCommand);
                            break;

                        case InverterSubState.SendCommand:
                            if (InvRestoreFanFunction())
                            {
                                break;
                            }

                            AbortStartingDischarge(
                                "failed to restore the fan control loop on the inverter",
                                "failed to stop discharging",
                                InternalSlotState.AbortingDischarge);
                            break;

                        default:
                            throw new DebugException("invalid inverter sub state");
                    }
                    break;

                    #endregion

                    #region AbortingDischarge

                case InternalSlotState.AbortingDischarge:
                    // Releases the inverter if this channel held it, with a missing inverter
                    // counting as not claimed. All channels then refresh their discharger
                    // availability.
                    var wasClaimed = _device.Inverter?.ReleaseDischarger(ChannelID) ?? false;
                    if (wasClaimed)
                    {
                        Logger.Debug(Source.DeviceManager, "Released inverter channel");
                        foreach (DeviceChannel channel in _device.MeasurmentChannels.Cast<DeviceChannel>())
                        {
                            channel.UpdateDischargerAvailability();
                        }
                    }

                    // Moves on to a pending request if there is one, else to Idle;
                    // DoStateTransition maps target states, so TargetStopDischarging ends in Idle.
                    var state = _requestedChannelState.Value;
                    if (state == InternalSlotState.Initializing)
                    {
                        state = InternalSlotState.Idle;
                    }

                    DoStateTransition(state);
                    break;

                    #endregion

                    #region DischargeError

                case InternalSlotState.DischargeError:
                    // The request is set before the transition, so AbortingDischarge continues to
                    // TargetStopDischarging, enters Idle and clears the request on arrival.
                    _requestedChannelState.Set(InternalSlotState.TargetStopDischarging);
                    DoStateTransition(InternalSlotState.AbortingDischarge);
                    break;

                    #endregion
            }
        }

        /// <summary>
        /// Executes transition of the current state
        /// </summary>
        /// <param name="state"></param>
        private void DoStateTransition(
            InternalSlotState state)
        {
            Debug(Source.DeviceManager, "Leaving state: {0}", _channelState.Value);

            // The current state's exit runs at most once, even if the entry below fails and the
            // state is kept.
            if (_stateNeedsExit)
            {
                DoStateExit(CurrentState);
                _stateNeedsExit.Reset();
            }

            var entryState = state;

            // Target states are requests, not real states: TargetStartingDischarge enters
            // Discharging, and the stop and abort targets enter Idle.
            switch (entryState)
            {
                case InternalSlotState.TargetStartingDischarge:
                    entryState = InternalSlotState.Discharging;
                    break;

                case InternalSlotState.TargetStopDischarging:
                case InternalSlotState.TargetAbortingStartDischarge:
                    entryState = InternalSlotState.Idle;
                    break;
            }

            this.LogWarning(Source.DeviceManager, $"Entering state: {entryState} with target: {state}");

            // The new state is committed only if its entry succeeds; otherwise _channelState keeps
            // the old value and StateProcess works from it again on the next tick.
            if (DoStateEntry(entryState))
            {
                _channelState.Set(entryState);
                _stateNeedsExit.Set();
                // The device re-evaluates BMS communication permission after every committed
                // change.
                _device.UpdateBmsCommunicationAllowed();

                // Reaching the requested target clears the request; reaching an abort target this
                // way also tells the handler that preparation failed.
                var idleStateRequestedDueToError = state == InternalSlotState.TargetAbortingStartDischarge;
                if (_requestedChannelState == state)
                {
                    _requestedChannelState.Set(InternalSlotState.Initializing);
                    if (idleStateRequestedDueToError)
                    {
                        DoDischargeEvent(
                            DischargeEvents.PrepareFailed,
                            EventArgs.Empty);
                    }
                }
            }

            // whatever the entry sets, we need to make it effective
            _device.SendRegisters(ChannelID);
        }

        private void DoStateExit(
            InternalSlotState state)
        {
            // Only Idle, Charging, StoppingDischarge and DischargeError have exit work; an unknown
            // state throws.
            switch (state)
            {
                case InternalSlotState.Initializing:
                    break;

                case InternalSlotState.Idle:
                    ExitIdling();
                    break;

                case InternalSlotState.StartingCharge:
                    break;

                case InternalSlotState.Charging:
                    ExitCharging();
                    break;

                case InternalSlotState.StartingDischargeDisableFan:
                    break;
                
                case InternalSlotState.StartingDischargeBooster:
                    break;
                
                case InternalSlotState.StartingDischargeWaitForDischarger:
                    break;
                
                case InternalSlotState.StartingDischargeSetConfiguration:
                    break;
                
                case InternalSlotState.Discharging:
                    break;
                
                case InternalSlotState.StoppingDischarge:
                case InternalSlotState.DischargeError:
                    ExitStoppingDischarge();
                    break;

                case InternalSlotState.AbortingStartDischargeBooster:
                    break;
                
                case InternalSlotState.AbortingStartDischargeFan:
                    break;
                
                case InternalSlotState.AbortingDischarge:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }
        }

        private bool DoStateEntry(
            InternalSlotState state)
        {
            // A false return keeps the channel in its previous state. Several entries send an
            // inverter command, and some also start the per-state deadline or reset the booster
            // retries first.
            switch (state)
            {
                case InternalSlotState.Initializing:
                    break;

                case InternalSlotState.Idle:
                    // no idle entry so far
                    break;

                case InternalSlotState.DischargeError:
                    break;

                case InternalSlotState.StartingCharge:
                    return EnterStartingCharge();

                case InternalSlotState.Charging:
                    return EnterCharging();

                case InternalSlotState.StartingDischargeDisableFan:
                    return EnterStartingDischargeDisableFan();

                case InternalSlotState.StartingDischargeBooster:
                    // Booster retries count per entry into the booster state.
                    _boosterRetries.Reset();
                    return RestartBoosterLogic();

                case InternalSlotState.StartingDischargeWaitForDischarger:
                    SetStateTimeout(DischargeStartTimeoutAfterAllReady);
                    return InvClearError();

                case InternalSlotState.StartingDischargeSetConfiguration:
                    SetStateTimeout(DischargeStartTimeoutAfterAllReady);
                    return InvSetDeviceLicense();
                    
                case InternalSlotState.Discharging:
                    return EnterDischarging();

                case InternalSlotState.StoppingDischarge:
                    return EnterStoppingDischarge();

                case InternalSlotState.AbortingStartDischargeBooster:
                    return true;

                case InternalSlotState.AbortingStartDischargeFan:
                    return InvRestoreFanFunction();

                case InternalSlotState.AbortingDischarge:
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }

            return true;
        }
        
        public override bool IsBusy
        {
            get
            {
                // Busy in every state except Initializing and Idle.
                return _channelState != InternalSlotState.Initializing
                    && _channelState != InternalSlotState.Idle;
            }
        }

        internal InternalSlotState CurrentState
        {
            get { return _channelState; }
        }

        internal InternalSlotState NextState
        {
            get { return _requestedChannelState; }
        }

        #region InternalState - StartingCharge 

        private bool EnterStartingCharge()
        {
            // _startCharger is cleared before registering with the scheduler, so only the new
            // callback can release the charge.
            _startCharger.Reset();
            _chargeStartTime.Set(ulong.MaxValue);

            var logMessage = Strings.WaitingForChargeScheduler;
            base.Debug(Source.DeviceManager, logMessage);
            DoLogMessage(MessageType.Info, logMessage);
            ChargeScheduler.ReqeustStartEvent(DoChargerEnable);
            return true;
        }

        #endregion

        #region InternalState - Charging 

        private bool EnterCharging()
        {
            var logMessage = Strings.EnabledTheCharger;
            base.Debug(Source.DeviceManager, logMessage);
            DoLogMessage(MessageType.Info, logMessage);

            // The relay setting reaches the hardware through the SendRegisters call at the end of
            // DoStateTransition.
            _device.SetRelays(ChannelID, _chargeConfiguration);
            _chargeStartTime.Set(_longPeriodChannelData.MilliSecondPassed);
            // Clearing the previous sample and totals makes the Ah and Wh integration start from
            // zero.
            ObjectPool.Swap(ref _lastSendChargeData, null);

            _chargeAh.Reset();
            _chargeWh.Reset();

            DoChargeEvent(
                ChargeEvents.StartSuccess,
                EventArgs.Empty);
            return true;
        }

        #endregion

        #region InternalState - StartingDischargeDisableFan 

        private bool EnterStartingDischargeDisableFan()
        {
            // The fan command goes out first; if it cannot be sent, the entry fails and the
            // channel stays in Idle with the start request still pending, so the next tick tries
            // again.
            if (!InvDisableFan())
            {
                return false;
            }

            _dischargeStartTime.Set(ulong.MaxValue);
            // Overall deadline for the whole start sequence, checked in MustAbortStartDischarge
            // and not renewed by the later start states.
            _dischargeStartingStateTimeout.Set(DateTime.UtcNow.AddSeconds(DischargerDetectTimeout).Ticks);
            SetStateTimeout(DischargeStartTimeoutAfterAllReady);

            var logMessage = Strings.InitializingInverter;
            base.Debug(Source.DeviceManager, logMessage);
            DoLogMessage(MessageType.Info, logMessage);

            return true;
        }

        private bool InvDisableFan()
        {
            // Sub-state and stored status are cleared before sending, so only a reply to this
            // command counts.
            _inverterSubState.Reset();
            _dischargerStatus.Reset();

            return _device.Inverter?.FanControl(
                FanAction.ForceOff,
                DischargeStatusCatcher)
                   ?? false;
        }

        #endregion

        #region InternalState - StartingDischargeWaitForDischarger

        private bool InvRestoreFanFunction()
        {
            _inverterSubState.Reset();
            _dischargerStatus.Reset();

            return _device.Inverter?.FanControl(
                FanAction.NormalOperation,
                DischargeStatusCatcher)
                   ?? false;
        }

        private bool InvClearError()
        {
            _inverterSubState.Reset();
            _dischargerStatus.Reset();

            return _device.Inverter?.Reset(DischargeStatusCatcher)
                ?? false;
        }

        private bool InvRequestStatus()
        {
            // Only the status is cleared; the caller moves the sub-state on itself.
            _dischargerStatus.Reset();

            return _device.Inverter?.GetStatus(DischargeStatusCatcher)
                ?? false;
        }
        #endregion

        #region InternalState - StartingDischargeSetConfiguration 

        private bool InvSetDeviceLicense()
        {
            _inverterSubState.Reset();
            _dischargerStatus.Reset();

            // The discharge limits are sent through the device, with replies going to
            // DischargeStatusCatcher like the other commands.
            return _device.SetDischargeLimits(DischargeStatusCatcher);
        }

        private bool InvCheckResponse(
            bool allowError)
        {
            // Requires a stored, valid reply; error flags are tolerated only when allowError is
            // set, and each outcome is logged.
            var status = _dischargerStatus.Value;
            if (status == null)
            {
                this.LogWarning(Source.DeviceManager, "\t- inv no response received");
                return false;
            }

            if (!status.Valid)
            {
                this.LogWarning(Source.DeviceManager, $"\t- inv status invalid: {status}");
                return false;
            }

            if (status.HasError && !allowError)
            {
                this.LogWarning(Source.DeviceManager, $"\t- inv hasError: {status}");
                return false;
            }

            this.LogWarning(Source.DeviceManager, $"\t- inv response successful: {status}");

            return true;
        }

        #endregion

        #region InternalState - StartingDischargeBooster

        private void SetStateTimeout(
            int seconds)
        {
            // Stores an absolute deadline in ticks, which the state checks compare with
            // DateTime.UtcNow.Ticks.
            _stateTimeout.Set(DateTime.UtcNow.AddSeconds(seconds).Ticks);
        }

        private bool RestartBoosterLogic()
        {
            // Relays off, write, discharge relay on, write; && stops at the first failed step and
            // skips the rest.
            var success = _device.SetRelays(ChannelID, 0)
                && _device.SendRegisters(ChannelID)
                && _device.SetRelays(ChannelID, RelayRegister.Discharge)
                && _device.SendRegisters(ChannelID);

            if (!success)
            {
                return false;
            }

            SetStateTimeout(DischargerDetectTimeout);
            // Both booster flags are cleared, so the state waits for fresh IO bits after the
            // restart.
            _boostConverterFault.Reset();
            _boostConverterReady.Reset();
            return true;
        }
        
        #endregion

        #region InternalState - Discharging 

        private bool EnterDischarging()
        {
            // Every regulator value, counter and flag is reset, so a restarted discharge learns
            // its correction anew, with the filter starting at K 0, Q 0.5 and X 0.
            _hardwareClipping.Reset();
            _hardwareAcError.Reset();
            _hardwareDcError.Reset();

            _correctionFactor.Set(1d);
            _dischargeCurrentEndDebounce.Set(DischargeCurrentDebounce);

            // init impedance gain controller
            _currentCorrectionK.Set(0d);
            _currentCorrectionQ.Set(0.5d);
            _currentCorrectionX.Set(0d);
            
            _newDischargeCurrent.Reset();
            _setDischargeCurrent.Reset();
            _appliedDischargeCurrent.Reset();
            _dischargeAh.Reset();
            _dischargeWh.Reset();
            _correctionFactor.Set(1d);
            _dischargerStatusRetries.Reset();
            _dischargerSetSameCurrent.Reset();

            _mayValidateInverterStatus.Reset();
            _dischargeLimitApplied.Reset();

            _firstTimeCurrentSet.Reset();
            _currentChangeSetSuccessfull.Reset();

            _nearBatteryEnd.Reset();
            _nearBatteryEndDebounce.Reset();

            ObjectPool.Swap(ref _lastSendDischargeData, null);

            // Discharge time and Ah/Wh are measured from this moment on the long queue's clock.
            _dischargeStartTime.Set(_longPeriodChannelData.MilliSecondPassed);

            var message = Strings.SuccessfullyInitializedInverter;
            base.Debug(Source.DeviceManager, message);

            DoLogMessage(MessageType.Info, message);
            DoDischargeEvent(
                DischargeEvents.PrepareReady,
                EventArgs.Empty);

            return true;
        }

        #endregion

        #region InternalState - StoppingDischarge

        private bool EnterStoppingDischarge()
        {
            // A null status makes the first StoppingDischarge tick send the empty-conductor
            // current.
            _dischargerStatus.Set(null);
            SetStateTimeout(StoppingDischargeOverallTime);
            return true;
        }

        #endregion

        #region leave state implementations

        private void ExitIdling()
        {
            // Leaving Idle reports both discharger and charger as unavailable.
            DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
            DoIdleEvent(IdleEvents.ChargerAvailable, new IdleAvailabilityEventArgs(false));
        }

        private void ExitCharging()
        {
            var logMessage = Strings.DisabledTheCharger;
            base.Debug(Source.DeviceManager, logMessage);
            DoLogMessage(MessageType.Info, logMessage);

            // Relays are set to none here; the write happens at the end of DoStateTransition.
            _device.SetRelays(
                ChannelID,
                RelayRegister.None);

            _chargeStartTime.Set(ulong.MaxValue);
            ObjectPool.Swap(ref _lastSendChargeData, null);

            DoChargeEvent(
                ChargeEvents.Stopped,
                EventArgs.Empty);
        }

        private void ExitStoppingDischarge()
        {
            // Unlike ExitCharging, the relay write is forced right here.
            _device.SetRelays(
                ChannelID,
                RelayRegister.None);
            _device.SendRegisters(
                ChannelID,
                true);

            // Pushes the state deadline out of reach, so later states are not timed out by this
            // one.
            _stateTimeout.Set(DateTime.MaxValue.Ticks);
            ObjectPool.Swap(ref _lastSendDischargeData, null);

            DoIdleEvent(
                IdleEvents.DischargerAvailable,
                new IdleAvailabilityEventArgs(false));
            DoDischargeEvent(
                DischargeEvents.Stopped,
                EventArgs.Empty);
        }

        #endregion
        /// <summary>
        /// only callback for sub states
        /// </summary>
        private void DoChargerEnable()
        {
            _startCharger.Set();
        }

        private void DischargeStatusCatcher(
            object sender,
            IDischargerStatus status)
        {
            // Every reply is stored, including null; a null status means the request timed out and
            // reads as no reply in the state checks.
            _dischargerStatus.Set(status);

            if (status != null && status.Valid)
            {
                // A change in DC power clipping is reported once and marks the discharge limit as
                // applied, which holds back upward corrections.
                if (status.DCPowerClipping != _hardwareClipping)
                {
                    Debug(Source.DeviceManager, "Discharger set's hardware clipping: {0}", status.DCPowerClipping ? "On" : "Off");
                    DoDischargeEvent(
                        status.DCPowerClipping
                            ? DischargeEvents.HardwareClippingEnabled
                            : DischargeEvents.HardwareClippingDisabled,
                        EventArgs.Empty);
                    _hardwareClipping.Set(status.DCPowerClipping);

                    _dischargeLimitApplied.Set();
                }
                else
                {
                    // Without a clipping change, a version-2 status reporting the current as not
                    // applied triggers a resend of the latest setpoint.
                    var status180 = status as DischargerStatus180; // version 2
                    if (status180 != null && !status180.HasBeenApplied)
                    {
                        base.Debug(Source.DeviceManager, "Discharge not applied. re-try set discharge current");

                        _device.SetDischargeCurrent(
                            _newDischargeCurrent,
                            null,
                            DischargeStatusCatcher);
                    }
                }

                if (status.ACErrorCode != _hardwareAcError)
                {
                    Debug(Source.DeviceManager, "Discharger set's AC error: {0}", status.ACErrorCode ? "On" : "Off");
                    _hardwareAcError.Set(status.ACErrorCode);
                }

                if (status.DCErrorCode != _hardwareDcError)
                {
                    Debug(Source.DeviceManager, "Discharger set's DC error: {0}", status.DCErrorCode ? "On" : "Off");
                    _hardwareDcError.Set(status.DCErrorCode);
                }

                // An error code lifts the limit hold.
                if (status.ErrorCode != ErrorCode.ErrorNone
                    && _dischargeLimitApplied)
                {
                    _dischargeLimitApplied.Reset();
                }

                // Above 90 the temperature flag is set; once set, it is cleared by a reading that
                // is not above 90 and is under 100 minus CriticalTemperatureSpacing.
                if (status.TemperaturePercentage > 90d)
                {
                    Warning(
                        Source.DeviceManager,
                        "The discharger is near it's critical operating temperature");

                    _criticalTemperature.Set(true);
                }
                else if (_criticalTemperature
                    && status.TemperaturePercentage < 100d - CriticalTemperatureSpacing)
                {
                    Warning(
                        Source.DeviceManager,
                        "Critical discharger temperature warning cleared");

                    _criticalTemperature.Reset();
                }
            }
            else if (status == null)
            {
                Error(
                    Source.DeviceManager,
                    "Discharge status request / set current request timed out.");
            }

            // A reply after a setpoint change confirms that change to the handler once.
            if (CurrentState == InternalSlotState.Discharging
                && _dischargeCurrentChanged
                && status != null)
            {
                DoDischargeEvent(DischargeEvents.CurrentApplied, EventArgs.Empty);
                _dischargeCurrentChanged.Reset();
            }

            // The first valid reply after a positive current was set enables status validation,
            // which CheckNearBatteryEnd requires.
            if (status != null
                && status.Valid
                && CurrentState == InternalSlotState.Discharging)
            {
                if (_firstTimeCurrentSet)
                {
                    _mayValidateInverterStatus.Set();
                }

                _currentChangeSetSuccessfull.Set();
            }
        }

        private void DischargeReadyForStart(
            object sender,
            IDischargerStatus status)
        {
            this.LogWarning(Source.DeviceManager, $"received: {status}");

            if (status != null && status.Valid && !status.HasError && !status.DCPowerClipping)
            {
                DischargeStatusCatcher(sender, status);
                return;
            }

            if (status != null && status.Valid && status.HasError)
            {
                Debug(Source.DeviceManager, "status: {0}", status);
            }
        }

        #region discharge current control

        /// <summary>
        /// Updates the discharge current to the current set.
        /// </summary>
        private bool UpdateDischargeCurrent()
        {
            bool apply;
            var discharge = _appliedDischargeCurrent.Value;

            // A new setpoint counts when it differs from the working one by at least
            // NewDischargeCurrentDifference; it is corrected with currentChanged true, which
            // scales it by the correction factor, and any limit hold is dropped.
            if (Math.Abs(_setDischargeCurrent - _newDischargeCurrent) >= NewDischargeCurrentDifference)
            {
                discharge = GetCorrectedCurrent(
                    _newDischargeCurrent,
                    true,
                    out apply);

                _currentChangeSetSuccessfull.Set();
                _dischargeCurrentChanged.Set();
                _dischargeLimitApplied.Reset();

                // From here the new value is the working setpoint until the next change.
                _setDischargeCurrent.Set(_newDischargeCurrent);
            }
            else
            {
                discharge = GetCorrectedCurrent(
                    _setDischargeCurrent,
                    false,
                    out apply);
            }

            // When nothing needs sending, a status poll goes out once the countdown drops below
            // zero; the stored status is cleared first, so the reply is fresh.
            if (!apply && _requestDischargerStatus.Decrement() < 0)
            {
                _dischargerStatus.Set(null);
                _requestDischargerStatus.Set(RequestDischargerStatusTicks);
                return _device.GetDischargerStatus(DischargeStatusCatcher);
            }

            if (apply)
            {
                _requestDischargerStatus.Set(RequestDischargerStatusTicks);
            }
            
            // The previous request has been answered, so the corrected current is sent.
            if (_dischargerStatus.Value != null && apply)
            {
                _dischargerStatus.Set(null);
                if (_device.SetDischargeCurrent(
                    discharge,
                    null,
                    DischargeStatusCatcher))
                {
                    _dischargerStatusRetries.Reset();
                    // A zero setpoint does not mark the first current as set, so status validation
                    // stays off.
                    if (_setDischargeCurrent <= 0d)
                    {
                        return true;
                    }

                    _firstTimeCurrentSet.Set();
                }
                else
                {
                    return false;
                }
            }
            else if (_dischargerStatus.Value == null && apply)
            {
                // The previous request is still unanswered: the applied current is resent up to
                // DischargerNoResponseStatusRetry times, then false is returned so the discharge
                // stops. Example: with the limit 10, the eleventh unanswered applying tick returns
                // false.
                if (_dischargerStatusRetries < DischargerNoResponseStatusRetry)
                {
                    _dischargerStatusRetries.Increment();

                    if (!_device.SetDischargeCurrent(
                        _appliedDischargeCurrent,
                        null,
                        DischargeStatusCatcher))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private double GetCorrectedCurrent(
            double required,
            bool currentChanged,
            out bool apply)
        {
            // apply starts as currentChanged and is raised below whenever a correction has to be
            // sent.
            apply = currentChanged;
            // Setpoints below NewDischargeCurrentDifference pass through unchanged; a change to
            // such a value also zeroes the applied current.
            if (Math.Abs(required) < NewDischargeCurrentDifference)
            {
                if (currentChanged)
                {
                    _appliedDischargeCurrent.Set(0d);
                }

                return required;
            }

            var adjustment = 0d;

            if (currentChanged)
            {
                // A new setpoint is scaled by the learned factor. Example: factor 1.2 and setpoint
                // 5 give 6. Going below 1 from a higher applied value starts at setpoint plus
                // FastSwitchThreshold instead, so 0.5 gives 0.6.
                var temp = required * _correctionFactor;
                if (required < 1 && _appliedDischargeCurrent > required)
                {
                    temp = required + FastSwitchThreshold;
                }
                _appliedDischargeCurrent.Set(temp);
            }
            else if (_dischargerStatus.Value == null)
            {
                // Without a reply to the last request, the previous applied value is kept and
                // nothing is sent.
                return _appliedDischargeCurrent;
            }

            // After a reconnect with reset, the setpoint is sent as is until at least 0.5 is
            // measured again, with Q seeded from the setpoint.
            if (_restoringDischarge && _currentCalculationLoop.BatDischargeCurrent < 0.5d)
            {
                apply = true;
                _currentCorrectionQ.Set(required);
                _appliedDischargeCurrent.Set(required);
                return _appliedDischargeCurrent;
            }
            else
            {
                _restoringDischarge.Reset();
            }

            // r is the deviation of the measurement from the filtered estimate X; curDiff is the
            // distance of the measurement from the setpoint.
            var r = Math.Abs(_currentCalculationLoop.BatDischargeCurrent - _currentCorrectionX);
            var curDiff = Math.Abs(required - _currentCalculationLoop.BatDischargeCurrent);
            // rr is 0.1 from 1.5 upward, 0.02 from CurrentAlphaIIR up to 1.5, and 0.05 below that.
            var rr = required >= 1.5 ? HighCurrentCorrectionR : required >= CurrentAlphaIIR ? UltraLowCurrentCorrectionR : LowCurrentCorrectionR;
            // Battery impedance, clamped between DefaultImpedanceLevel and HighImpedanceLevel,
            // scales rr linearly from gain 1 down to HighImpedanceGain. Example: 250 gives slope
            // 0.5 and gain 0.65, so rr 0.1 becomes 0.065; 50 counts as 100 (gain 1) and 500 as 400
            // (gain 0.3).
            var batImpedance = Math.Min(Math.Max(DefaultImpedanceLevel, _currentCalculationLoop.BatImpedance), HighImpedanceLevel);
            var impedanceSlope = 1d - (batImpedance - DefaultImpedanceLevel) / (HighImpedanceLevel - DefaultImpedanceLevel);
            var dynImpedanceGain = HighImpedanceGain + (1 - HighImpedanceGain) * impedanceSlope;
            rr *= Math.Abs(dynImpedanceGain);

            // The tolerance is subtracted from r; deviations within it count as
            // NewDischargeCurrentDifference, so r stays positive.
            if (r > rr)
            {
                r -= rr;
            }
            else
            {
                r = NewDischargeCurrentDifference;
            }

            // The filter learns only while more than half the setpoint flows: Q moves toward r by
            // CurrentAlphaIIR, K = Q / (Q + rr), and X moves toward the measurement by K. Example:
            // Q 0.1 and r 0.3 give Q 0.13; with rr 0.065, K becomes about 0.667.
            if (_currentCalculationLoop.BatDischargeCurrent > required / 2d)
            {
                _restoringDischarge.Reset();

                _currentCorrectionQ.Add(CurrentAlphaIIR * (r - _currentCorrectionQ));
                _currentCorrectionK.Set(_currentCorrectionQ / (_currentCorrectionQ + rr));
                _currentCorrectionX.Add(_currentCorrectionK * (_currentCalculationLoop.BatDischargeCurrent - _currentCorrectionX));
            }

            // Corrections need K above 0.0075 for setpoints from 1 upward and above 0.001 below;
            // the adjustment is the error scaled by K. Example: setpoint 2, measured 1.8 and K 0.4
            // give +0.08.
            var rek = required >= 1 ? HighCurrentRegulationKThreshold : LowCurrentRegulationKThreshold;
            if (_currentCorrectionK > rek)
            {
                adjustment = (required - _currentCalculationLoop.BatDischargeCurrent) * _currentCorrectionK;
            }

            // While a limit is applied, upward corrections are dropped entirely and nothing is
            // sent for them.
            if (_dischargeLimitApplied
                  && adjustment > 0d)
            {
                // we don't apply but wait at least until the current is applied or we're in the desired range already.
                apply = false;
                adjustment = 0d;
            }
            else if (curDiff > _appliedDischargeCurrent / 2d)
            {
                // A measurement off by more than half the applied current forces a send; for
                // setpoints above 1 it also counts toward DischargerSameCurrentSetRetry.
                if (required > 1d)
                {
                    _dischargerSetSameCurrent.Increment();
                }

                apply = true;
            }
            else
            {
                // Back within range, the same-current count starts over.
                _dischargerSetSameCurrent.Reset();
            }

            // Without a limit hold, or when reducing, the adjustment is added and sending is
            // forced; the applied current is then clamped at 0.
            if (!_dischargeLimitApplied
                || adjustment < 0d)
            {
                apply = true;
                _dischargeLimitApplied.Reset();
                _appliedDischargeCurrent.Add(adjustment);

                if (_appliedDischargeCurrent < 0d)
                {
                    _appliedDischargeCurrent.Reset();
                }
            }

            // required is at least NewDischargeCurrentDifference here, so the division is defined;
            // StateProcess stops the discharge when the factor exceeds
            // MaximumCorrectionFactorAllowed. Example: applied 6.6 for setpoint 6 gives 1.1.
            _correctionFactor.Set(_appliedDischargeCurrent / required);
            return _appliedDischargeCurrent;
        }
        #endregion

        private void CheckNearBatteryEnd()
        {
            // diff compares the current sent to the discharger with the current actually measured
            // on the short queue.
            var diff = Math.Abs(_appliedDischargeCurrent - _currentCalculationLoop.BatDischargeCurrent);
            // Counting needs all of: Discharging, not yet detected, loaded voltage at or below
            // NearBatteryEndDetectionVoltage, status validation active, a successful set, and a
            // measured shortfall of at least half the applied current. Example: applied 10,
            // measured 4 and 20.5 loaded counts; measured 6 does not.
            if (CurrentState != InternalSlotState.Discharging
                || _nearBatteryEnd
                || _longPeriodChannelData.BatVoltLoad > NearBatteryEndDetectionVoltage
                || !_mayValidateInverterStatus
                || !_currentChangeSetSuccessfull
                || diff < _appliedDischargeCurrent / 2d)
            {
                // Any tick that misses a condition restarts the count, so detection needs
                // NearBatteryEndDebounce consecutive ticks.
                if (!_nearBatteryEnd)
                {
                    _nearBatteryEndDebounce.Set(0);
                }
                return;
            }

            if (_nearBatteryEndDebounce.Increment() < NearBatteryEndDebounce)
            {
                return;
            }

            // Once raised, the flag stays until EnterDischarging clears it.
            _nearBatteryEnd.Set();
            DoLogMessage(MessageType.Info, Strings.NearBatteryEmpty);
        }

        #endregion
        #region IModule BA750 specific implementation

        public bool PrepareDischarging(
            DischargeOptions options)
        {
            // Requires Idle with a free inverter, no pending request and a voltage in range; the
            // inverter is claimed last, so failing an earlier condition claims nothing.
            if (!IsDischargerAvailable
                || _requestedChannelState != InternalSlotState.Initializing
                || !AllowedToDischarge(_longPeriodChannelData)
                || _device.Inverter?.ClaimDischarger(ChannelID) == false)
            {
                return false;
            }

            // Only the request is set here; StateProcess starts the sequence on its next tick.
            _requestedChannelState.Set(InternalSlotState.TargetStartingDischarge);
            _dischargeOptions = options ?? new DischargeOptions();

            Logger.Debug(Source.DeviceManager, "Setting inverter channel to {0}", ChannelID);
            // Claiming the shared inverter changes discharger availability for every channel of
            // the device.
            foreach (DeviceChannel channel in _device.MeasurmentChannels.Cast<DeviceChannel>())
            {
                channel.UpdateDischargerAvailability();
            }

            if (_dischargeOptions?.SampleRawData ?? false)
            {
                _device.StartRawSampleDump(
                    AdcChannel.DischargeCurrent,
                    AdcChannel.LoadHighVoltage,
                    $"D:\\discharge_{DateTime.UtcNow.Ticks}");
            }

            return true;
        }

        public bool SetDischargeCurrent(
            double current)
        {
            current = ApplyDischargePowerLimit(current);

            // Before status validation begins, Q is seeded with the request, which makes K = Q /
            // (Q + rr) large at the start.
            if (!_mayValidateInverterStatus)
            {
                _currentCorrectionQ.Set(current);
            }

            // Rejected outside Discharging, for negative values and for changes smaller than
            // NewDischargeCurrentDifference; an accepted value is taken up by
            // UpdateDischargeCurrent on a later tick.
            if (CurrentState != InternalSlotState.Discharging
                || current < 0d || Math.Abs(current - _newDischargeCurrent) < NewDischargeCurrentDifference)
            {
                return false;
            }

            _newDischargeCurrent.Set(current);

            return true;
        }

        private double ApplyDischargePowerLimit(double current)
        {
            return current;
        }

        public bool StopDischarge()
        {
            var state = _requestedChannelState.Value;
            // Only while discharging and with either no request or the start target pending; a
            // stop during start becomes TargetAbortingStartDischarge, otherwise
            // TargetStopDischarging.
            if (!IsDischarging
                || (state != InternalSlotState.Initializing
                    && state != InternalSlotState.TargetStartingDischarge))
            {
                return false;
            }

            if (_dischargeOptions?.SampleRawData ?? false)
            {
                _device.StopRawSampleDump();
            }

            var retry = 10;

            // The two-argument Set, with the read state as its second argument, is called up to
            // eleven times while it returns false.
            while (_requestedChannelState.Set(
                state == InternalSlotState.TargetStartingDischarge 
                    ? InternalSlotState.TargetAbortingStartDischarge
                    : InternalSlotState.TargetStopDischarging,
                state) == false &&
                --retry >= 0)
            {
            }
            
            return true;
        }
        #endregion

        #region IDischargeChannel implementation

        /// <summary>
        /// Gets the device the discharge channel is member of
        /// </summary>
        public IDevice DischargeDevice
        {
            get { return _device; }
        }

        public DischargerVersion DischargerVersion
        {
            get
            {
                // The version is inferred from the discharger supply voltages on the short queue.
                // Example: high 12 with low 5 gives SuperDischarger, low 3.3 gives Discharger, low
                // 2 gives Unknown; high 6 gives None whatever the low voltage.
                if (_currentCalculationLoop.DischargerHighVoltage < MinInverter12V)
                {
                    return DischargerVersion.None;
                }

                if (_currentCalculationLoop.DischargerLowVoltage > MinInverter5V)
                {
                    return DischargerVersion.SuperDischarger;
                }
                
                if (_currentCalculationLoop.DischargerLowVoltage > MinInverter3V)
                {
                    return DischargerVersion.Discharger;
                }

                return DischargerVersion.Unknown;
            }
        }

        /// <summary>
        /// Gets whether the slot is discharging a battery
        /// </summary>
        public bool IsDischarging
        {
            // Range check over the enum order, from Discharging through AbortingDischarge.
            get { return _channelState >= InternalSlotState.Discharging && _channelState <= InternalSlotState.AbortingDischarge; }
        }

        /// <summary>
        /// Gets whether the discharger is available for discharging another battery
        /// </summary>
        public bool IsDischargerAvailable
        {
            get
            {
                if (CurrentState != InternalSlotState.Idle)
                {
                    return false;
                }

                // A missing device or inverter counts as unavailable.
                var result = _device?.Inverter?.IsFree;
                return result.HasValue && result.Value;
            }
        }

        double IDischargeChannel.DataPointRateHz
        {
            // Samples per second of the long queue; for example a period of 500 ms gives 2 Hz.
            get { return 1d / (_longPeriodChannelData.DataPeriodMS / 1000d); }
        }

        #endregion

        public override void Initialize(
            IMeasurementHandler channelHandler)
        {
            _channelState.Set(InternalSlotState.Initializing); // go to idle, we handle it down below based on '_handler'
            // register for data points
            _currentCalculationLoop.UpdateIntervalPassed += ShortQueueIntervalUpdate;

            // The one-second send interval is measured from this point.
            _lastSendDataTime = _longPeriodChannelData.MilliSecondPassed;

            // The handler is published last; until then the Initializing state keeps waiting.
            Interlocked.Exchange(ref _handler, channelHandler);
        }

        #region IDeviceChannel implementation

        internal void Reconnected(
            bool gotReset)
        {
            // Only a busy channel reports the reconnect to the handler.
            if (IsBusy)
            {
                DoLogMessage(MessageType.Info, "Device reconnected.");
            }

            if (!gotReset)
            {
                return;
            }
            
            // After a device reset, old averages are dropped, sending is held off for
            // DataSendBlackoutMS more, and an active discharge is flagged for restoring in
            // GetCorrectedCurrent.
            _longPeriodChannelData.Clear();
            _currentCalculationLoop.Clear();
            _lastSendDataTime += DataSendBlackoutMS;
            _restoringDischarge.Set(CurrentState == InternalSlotState.Discharging);
        }

        public override void Disconnected(
            string source)
        {
            // Every listener kind is told about the disconnect, whatever the state.
            DoIdleEvent(
                IdleEvents.Disconnected,
                EventArgs.Empty);
            DoChargeEvent(
                ChargeEvents.Disconnected,
                EventArgs.Empty);
            DoDischargeEvent(
                DischargeEvents.Disconnected,
                EventArgs.Empty);
        }

        public override void NotifyConnected()
        {
            DoLogMessage(
                MessageType.Info,
                Strings.DeviceConnectedSuccessfully);
        }

        public override void NotifyDisconnected()
        {
            DoLogMessage(
                MessageType.Info,
                Strings.DeviceDisconnected);
        }

        public override void NotifyReconnected()
        {
            DoLogMessage(
                MessageType.Info,
                Strings.DeviceReconnected);
        }

        public override void NotifyConnectionFailed(
            string errorMessage)
        {
            DoLogMessage(
                MessageType.Info,
                Utils.Format(Strings.DeviceConnectionFailed, errorMessage));
        }

        public override void SetLedState(
            LedState state,
            LedColor color)
        {
            // Off clears all bits; otherwise the blink bits and color bits are combined. Example:
            // BlinkSlow with Orange gives BlinkSlow | Red | Green.
            var registerState = LedRegister.Off;
            if (state != LedState.Off)
            {
                // LedState.Constant adds no bits, so a lit LED only carries the color bits.
                registerState |= GetRegisterValueForLedState(state);
                registerState |= GetRegisterValueForLedColor(color);
            }

            // The new LED value is pushed to the hardware right away.
            _device.SetLeds(ChannelID, registerState);
            _device.SendRegisters(ChannelID);
        }

        private static LedRegister GetRegisterValueForLedColor(
            LedColor color)
        {
            switch (color)
            {
                case LedColor.Orange:
                    // Orange is produced by lighting red and green together.
                    return LedRegister.Red | LedRegister.Green;

                case LedColor.Green:
                    return LedRegister.Green;

                case LedColor.Red:
                    return LedRegister.Red;

                default:
                    throw new NotImplementedException("Unknown LedColor to set");
            }
        }

        private static LedRegister GetRegisterValueForLedState(
            LedState state)
        {
            switch (state)
            {
                case LedState.Off:
                    return LedRegister.Off;

                case LedState.Constant:
                    return LedRegister.Off;

                case LedState.BlinkSlow:
                    return LedRegister.BlinkSlow;

                case LedState.BlinkFast:
                    return LedRegister.BlinkFast;

                default:
                    throw new NotImplementedException("Unknown LedState to set");
            }
        }

        /// <summary>
        /// Will be called when the measurement is about to stop.
        /// 
        /// The channel then needs to set it's state to idle.
        /// </summary>
        public override void Stop()
        {
            // Both calls only post requests; the state machine completes the stop on later ticks.
            if (IsCharging)
            {
                StopCharging();
            }

            if (IsDischarging)
            {
                StopDischarge();
            }
        }

        public override TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics
        {
            get
            {
                return _device._bmsInterface[base.ID].Statistics;
            }
        }

        #endregion

        #region IAnalogDataChannel implementation

        public override IChannelData AnalogDataValues
        {
            get { return _longPeriodChannelData; }
        }
        #endregion

        #region IChargeChannel implementation

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Tries to start a charging sequence
        /// </summary>
        /// <returns>true if the sequence was started, otherwise false</returns>
        public bool StartCharging(double adapterOutputVoltage, bool enableChargeCurrentRouting, bool enableChargeSignalRouting, bool sendChargeData = true)
        {
            // Allowed only in Idle with no pending request.
            if (!IsChargerAvailable || _requestedChannelState != InternalSlotState.Initializing)
            {
                return false;
            }

            // The charge relay is always set, plus power and signal routing as requested. Example:
            // routing current but not signal gives Charge | ChargerPower.
            var relayRegister = RelayRegister.Charge;
            if (enableChargeCurrentRouting)
            {
                relayRegister |= RelayRegister.ChargerPower;
            }

            if (enableChargeSignalRouting)
            {
                relayRegister |= RelayRegister.ChargerSignal;
            }

            _chargeConfiguration.Set(relayRegister);
            _sendChargeData.Set(sendChargeData);
            _requestedChannelState.Set(InternalSlotState.StartingCharge);
            // The adapter voltage goes to both queues for charge current correction; StopCharging
            // passes -1.
            SetChargeCurrentCorrectionVoltage(adapterOutputVoltage);
            return true;
        }

        /// <summary>
        /// Tries to stop a charging sequence
        /// </summary>
        /// <returns>true if the sequence was stopped, otherwise false</returns>
        public bool StopCharging()
        {
            // Only while starting or charging and with no pending request; the state machine
            // returns to Idle on a later tick.
            if (!IsCharging || _requestedChannelState != InternalSlotState.Initializing)
            {
                return false;
            }

            _requestedChannelState.Set(InternalSlotState.Idle);
            SetChargeCurrentCorrectionVoltage(-1d);
            return true;
        }

        private void SetChargeCurrentCorrectionVoltage(
            double voltage)
        {
            _longPeriodChannelData.SetChargeCurrentCorrection(voltage);
            _currentCalculationLoop.SetChargeCurrentCorrection(voltage);
        }

        /// <summary>
        /// Gets the device the channel is belonging to
        /// </summary>
        public IDevice ChargeDevice
        {
            get { return _device; }
        }

        /// <summary>
        /// Gets whether the charger is present
        /// </summary>
        public bool IsChargerPresent
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets whether the slot is charging a battery
        /// </summary>
        public bool IsCharging
        {
            get { return _channelState == InternalSlotState.StartingCharge || _channelState == InternalSlotState.Charging; }
        }

        /// <summary>
        /// Gets wheter the charger is available for charging
        /// </summary>
        public bool IsChargerAvailable
        {
            get { return _channelState == InternalSlotState.Idle; }
        }

        /// <summary>
        /// Gets whether the device can specify if the charge current will be routed to the battery or not
        /// </summary>
        public bool CanRouteChargeCurrent
        {
            get { return true; }
        }

        double IChargeChannel.DataPointRateHz
        {
            get { return 1d / (_longPeriodChannelData.DataPeriodMS / 1000d); }
        }


        #endregion
        
        #region IChannel BMS Implementation

        public bool ClaimChannel(
            IBMSClient plugin)
        {
            // BMS calls are forwarded to the device together with this channel's ID.
            return _device.BMSClaimChannel(ChannelID, plugin);
        }

        public bool BMSChannelReset(
            BMSChannelConfiguration config)
        {
            return _device.BMSChannelReset(ChannelID, config);
        }

        public bool BMSWrite(
            BMSChannelConfiguration config,
            IBmsRegisterBase reg,
            Action<object, IBMSResponse> callback)
        {
            // The register descriptor is unpacked into register number and raw data before
            // forwarding.
            return BMSWrite(config, reg.Register, reg.RawWriteValue, callback);
        }

        public bool BMSWrite(
            BMSChannelConfiguration config,
            byte register,
            byte[] data,
            Action<object, IBMSResponse> callback)
        {
            return _device.BMSWrite(ChannelID, config, register, data, callback);
        }

        public bool BMSRead(
            BMSChannelConfiguration config,
            IBmsRegisterBase reg,
            Action<object, IBMSResponse> callback)
        {
            return BMSRead(config, reg.Register, reg.Length, callback);
        }

        public bool BMSRead(
            BMSChannelConfiguration config,
            byte register,
            byte length,
            Action<object, IBMSResponse> callback)
        {
            return _device.BMSRead(ChannelID, config, register, length, callback);
        }

        public bool BMSWriteRead(
            BMSChannelConfiguration config,
            IBmsRegisterBase reg,
            Action<object, IBMSResponse> callback)
        {
            return BMSWriteRead(config, reg.Register, reg.RawWriteValue, reg.Length, callback);
        }

        public bool BMSWriteRead(
            BMSChannelConfiguration config,
            byte register,
            byte[] writeData,
            byte readLength,
            Action<object, IBMSResponse> callback)
        {
            return _device.BMSWriteRead(ChannelID, config, register, writeData, readLength, callback);
        }

        public bool ReleaseChannel(
            IBMSClient plugin)
        {
            return _device.BMSReleaseChannel(ChannelID, plugin);
        }

        public IBMSChannel BaseChannel
        {
            get { return this; }
        }

        public CommunicationProtocol Protocol
        {
            // BMS traffic on this channel is reported as I2C.
            get { return CommunicationProtocol.I2C; }
        }

        #endregion

        #region event handling

        private enum InverterSubState
        {
            /// <summary>
            /// First step of an exchange and the value the sub-state field starts with.
            /// </summary>
            CheckResponse,
            Delay1,
            RequestStatus,
            Delay3,
            SendCommand,
        }

        private void DoTick(
            int msPassed)
        {
            // Every forwarding helper uses ?. because _handler stays null until Initialize.
            _handler?.Tick(msPassed);
        }

        private void DoButtonEvent(
            ChannelButtonEventArgs args)
        {
            _handler?.ButtonEvent(args);
        }

        private void DoDischargeEvent(
            DischargeEvents evt,
            EventArgs args)
        {
            _handler?.DischargeEvent(evt, args);
        }

        private void DoChargeEvent(
            ChargeEvents evt,
            EventArgs args)
        {
            _handler?.ChargeEvent(evt, args);
        }

        private void DoBMSEvent(
            BMSEvents evt,
            EventArgs args)
        {
            _handler?.BMSEvent(evt, args);
        }

        private void DoIdleEvent(
            IdleEvents evt,
            EventArgs args)
        {
            _handler?.IdleEvent(evt, args);
        }

        private void DoProcessChannelData(
            IChannelData data)
        {
        }

        internal void DoLogMessage(
            MessageType type,
            string message)
        {
            _handler?.LogMessage(type, message);
        }

        private void DoClear_LogError()
        {
            _handler?.ClearLogError();
        }
        #endregion
    }
}
