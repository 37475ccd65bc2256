using System;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;
using Source = BelnoRo.Core.Logging.Source;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
    /// <summary>
    /// State manager logic for Discharging.
    /// </summary>
    [Serializable]
    public class DischargeLogic : GeneralLogic
    {
        #region Constants
        private const double LowestCurrentForDischargeEnd = 0.75;	// Amps
        #endregion

        #region Variables
        private readonly AtomicBool _started                  = new AtomicBool();
        private readonly AtomicBool _sendDischargeStopReason  = new AtomicBool();
        private readonly AtomicULong _lastDischargeTime       = new AtomicULong();
        private readonly AtomicULong _applyLastDischargeTime  = new AtomicULong();
        private readonly AtomicBool _hardwareClipping         = new AtomicBool();
        private readonly AtomicBool _currentApplied           = new AtomicBool(true);
        private readonly AtomicBool _dischargeCurrentCouldNotBeSet = new AtomicBool();
        private readonly AtomicBool _inputVoltageToLow = new AtomicBool();

        private DischargeStepQueue _stepQueue;
        private DischargerData _lastData;
        private double _absoluteMaxDischargeVoltage;
        private double _absoluteMaxPeakPower;
        private OverTemperatureData _overTemperature;
        private int _currentNotAppliedDebounce = CurrentNotAppliedDebounce;

        private readonly AtomicInt _millisecondsPassed = new AtomicInt();
        private const int CurrentNotAppliedDebounce = 4; // *250 millisecond = 1 second
        #endregion

        #region Construction
        /// <summary>
        /// Constructor used by the generic object creation framework
        /// </summary>
        public DischargeLogic()
        {
        }

        /// <summary>
        /// Constructs a new logic class
        /// </summary>
        /// <param name="slot">Battery slot to work with</param>
        /// <param name="parameters">Parameter set to used for the test</param>
        /// <param name="channel">The channel to output discharge current to</param>
        public DischargeLogic(BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel)
            : base(slot, parameters, channel)
        {
            // Only thing that possibly needs persisting ...
            _stepQueue = new DischargeStepQueue(BatterySlot, Parameters);
            SetSafetyLimits();
        }

        private void SetSafetyLimits()
        {
            // Each limit is the nominal maximum plus a safety tolerance. The voltage limit comes
            // from the charger's upper limit voltage, and the power limit from the discharge
            // device's peak power rating.
            _absoluteMaxDischargeVoltage = Parameters.ChargerParams.GetUpperLimitChargeVoltage() + SafetyLimits.VoltageTolerance(Parameters.ChargerParams.OutputVoltage);
            _absoluteMaxPeakPower = Channel.DischargeDevice.DeviceRatings.MaximumPowerPeak + SafetyLimits.PowerTolerance(Channel.DischargeDevice.DeviceRatings.MaximumPowerPeak);
        }
        #endregion

        #region Restore handling
        /// <summary>
        /// Handle restore of data after serialization or cold serialization
        /// </summary>
        /// <param name="restoreType">Type of restore being performed</param>
        protected override void onRestore(RestoreType restoreType)
        {
            base.onRestore(restoreType);

            RestoreDischargeQueue();

            // On a cold restore, _lastData is handed back to the pool. ProcessData then swaps the
            // pooled instance with each new sample.
            if (restoreType == RestoreType.Cold)
            {
                // Reclaim the memory without discarding it
                ObjectPool.Add(_lastData);
            }
        }

        /// <summary>
        /// Restore the discharge queue after deserialization
        /// </summary>
        private void RestoreDischargeQueue()
        {
            // old version?
            if (_stepQueue == null)
            {
                // A serialized state without a step queue gets a new one built from the current
                // parameters.
                _stepQueue = new DischargeStepQueue(BatterySlot, Parameters);
            }

            // The queue is restored with the current slot and parameters after deserialization.
            // This is done even when the queue was just created above.
            _stepQueue.Restore(BatterySlot, Parameters); 
        }
        #endregion

        #region Input handling
        /// <summary>
        /// Stores the last discharge time so it can be applied after the next MeaurementData is received
        /// </summary>
        internal void ApplyLastDischargeTime()
        {
            // The offset takes effect on the next DischargerData, in UpdateLastDischargeTime.
            // Until ApplyLastDischargeTime is called again, every later sample gets the same
            // offset.
            _applyLastDischargeTime.Set(_lastDischargeTime);
        }

        /// <summary>
        /// Process results from measurement
        /// </summary>
        /// <param name="data">Data used for current decissions</param>
        /// <remarks>Called from device polling thread</remarks>
        public override void ProcessData(IIdleData data)
        {
            // log booster voltage
            if (LogBoosterVoltage > 0)
            {
                LogBoosterVoltage--;

                BatterySlot.LogWarning(Source.StateProcess, string.Format("Internal voltages: (booster: {0:0.000} - inverterHigh: {1:0.000} - inverterLow: {2:0.000})", data.BoosterVoltage, data.HighDischargerVoltage, data.LowDischargerVoltage));
            }

            TryUpdateDischargeCurrent(null);
        }

        /// <summary>
        /// Process results from measurement
        /// </summary>
        /// <param name="data">Data used for current decissions</param>
        /// <remarks>Called from device polling thread</remarks>
        public void ProcessData(DischargerData data)
        {
            // log booster voltage
            if (LogBoosterVoltage > 0)
            {
                LogBoosterVoltage--;

                if (BatterySlot.Device.BaseDevice.IsConfigurableLoad)
                {
                    BatterySlot.LogWarning(Source.StateProcess, string.Format("Internal voltages: (dac: {0:0.000} - inverterHigh: {1:0.000} - inverterLow: {2:0.000})", data.DacOutputVoltage, data.HighDischargerVoltage, data.LowDischargerVoltage));
                }
                else
                {
                    BatterySlot.LogWarning(Source.StateProcess, string.Format("Internal voltages: (booster: {0:0.000} - inverterHigh: {1:0.000} - inverterLow: {2:0.000})", data.BoosterVoltage, data.HighDischargerVoltage, data.LowDischargerVoltage));
                }

                // When the last booster log line is written, the communication statistics are
                // written once as well. The BMS channel may be absent, and then a null value is
                // logged.
                if (LogBoosterVoltage == 0)
                {
                    BatterySlot.LogWarning(Source.StateProcess, string.Format("Last USB comm status: {0}", Channel.DischargeDevice.LastUsbStatistics));
                    BatterySlot.LogWarning(Source.StateProcess, string.Format("Last inverter comm status: {0}", Channel.DischargeDevice.LastInverterCommStatistics));
                    var bmsStats = BatterySlot.BMSChannel?.LastBmsCommStatistics;
                    BatterySlot.LogWarning(Source.StateProcess, string.Format("Last BMS comm status: {0}", bmsStats));
                }
            }

            UpdateLastDischargeTime(data);
            TryUpdateDischargeCurrent(data);			// Do always ..	
            UpdateParamsOk(data);
            UpdateDone(data);

            // The previous _lastData goes back to the pool, and this data becomes the last sample.
            // The caller must not reuse data after this call.
            ObjectPool.Swap(ref _lastData, data);
        }

        private void UpdateLastDischargeTime(IDischargerData data)
        {
            // The offset saved by ApplyLastDischargeTime is added to the device time, so time
            // continues from the last value. Example: if the last sample was at 120000 ms and the
            // new device time is 500 ms, the stored time becomes 120500 ms.
            data.TimeMS += _applyLastDischargeTime;
            _lastDischargeTime.Set(data.TimeMS);
        }

        private void UpdateParamsOk(IDischargerData data)
        {
            if (!ValuesInRange(data))
            {
                ParametersInvalid(GetFailureReason(data));
                return;
            }

            ParametersAreValid();
        }

        private bool ValuesInRange(IDischargerData data)
        {
            // Both the loaded voltage and the computed power, loaded voltage times discharge
            // current, must be at or below the absolute limits. Example: 52 V at 20 A gives 1040
            // W, which is compared with _absoluteMaxPeakPower.
            return _absoluteMaxDischargeVoltage >= data.VBatLoad &&
                   _absoluteMaxPeakPower >= (data.VBatLoad * data.DischargeCurrent);
        }

        private string GetFailureReason(IDischargerData data)
        {
            return Utils.Format(Strings.DischargingValuesAreNotWithinParameterLimits, data.VBatLoad, data.VBatLoad * data.DischargeCurrent, _absoluteMaxDischargeVoltage, _absoluteMaxPeakPower);
        }

		private void UpdateDone(IDischargerData data)
		{
			if (IsDischargeFinished(data))
			{
			    Finished();
			}
		}

		/// <summary>
		/// Any one of these conditions ends discharging. The stop reason is sent only the first
		/// time a check returns true; later calls still return true, but the latched
		/// _sendDischargeStopReason suppresses another message.
		/// </summary>
		private bool IsDischargeFinished(IDischargerData data)
		{
			if (ReachedMinimumAllowedBatteryVoltage(data) ||
				BatteryBMSTurnedOff(data)		  ||
				IsMininumSupportedDeviceVoltage(data) ||
				_dischargeCurrentCouldNotBeSet                ||
				_inputVoltageToLow ||
				_stepQueue.MustStopMeasurement(data))
			{
			    Console.WriteLine("stopping discharge because ReachedMinimumAllowedBatteryVoltage:"+ReachedMinimumAllowedBatteryVoltage(data));
			    Console.WriteLine("Parameters.BatteryParams.MinimumVoltageEndTest: {0}, Parameters.BatteryParams.MinimumVoltage: {1}, data.VBatUnLoad: {2}", Parameters.BatteryParams.MinimumVoltageEndTest,Parameters.BatteryParams.MinimumVoltage,data.VBatUnLoad);
			    Console.WriteLine("stopping discharge because BatteryBMSTurnedOff:" + BatteryBMSTurnedOff(data));
			    Console.WriteLine("Parameters.BatteryParams.GetBatteryOffCutOffVoltage(): {0}, data.VBatLoad: {1}, Channel.DischargeDevice.DeviceRatings.MinimumVoltage: {2}", Parameters.BatteryParams.GetBatteryOffCutOffVoltage(),data.VBatLoad, Channel.DischargeDevice.DeviceRatings.MinimumVoltage);
			    Console.WriteLine("data.DischargeCurrent: {0}, LowestCurrentForDischargeEnd: {1}",data.DischargeCurrent,LowestCurrentForDischargeEnd);
				Console.WriteLine("IsMinimumSupportedDeviceVoltage: " + IsMininumSupportedDeviceVoltage(data));
				Console.WriteLine("data.VBatLoad: {0}, BatterySlot.Device.DeviceRatings.MinimumVoltage: {1}",data.VBatLoad,BatterySlot.Device.DeviceRatings.MinimumVoltage);
			    Console.WriteLine("_dischargeCurrentCouldNotBeSet: " + _dischargeCurrentCouldNotBeSet);
			    Console.WriteLine("_inputVoltageToLow" + _inputVoltageToLow);
			    Console.WriteLine("_stepQueue.MustStopMeasurement" + _stepQueue.MustStopMeasurement(data));
				if (_sendDischargeStopReason)
				{
				    return true;
				}

				// The latch is set before the message is sent, so a reentrant or concurrent call
				// does not report the reason twice.
				_sendDischargeStopReason.Set();

				SendDischargeFinishedReason(data);
				return true;
			}

		    return false;
		}

		private void TryUpdateDischargeCurrent(IDischargerData data)
		{
			// A new current is only computed after the previous one has been confirmed through
			// CurrentApplied. While unconfirmed, each call counts the debounce down, and the
			// warning is logged once, when the count reaches zero. Started alone does not reset
			// this flag.
			if (_currentApplied && IsStarted)
			{
				_currentNotAppliedDebounce = CurrentNotAppliedDebounce;
				UpdateOverTemperature(data);
				UpdateDischargeCurrent(data);
			}
            else if (IsStarted)
            {
                // The count keeps going below zero after the warning, so the warning is not
                // repeated until a confirmed update resets it to CurrentNotAppliedDebounce.
                _currentNotAppliedDebounce--;
                if (_currentNotAppliedDebounce == 0)
                {
                    Logger.Warning(Source.StateProcess, "Current not applied, _currentApplied not cleared.");
                }
            }
        }

        private void UpdateOverTemperature(IDischargerData data)
        {
			// The pause is left when the alarm clears and entered when it rises. The
			// overtemperature record exists only while the alarm is active, and it is stored when
			// the alarm clears.
			if (!BatterySlot.BMSDischargeTemperatureAlarm && _overTemperature != null)
			{
				TrySendMessage(MessageType.Info, Strings.DischargeProcessResumedAfterCooldown);
				_overTemperature.Store(SaveMeaurementData);
				_overTemperature = null;
			}
			else if (BatterySlot.BMSDischargeTemperatureAlarm && _overTemperature == null)
			{
				TrySendMessage(MessageType.Info, Strings.DischargeProcessPausedDueToTemperature);
				_overTemperature = new OverTemperatureData(GuiBatteryState.Discharging);
			}

			// UpdateOverTemperature reads data.DischargeCurrent. The IIdleData overload passes
			// null here, so the update is skipped on that path.
			if (data != null)
			{
				_overTemperature?.Update(BatterySlot.BMSValueTemperature, data.DischargeCurrent);
			}
		}

		private void UpdateDischargeCurrent(IDischargerData data)
		{
			// The step queue advances by the time gathered through Tick since the last update. The
			// counter is reset afterwards, so each period is counted only once.
			_stepQueue.Tick(_millisecondsPassed);

			int nextDurationInMs;
			var current = _stepQueue.GetNewDischargeCurrent(data, out nextDurationInMs);

			SanitizeCurrent(ref current);

			UpdateDischarger(current);
			SetStepDuration(nextDurationInMs);

			_millisecondsPassed.Reset();
		}

		private void SanitizeCurrent(ref double current)
		{
			// The step queue's current is capped at the battery's maximum peak current before it
			// reaches the device. Lower values pass through unchanged.
			if (current > Parameters.BatteryParams.MaximumPeakCurrent)
			{
				current = Parameters.BatteryParams.MaximumPeakCurrent;
			}
		}

		private void UpdateDischarger(double current)
		{
			if (Channel.SetDischargeCurrent(current))
			{
				// A successful set clears the confirmation flag, so no further current is sent
				// until CurrentApplied is called.
				_currentApplied.Reset();
			}
		}

		private bool ReachedMinimumAllowedBatteryVoltage(IDischargerData data)
		{
			// This check is active only when the battery parameters enable MinimumVoltageEndTest.
			// It compares against the unloaded voltage, not the loaded one.
			return Parameters.BatteryParams.MinimumVoltageEndTest && Parameters.BatteryParams.MinimumVoltage > data.VBatUnLoad;
		}

		private bool BatteryBMSTurnedOff(IDischargerData data)
		{
		    // A voltage below either cut-off counts as BMS turn-off only while the current is also
		    // below 0.75 A. A voltage sag under a normal load therefore does not end discharging.
		    return (Parameters.BatteryParams.GetBatteryOffCutOffVoltage() > data.VBatLoad || Channel.DischargeDevice.DeviceRatings.MinimumVoltage > data.VBatLoad) && data.DischargeCurrent < LowestCurrentForDischargeEnd;
        }

	    private void SendDischargeFinishedReason(IDischargerData data)
	    {
		    string message = "Discharge stopped due to unknown reason...";

		    // The checks run in priority order, and the first match decides the reported reason.
		    // This order differs from the order of the checks in IsDischargeFinished.
		    if (_dischargeCurrentCouldNotBeSet)
		    {
			    message = Strings.StopDischargingMaxCorrectionFactor;
		    }
		    else if (_inputVoltageToLow)
		    {
			    message = Strings.StopDischargingDueToBatteryTurnoff;
		    }
		    else if (_stepQueue.MustStopMeasurement(data))
		    {
			    message = Strings.StopDischargingByDischargeModule;
		    }
		    else if (BatterySlot.BMSMinimumCellVoltageReached)
		    {
			    message = Strings.MimimumAllowedCellVoltageReached;
	        }
		    else if (ReachedMinimumAllowedBatteryVoltage(data))
		    {
			    message = Utils.Format(Strings.StopDischargingByLowVoltage,
				    data.VBatLoad,
				    Parameters.BatteryParams.MinimumVoltageEndTest
					    ? Parameters.BatteryParams.MinimumVoltage
					    : Parameters.BatteryParams.GetLowerLimitCutOffVoltage()/2.0f); // half to display lowest allowed
		    }
		    else if (IsMininumSupportedDeviceVoltage(data))
		    {
			    message = Utils.Format(Strings.MinimumSupportedDeviceVoltage, data.VBatLoad, BatterySlot.Device.DeviceRatings.MinimumVoltage);
		    }
		    else if (BatteryBMSTurnedOff(data))
		    {
			    message = Strings.StopDischargingDueToBatteryTurnoff;
		    }

            Channel.LogDebug(Source.StateProcess, message);
		    MessageType messageType = Settings.Current.ShowDischargeEndReasonOnPdf ? MessageType.PrintableInfo : MessageType.Info;
		    TrySendMessage(messageType, message);
	    }

		private bool IsMininumSupportedDeviceVoltage(IDischargerData data)
		{
			return data.VBatLoad <= BatterySlot.Device.DeviceRatings.MinimumVoltage;
		}
        #endregion

        #region Tick
        /// <summary>
        /// Updates the internal setting for time when not connected to actual hardware so that
        /// simulated discharge can be executed on time.
        /// </summary>
        /// <param name="milliSeconds">Milliseconds passed since last tick</param>
        public override void Tick(int milliSeconds)
        {
            // No time is gathered before Started, so the step queue cannot advance early.
            if (!_started)
            {
                return;
            }

            try
            {
                _millisecondsPassed.Add(milliSeconds);

                // this check is necessary to handle the case of discharge current not set in cold serialization situation
                if (_dischargeCurrentCouldNotBeSet || _inputVoltageToLow)
                {
                    // Do done execution as we want to get out ASAP, copying code from UpdateDone
                    if (!IsDone() && _lastData != null && IsDischargeFinished(_lastData))
                    {
                        Finished();
                    }
                }
            }
            catch (Exception e)
            {
                // An exception here is logged and not rethrown, so it does not stop the tick
                // caller.
                Channel.Log(Source.StateProcess, e);
            }
        }
        #endregion

        #region State manager implementation
        /// <summary>
        /// Called when the state starts executing.
        /// </summary>
        public override void Started()
        {
            _lastDischargeTime.Reset();
            _applyLastDischargeTime.Reset();
            _started.Set();
            _stepQueue.Started();
        }

        /// <summary>
        /// This method tells that the desired discharge current has been applied.
        /// </summary>
        public void CurrentApplied()
        {
            _currentApplied.Set();
        }

        /// <summary>
        /// Perform actions needed be performed in real mode when discharging is started.
        /// </summary>
        public virtual bool Enable()
        {
            bool isPrepared = Channel.PrepareDischarging(new DischargeOptions()
            {
                Frequency = this.BatterySlot.DebugSettings.DischargeOptions.Frequency,
                CurrentMode = this.BatterySlot.DebugSettings.DischargeOptions.CurrentMode,
                SampleRawData = this.BatterySlot.DebugSettings.DischargeOptions.SampleRawData,
                MinDischargeVoltage = (this.BatterySlot.Parameters.BatteryParams.MinimumVoltage - 8.0f) // BMS cut-off voltage - don't stop at BMS threshold, let BMS do it...
            });

            if (isPrepared)
            {
                // This sets how many data samples log internal voltages. Each ProcessData call
                // counts it down by one.
                LogBoosterVoltage = 50; // 5 seconds
            }

            return isPrepared;
        }

        /// <summary>
        /// Perform actions needed be performed in real mode when discharging is stopped.
        /// </summary>
        public virtual bool Disable()
        {
            return Channel.StopDischarge();
        }

        private void SendMeasurementData(IMeasurementData data)
        {
            BatterySlot.StoreMeasurmentData(data);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Inform about hardware clipping change
        /// </summary>
        public void HardwareClippingChanged(bool enabled)
        {
            if (enabled)
            {
                TrySendMessage(MessageType.Info, Strings.DischargeClippingEnabled);
            }

            _hardwareClipping.Set(enabled);
        }

        /// <summary>
        /// Get automatically calculated limit which the current BMS don't support
        /// </summary>
        public override string GetAbsoluteLimitsMessage()
        {
            return Utils.Format(Strings.SettingAbsoluteDischargeLimits, _absoluteMaxDischargeVoltage, _absoluteMaxPeakPower);
        }
        #endregion

        #region Store / restore methods
        /// <summary>
        /// Property for storing last data
        /// </summary>
        public DischargerData LastDischargeData
        {
            get { return _lastData; }
            set
            {
                _lastData = value;
                // The setter reads value.TimeMS, so it must not be assigned null.
                _lastDischargeTime.Set(value.TimeMS);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property for storing discharge current steps
        /// </summary>
        public DischargeStepQueue DischargeStepQueue
        {
            get { return _stepQueue; }
            set { _stepQueue = value; }
        }

        /// <summary>
        /// Property for storing AbsoluteMaximumDischargeVoltage
        /// </summary>
        public double AbsoluteMaximumDischargeVoltage
        {
            get { return _absoluteMaxDischargeVoltage; }
            set { _absoluteMaxDischargeVoltage = value; }
        }

        /// <summary>
        /// Property for storing AbsoluteMaximumDischargeCurrent
        /// </summary>
        public double AbsoluteMaximumDischargeCurrent
        {
            get { return _absoluteMaxPeakPower; }
            set { _absoluteMaxPeakPower = value; }
        }

        /// <summary>
        /// True if the Discharge logic has figured out that the desired discharge current can't be set.
        /// </summary>
        public bool DischargeCurrentCouldNotBeSet
        {
            get { return _dischargeCurrentCouldNotBeSet; }
            set { _dischargeCurrentCouldNotBeSet.Set(value); }
        }

	    /// <summary>
	    /// True if the Discharge logic has figured out that the discharge can't continue because of too low battery voltage.
	    /// </summary>
	    public bool InputVoltageToLow
	    {
		    get { return _inputVoltageToLow; }
		    set { _inputVoltageToLow.Set(value); }
	    }

		/// <summary>
		///  set when state is Starting
		/// </summary>
		public bool IsStarted
        {
            get { return _started; }
            set { _started.Set(value); }
        }

        /// <summary>
        /// Some devices does not support explicit sending of stop discharge report, they send it automatically at the end of discharge... AH-AlgoDischarger
        /// </summary>
        public bool SendDischargeStopReason
        {
            get { return _sendDischargeStopReason; }
            set { _sendDischargeStopReason.Set(value); }
        }

		/// <summary>
		/// Property for storing temperature details if battery is getting too hot
		/// </summary>
		public OverTemperatureData OverTemperature
		{
			get { return _overTemperature; }
			set { _overTemperature = value; }
		}

        /// <summary>
        /// Logs the actual voltage from battery booster
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int LogBoosterVoltage { get; private set; }
        #endregion
    }
}
