/*
 * Runs the charge step for one battery slot: the constructor fixes absolute voltage and current
 * ceilings, and each ChargerData sample passed to ProcessData is shifted onto a continuing
 * timeline, stored, fed into a filtered delta-V-over-time tracker, checked against the ceilings
 * and then used to advance the step. The step moves through a 4 s stabilization wait, a 20 s
 * validation window that records the start voltage, a one-time check whether the battery is really
 * charging, and then waits for the subclass's HasChargerFinished. Charging is judged by charger
 * current, BMS current, voltage rise or a BMS plugin verdict. Tick drives both timers apart from
 * samples, and a BMS temperature pause halts the sample-driven steps but not the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Filters;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using Utils = BelnoRo.Core.Utils;
using BelnoRo.Text;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
	/// <summary>
	/// Serializable, so its working state (limits, timers, flags, BMS override values) is also
	/// reachable through public setters, and onRestore re-links what a restore needs.
	/// </summary>
	[Serializable]
	public abstract class ChargeLogic : GeneralLogic
	{
		protected const double	VIncreaseIndicatingReadyForCharge	= 0.200; /*V*/

		internal const int RestartChargerAfterMinutes = 10;
		private readonly AtomicBool _started = new AtomicBool();

		private readonly AtomicBool _checkedIfCharging = new AtomicBool();

		protected const double DeltaVTSecondenIndicatesCharging	= 0.00005; /* delta V over T*/
		/// <summary>
		/// Voltage rise over _startVoltage at or above which the charge check reports charging;
		/// e.g. start 12.00 V and sample 12.02 V gives 0.02 ≥ 0.01.
		/// </summary>
		internal const double   VIncreaseIndicatingCharge		= 0.01; /* delta V*/

		/// <summary>
		/// Current in A at or above which a charger or BMS reading counts as charging;
		/// DelayForChargeLogic also uses it as a floor for its minimum charge current.
		/// </summary>
		internal   const double AIndicatingCharge				= 0.1;
		
		/// <summary>
		/// _lastChargeTime holds the shifted time of the newest sample. _applyLastChargeTime is the
		/// offset added to each incoming sample, copied from _lastChargeTime by
		/// ApplyLastChargeTime; e.g. an offset of 90000 ms turns a sample at 1000 ms into 91000 ms.
		/// </summary>
		private readonly AtomicULong _lastChargeTime = new AtomicULong();
		private readonly AtomicULong _applyLastChargeTime = new AtomicULong();

		private DeltaVT _chargeDeltaVT = null;

		private double _absoluteMaxChargeVoltage;
		private double _absoluteMaxChargeCurrent;
		/// <summary>
		/// -1 means not yet captured; GetStartVoltage fills it only while it is not positive, so
		/// the first validation sample sets it.
		/// </summary>
		private double _startVoltage = -1;
		private ChargerData _lastData;

		private TimeoutTimer _chargeStabilization;
		private TimeoutTimer _chargeValidation;

		private OverTemperatureData _overTemperature;
		
		private bool _canMeasureCurrent;
		private bool _canMeasureCurrentFromBms;
		private bool _canMeasureVoltageIncrease;
		private bool _temperatureOk;

		/// <summary>
		/// The override is active only when the plugin reports FullyCharged at all, and then
		/// IsCharging is the negation of that value.
		/// </summary>
		private bool _bmsPluginOverridesChargeState;
		private bool _bmsPluginOverrideIsCharging;
		private bool _bmsPluginOverrideChargeFailed;
		private string _bmsPluginCurrentBmsState;

		protected abstract void CreateTrickleTimers();
		protected abstract void OnStarted();
		protected abstract void StoreData( ChargerData data );
		protected abstract bool FinishedIfNoChargerDetect { get; }
		protected abstract bool HasChargerFinished( IChargerData data );
		protected abstract void OnStopped();
		protected abstract bool CheckBMSTemperature { get; }


		protected ChargeLogic ()
		{ }

		protected ChargeLogic( BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel )
			: base( slot, parameters, channel )
		{
			CalculateSafetyLimits();
			CreateAllTrickleTimers();
			CreateVoltageDeltaVT();
		}

		/// <summary>
		/// Parameter-based limits are preferred; device ratings are the fallback when no parameters
		/// were supplied.
		/// </summary>
		private void CalculateSafetyLimits()
		{
			if( !TrySafetlyLimitsByParameters() ) {
				SafetyLimitsByDeviceRating();
			}
		}

		private bool TrySafetlyLimitsByParameters()
		{
			if( Parameters == null ) return false;

			// Each ceiling is the upper charge limit plus a tolerance: for voltage derived from
			// the nominal output voltage, for current from the rated current.
			_absoluteMaxChargeVoltage = Parameters.ChargerParams.GetUpperLimitChargeVoltage() +
			                            SafetyLimits.VoltageTolerance( Parameters.ChargerParams.OutputVoltage );
			_absoluteMaxChargeCurrent = Parameters.ChargerParams.GetUpperLimitChargeCurrent() +
			                            SafetyLimits.CurrentTolerance( Parameters.ChargerParams.RatedCurrent );
			return true;
		}

		private void SafetyLimitsByDeviceRating()
		{
			_absoluteMaxChargeVoltage = Channel.ChargeDevice.DeviceRatings.MaximumVoltage;
			_absoluteMaxChargeCurrent = Channel.ChargeDevice.DeviceRatings.MaximumChargeCurrent;
		}

		private void CreateAllTrickleTimers()
		{
			CreateLocalTrickleTimers();
			CreateTrickleTimers();
		}

		private void CreateLocalTrickleTimers()
		{
			_chargeStabilization = new TimeoutTimer(Utils.MillisecFromSeconds(4));
			_chargeValidation = new TimeoutTimer(Utils.MillisecFromSeconds(20));
		}

		private void CreateVoltageDeltaVT()
		{
			_chargeDeltaVT = new DeltaVT(600000, 60000, new IIRFilter(0.15, ((IChargeChannel)Channel).DataPointRateHz, Channel), false);
		}

		/// <summary>
		/// On a cold restore the held sample is handed to ObjectPool; on every restore the delta
		/// tracker's logger is pointed back at the channel.
		/// </summary>
		protected override void onRestore( RestoreType restoreType )
		{
			base.onRestore( restoreType );

			if( restoreType == RestoreType.Cold )
				ObjectPool.Add( _lastData );

			_chargeDeltaVT.Logger = Channel;
		}

		/// <summary>
		/// Timers advance with elapsed time regardless of samples or temperature pauses, so the
		/// validation window can expire while paused and is then evaluated on the first sample
		/// after resume.
		/// </summary>
		public override void Tick( int milliSeconds )
		{
			_chargeStabilization.Tick( milliSeconds );
			_chargeValidation.Tick( milliSeconds );
		}

		/// <summary>
		/// Restarts the stabilization wait on each call, but sets the step duration to it only
		/// while _started is false. Both time values are reset here, so an offset applied before
		/// Started is discarded and ApplyLastChargeTime must come after it.
		/// </summary>
		public override void Started()
		{
			_chargeStabilization.Start();

			if( !_started )
				SetStepDuration( (int)_chargeStabilization.TrickleTime );

			_lastChargeTime.Reset();
			_applyLastChargeTime.Reset();
			_started.Set( true );
			OnStarted();
		}

		internal void ApplyLastChargeTime()
		{
			_applyLastChargeTime.Set( _lastChargeTime );
		}

		/// <summary>
		/// Idle samples carry no charger data, so only the temperature check can act; UpdateDone
		/// returns before any phase change when data is null.
		/// </summary>
		public override void ProcessData( IIdleData idleData )
		{
			UpdateDone( null );
		}

		/// <summary>
		/// Uses the first current reading and the first voltage reading above 5 V; temperature and
		/// its limit default to -1 when absent. Nothing changes unless both current and voltage are
		/// found, and the point is stamped with the last shifted charge time so ProcessData can age
		/// it.
		/// </summary>
		public void UpdateBmsData( IDynamicData[] dynamicData )
		{
			IDynamicData currentData  = dynamicData.FirstOrDefault( d => d.Description.YType == DynamicDataTypes.Current );
			IDynamicData voltageData  = dynamicData.FirstOrDefault( d => d.Description.YType == DynamicDataTypes.Voltage && d.YValue > 5.0 );
			IDynamicData bmsTemp      = dynamicData.FirstOrDefault( d => d.Description.YType == DynamicDataTypes.Temperature );
			IDynamicData bmsTempLimit = dynamicData.FirstOrDefault( d => d.Description.YType == DynamicDataTypes.ChargeModeTempLimit );

			if (currentData == null || voltageData == null) return;

			LastBMSData = new BMSChargeDataPoint( _lastChargeTime, voltageData.YValue, currentData.YValue,
			                                      bmsTemp == null ? -1.0 : bmsTemp.YValue,
			                                      bmsTempLimit == null ? -1.0 : bmsTempLimit.YValue );
		}

		/// <summary>
		/// E.g. FullyCharged true gives override on and not charging; FullyCharged null turns the
		/// override off and leaves IsCharging true; a null ChargeFailed counts as false.
		/// </summary>
		public void UpdateBmsData( BMSTrackingData trackingData )
		{
			_bmsPluginOverridesChargeState = trackingData.FullyCharged.HasValue;
			_bmsPluginOverrideIsCharging   = trackingData.FullyCharged.HasValue ? !trackingData.FullyCharged.GetValueOrDefault() : true;
			_bmsPluginOverrideChargeFailed = trackingData.ChargeFailed.GetValueOrDefault();
			_bmsPluginCurrentBmsState      = trackingData.BmsState;
		}

		/// <summary>
		/// Order matters: the timestamp is shifted before storing and filtering, the range check
		/// can flag invalid parameters before UpdateDone advances the step, and the sample replaces
		/// _lastData only at the end.
		/// </summary>
		public void ProcessData( ChargerData data )
		{
			// The BMS point is dropped once it is more than 300000 ms behind the sample on the
			// shifted timeline, so an old BMS current no longer feeds the charge check.
			if( LastBMSData != null && (long)( data.TimeMS + _applyLastChargeTime - LastBMSData.TimeMS ) > 300000 ) /* 5 minutes*/ {
				TrySendMessage( MessageType.Info, Strings.NoNewBMSDataReceivedDroppingCheck );
				LastBMSData = null;
			}

			UpdateLastChargeTime( data );
			StoreData( data );
			UpdateDeltaVT( data );
			UpdateParamsOk( data );
			UpdateDone( data );
			
			ObjectPool.Swap( ref _lastData, data );
		}

		private void UpdateLastChargeTime( IChargerData data )
		{
			if( data == null ) return;
			// Changes the caller's sample in place, so every later step and the stored copy see
			// the shifted time.
			data.TimeMS += _applyLastChargeTime;
			_lastChargeTime.Set( data.TimeMS );
		}

		private void UpdateDeltaVT( IChargerData data )
		{
			_chargeDeltaVT.Add( (long) data.TimeMS, data.VBat );
		}

		private void UpdateParamsOk( IChargerData data )
		{
			if( ValuesInRange( data ) == false ) {
				ParametersInvalid( GetFailureReason( data ) );
			}
			else {
				ParametersAreValid();
			}
		}

		private string GetFailureReason( IChargerData data )
		{
			return Utils.Format( Strings.ChargeParametersNotWithinSafetyLevels,
			                                data.VBat, data.ChargeCurrent,
			                                _absoluteMaxChargeVoltage, _absoluteMaxChargeCurrent );
		}

		/// <summary>
		/// Both readings must be at or under their ceilings; equality passes, e.g. max 14.6 V with
		/// VBat 14.6 V is in range.
		/// </summary>
		private bool ValuesInRange( IChargerData data )
		{
			return _absoluteMaxChargeVoltage >= data.VBat && _absoluteMaxChargeCurrent >= data.ChargeCurrent;
		}

		/// <summary>
		/// Advances at most one phase per sample, and nothing advances while a BMS temperature
		/// pause or an open over-temperature record is present.
		/// </summary>
		private void UpdateDone( IChargerData data )
		{
			if( CheckBMSTemperature ) CheckBatteryTemperature(data);

			if( BatterySlot.BMSChargeTempearturePause || _overTemperature != null ) return;
			if( data == null ) return;

			// After stabilization, and when the validation timer's Start call returns true, the
			// step duration switches to the validation window and the start voltage is captured.
			if( !_checkedIfCharging && _chargeStabilization.HasFinished() && _chargeValidation.Start() ) {
				SetStepDuration( (int)_chargeValidation.TrickleTime );
				GetStartVoltage( data );
			}
			else if( !_checkedIfCharging && _chargeValidation.HasFinished() ) {
				SetStepDuration( 1000 );
				CheckCharging( data );
			}
			else if( _checkedIfCharging && !Done && HasChargerFinished( data ) ) {
				SetStepDuration( 1000 );
				Finished();
			}
		}

		/// <summary>
		/// Either BMS flag opens one over-temperature record and sends one pause message; clearing
		/// both flags stores the record through SaveMeaurementData, sends the resume message and
		/// discards it.
		/// </summary>
		private void CheckBatteryTemperature(IChargerData data)
		{
			if (BatterySlot.BMSChargeTemperatureAlarm || BatterySlot.BMSChargeTempearturePause)
			{
				if (_overTemperature == null)
				{
					TrySendMessage(MessageType.Info, Strings.ChargeProcessPausedDueToTemperature);
					_overTemperature = new OverTemperatureData(GuiBatteryState.PreCharging);
				}
			}
			if (!BatterySlot.BMSChargeTemperatureAlarm && !BatterySlot.BMSChargeTempearturePause)
			{
				if (_overTemperature != null)
				{
					TrySendMessage(MessageType.Info, Strings.ChargeProcessResumedAfterCooldown);
					_overTemperature.Store(SaveMeaurementData);
					_overTemperature =null;
				}
			}

			// The record is updated only while paused and only when a charger sample is
			// present.
			if (_overTemperature != null && data != null) _overTemperature.Update(BatterySlot.BMSValueTemperature, data.ChargeCurrent);
		}

		private void GetStartVoltage( IChargerData data )
		{
			if( _startVoltage > 0 ) return;

			_startVoltage = data.VBat;
			TrySendMessage( MessageType.Info, Utils.Format( Strings.ChargeStartVoltage, _startVoltage ) );
		}

		private void CheckCharging( IChargerData data )
		{
			// The flag is set first so the check runs only once per step, even when a later check
			// calls Finished.
			_checkedIfCharging.Set( true );
			CheckIfChargingByBms( data );
			CheckIfChargingByCurrent( data );
			CheckIfChargingByVoltage( data );
			CheckIfCharging( data );
		}

		private void CheckIfChargingByBms( IChargerData data )
		{
			if( _bmsPluginOverridesChargeState == false ) return;
			TrySendMessage( MessageType.Info,
			                Utils.Format( Strings.BMSPluginDetermensWhenChargeDone,
			                                 _bmsPluginCurrentBmsState, LastBMSData?.VBat ?? data.VBat,
			                                 LastBMSData?.ChargeCurrent ?? data.ChargeCurrent ) );
		}

		private void CheckIfChargingByCurrent( IChargerData data )
		{
			_canMeasureCurrent = data.ChargeCurrent >= AIndicatingCharge;
			_canMeasureCurrentFromBms = LastBMSData != null && LastBMSData.ChargeCurrent >= AIndicatingCharge;
			// The charger-current message wins; the BMS-current message is used only when the
			// charger reading is under the threshold.
			TrySendMessage( MessageType.Info,
			                _canMeasureCurrent
				                ? Utils.Format( Strings.CanMeasureChargeCurrent, data.ChargeCurrent, AIndicatingCharge )
				                : _canMeasureCurrentFromBms && LastBMSData != null
					                ? Utils.Format( Strings.CanMeasureChargeCurrentFromBMS, LastBMSData.ChargeCurrent, AIndicatingCharge )
					                : Utils.Format( Strings.CannotMeasureChargeCurrent, data.ChargeCurrent, AIndicatingCharge ) );
		}

		private void CheckIfChargingByVoltage( IChargerData data )
		{
			_canMeasureVoltageIncrease = IsValidVoltageIncrease( data );
			TrySendMessage( MessageType.Info,
			                _canMeasureVoltageIncrease
				                ? Utils.Format( Strings.VoltageIncreaseIndicatesCharging, GetVoltageIncrease( data.VBat ),
				                                   VIncreaseIndicatingCharge )
				                : Utils.Format( Strings.NoVoltageIncreaseMeasured, GetVoltageIncrease( data.VBat ),
				                                   VIncreaseIndicatingCharge ) );
		}

		private bool IsValidVoltageIncrease( IChargerData data )
		{
			return GetVoltageIncrease( data.VBat ) >= VIncreaseIndicatingCharge;
		}

		protected double GetVoltageIncrease( double lastVbat )
		{
			return lastVbat - _startVoltage;
		}

		/// <summary>
		/// Any single indicator, or a plugin saying charging, keeps the step going. Otherwise a
		/// plugin verdict or a near-full battery calls Finished with false, and
		/// FinishedIfNoChargerDetect calls it with true; if none applies the step keeps waiting for
		/// HasChargerFinished.
		/// </summary>
		private void CheckIfCharging( IChargerData data )
		{
			bool chargingDeterminedByBMS = _bmsPluginOverridesChargeState != false && _bmsPluginOverrideIsCharging;
			if( ( _canMeasureCurrent || _canMeasureCurrentFromBms || _canMeasureVoltageIncrease ) || chargingDeterminedByBMS )
				return;

			if( _bmsPluginOverridesChargeState ) {
				Finished( Utils.Format( Strings.BMSPluginOverridesCharging, _bmsPluginCurrentBmsState ), false );
			}
			else if( IsBatteryNearFull( data ) ) {
				Finished( Utils.Format( Strings.BatteryAlreadyFullyCharged, data.ChargeCurrent, data.VBat ), false );
			}
			else if( FinishedIfNoChargerDetect ) {
				// A recharge without charging is reported as a warning, the other charges as an
				// error.
				var messageType = GetType() == typeof( ReChargeLogic ) ? MessageType.Warning : MessageType.Error;
				Finished( Utils.Format( Strings.BatteryVoltageDidntIncrease ), true, messageType );
			}
		}

		protected bool IsBatteryNearFull( IChargerData data )
		{
			return IsBatteryNearFull( data.VBat );
		}

		/// <summary>
		/// Near full means at or above the lower charge-voltage limit minus its tolerance; without
		/// parameters the battery is never near full.
		/// </summary>
		protected bool IsBatteryNearFull( double voltage )
		{
			return Parameters != null &&
			       voltage >= Parameters.ChargerParams.GetLowerLimitChargeVoltage() -
			       SafetyLimits.VoltageTolerance( Parameters.ChargerParams.GetLowerLimitChargeVoltage() );
		}

		/// <summary>
		/// Same test on the last stored sample; false until a sample has been stored.
		/// </summary>
		public bool BatteryNearFull => Parameters != null && _lastData != null &&
		                               _lastData.VBat >= Parameters.ChargerParams.GetLowerLimitChargeVoltage() -
		                               SafetyLimits.VoltageTolerance( Parameters.ChargerParams.GetLowerLimitChargeVoltage() );

		public override string GetAbsoluteLimitsMessage()
		{
			return Utils.Format( Strings.SettingAbsoluteChargeLimit, _absoluteMaxChargeVoltage, _absoluteMaxChargeCurrent );
		}

		protected bool IsDeltaVTStable()
		{
			return _chargeDeltaVT.Stabalized;
		}

		protected double GetDeltaVT()
		{
			// Relies on DeltaVT converting implicitly to double.
			return _chargeDeltaVT;
		}

		public virtual bool Enable()
		{
			// An output voltage is passed only when the battery has an integrated charger;
			// otherwise, and without parameters, 0 is passed.
			var vOut = Parameters == null ? 0 : (Parameters.ChargerParams.BatteryHasIntegratedCharger ? Parameters.ChargerParams.OutputVoltage : 0);

			return Channel.StartCharging( vOut, true, true, true );
		}

		public virtual bool Disable()
		{
			return Channel.StopCharging();
		}

		public void Stopped()
		{
			OnStopped();
		}

		public bool TemperatureOk
		{
			get {return _temperatureOk;}
			set {if (value) _temperatureOk = true;}
		} // value must be true to set the property

		/// <summary>
		/// TemperatureOk also counts, so a subclass that set it reports detected charging even
		/// without current or voltage evidence.
		/// </summary>
		public bool HasDetectedCharging => _canMeasureCurrent || _canMeasureCurrentFromBms || _canMeasureVoltageIncrease || _temperatureOk;

		public ChargerData LastChargerData
		{
			get { return _lastData; }
			// Setting this also moves _lastChargeTime to the sample's time, so a restored sample
			// followed by ApplyLastChargeTime continues the timeline; a null value throws because
			// its TimeMS is read.
			set
			{
				_lastData = value;
				_lastChargeTime.Set( value.TimeMS );
			}
		}

		public BMSChargeDataPoint LastBMSData { get; set; } = null;

		public double StartVoltage
		{
			get { return _startVoltage; }
			set { _startVoltage = value; }
		}

		public double AbsoluteMaxChargeVoltage
		{
			get { return _absoluteMaxChargeVoltage; }
			set { _absoluteMaxChargeVoltage = value; }
		}

		public double AbsoluteMaxChargeCurrent
		{
			get { return _absoluteMaxChargeCurrent; }
			set { _absoluteMaxChargeCurrent = value; }
		}

		public bool CanMeasureCurrent
		{
			get { return _canMeasureCurrent; }
			set { _canMeasureCurrent = value; }
		}

		public bool CanMeasureCurrentFromBMS
		{
			get {return _canMeasureCurrentFromBms;}
			set {_canMeasureCurrentFromBms = value;}
		}

		public bool CanMeasureVoltageIncrease
		{
			get { return _canMeasureVoltageIncrease; }
			set { _canMeasureVoltageIncrease = value; }
		}

		public bool IsStarted
		{
			get { return _started; }
			set { _started.Set(value); }
		}

		public bool CheckedIfCharging
		{
			get { return _checkedIfCharging; }
			set { _checkedIfCharging.Set( value ); }
		}

		public bool BmsPluginOverridesChargeState
		{
			get { return _bmsPluginOverridesChargeState; }
			set { _bmsPluginOverridesChargeState = value; }
		}

		public bool BmsPluginOverrideIsCharging
		{
			get { return _bmsPluginOverrideIsCharging; }
			set { _bmsPluginOverrideIsCharging = value; }
		}

		public bool BmsPluginOverrideChargeFailed
		{
			get { return _bmsPluginOverrideChargeFailed; }
			set { _bmsPluginOverrideChargeFailed = value; }
		}

		public string BmsPluginCurrentState
		{
			get {return _bmsPluginCurrentBmsState;}
			set {_bmsPluginCurrentBmsState = value;}
		}

		public DeltaVT ChargeDeltaVT
		{
			get {return _chargeDeltaVT;}
			set {_chargeDeltaVT = value;}
		}

		public TimeoutTimer ChargeStabilization
		{
			get {return _chargeStabilization;}
			set {_chargeStabilization = value;}
		}

		public TimeoutTimer ChargeValidation
		{
			get {return _chargeValidation;}
			set {_chargeValidation = value;}
		}
	}
}
