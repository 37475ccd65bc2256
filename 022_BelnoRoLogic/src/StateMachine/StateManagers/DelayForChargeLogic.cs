/*
 * Implements the wait between a discharge and the next charge: the step first sits in a cooldown
 * state set from outside, then watches for signs that the charger has taken over and sets
 * TemperatureOk when it sees one, or ends the step with an error once the maximum charge duration
 * runs out. Battery voltage from idle and charger samples feeds a separate delta-V-over-time
 * tracker whose DeltaUpdated event latches a voltage-jump flag. Tick counts elapsed time for that
 * tracker and runs down the timeout. The base class's startup check never ends this step for lack
 * of charging, because FinishedIfNoChargerDetect is false.
 */
using System;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Filters;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using Utils = BelnoRo.Core.Utils;
using BelnoRo.Text;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
	[Serializable]
	public class DelayForChargeLogic : ChargeLogic
	{
		internal const int RestartChargerWaitStartSeconds = 30;
		private States _state;

		private IIRFilter _iirFilter;
		/// <summary>
		/// Separate from the base class's tracker of the same name: built with different arguments
		/// and fed on Tick-counted time instead of sample timestamps.
		/// </summary>
		private BelnoRo.Logic.Measurement.DeltaVT _chargeDeltaVT = null;

		private int _totalMsPassed;
		private int _timeoutCounter;
		private double _lastBatteryVoltage;
		/// <summary>
		/// Set only by the delta handler and never cleared here, so one detected jump counts for
		/// the rest of the step.
		/// </summary>
		private volatile bool _voltageIncreasedByCharger;

		// ReSharper disable once UnusedMember.Global
		// This ctor is required since the class is marked as Serializable
		public DelayForChargeLogic()
		{}

		public DelayForChargeLogic( BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel ) :
			base( slot, parameters, channel )
		{
			Initialize();
		}

		private void Initialize()
		{
			CreateVoltageDeltaVT();
			SetTimeoutCounter();
		}

		private void CreateVoltageDeltaVT()
		{
			_iirFilter = new IIRFilter( 0.15, ((IChargeChannel)Channel).DataPointRateHz, Channel );
			_chargeDeltaVT = new BelnoRo.Logic.Measurement.DeltaVT( 600000, 10000, _iirFilter, true );
			_chargeDeltaVT.DeltaUpdated += _chargeDeltaVT_DeltaUpdated;
		}

		/// <summary>
		/// A jump counts when the tracker is stable, the new delta is more than twice the old (e.g.
		/// 0.0001 to 0.0003), the voltage is over 0.01 V above the start voltage, and the battery
		/// is above its minimum voltage but not near full.
		/// </summary>
		private void _chargeDeltaVT_DeltaUpdated(object sender, BelnoRo.Logic.Measurement.DeltaUpdatedEventArgs args)
		{
			if (_voltageIncreasedByCharger) return; // in order to stop recalculating all the time
			if (!_chargeDeltaVT.Stabalized) return;
			if (args.OldDeltaVT*2 < args.NewDeltaVT)
			{
				if (GetVoltageIncrease(_lastBatteryVoltage) > VIncreaseIndicatingCharge)
				{
					var minVoltage = Parameters?.BatteryParams?.MinimumVoltage ?? Channel.ChargeDevice.DeviceRatings.MinimumVoltage;
					if( _lastBatteryVoltage > minVoltage && !IsBatteryNearFull( _lastBatteryVoltage ) )
					{
						_voltageIncreasedByCharger = true;
					}
				}
			}
		}

		private void SetTimeoutCounter()
		{
		    // Parameters must be set here; a zero duration makes TimedOut true at once.
		    _timeoutCounter = (int) Parameters.ChargerParams.MaxiumChargeDuration.TotalMilliseconds;

		}

		protected override void onRestore( RestoreType restoreType )
		{
			base.onRestore( restoreType );
			// Rebuilds filter, tracker and timeout on every restore, so the timeout starts again
			// from the full duration.
			Initialize();
		}

		protected override void CreateTrickleTimers()
		{}

		public override void Tick( int milliSeconds )
		{
			_totalMsPassed += milliSeconds;
			// The counter stops decreasing once it is at or below zero.
			if (_timeoutCounter > 0)
			{
				_timeoutCounter -= milliSeconds;
			}
			base.Tick( milliSeconds );
		}

		public override void ProcessData( IIdleData data )
		{
			base.ProcessData( data );
			_lastBatteryVoltage = data.VBat;
			_chargeDeltaVT?.Add(_totalMsPassed, data.VBat);
		}

		protected override bool HasChargerFinished( IChargerData data )
		{
			_lastBatteryVoltage = data.VBat;
			_chargeDeltaVT?.Add( _totalMsPassed, data.VBat );
			return FinishedDelayBeforeCharger( data );
		}

		private bool FinishedDelayBeforeCharger(IChargerData data)
		{
			// Every success path needs the cooldown to be over; _state starts as CoolingDown and
			// only CooldownFinished changes it.
			if (HasCooldownFinished && IsValidVoltageIncrease( data ))
			{
				return SendTemperatureOk(Utils.Format(Strings.ChargeVoltageIncreaseIndicatingTemperatureOk, data.VBat - StartVoltage));
			}
			if( HasCooldownFinished && IsValidChargeCurrent( data ) )
			{
				return SendTemperatureOk( Utils.Format( Strings.ChargeCurrentIndicatingTemperatureOk,
				                                               data.ChargeCurrent, Parameters.BatteryParams.MinimumChargeCurrent ) );
			}
			if( HasCooldownFinished && IsBatteryNearFull( data ) )
			{
				return SendTemperatureOk( Utils.Format( Strings.BatteryAlreadyFullyCharged, data.ChargeCurrent, data.VBat ) );
			}
			
			// The timeout is checked only when no success path matched.
			return TimedOut && SendTimedout(Utils.Format( Strings.DelayBeforeChargeTimedout, Parameters.ChargerParams.MaxiumChargeDuration ) );
		}

		private bool SendTemperatureOk(string str)
		{
			if( !TemperatureOk )
				TrySendMessage(MessageType.Info, str);
			TemperatureOk = true;
			return true;
		}

		private bool SendTimedout(string str)
		{
			if( !Error )
				Finished( str, true );
			return true;
		}

		private bool IsValidVoltageIncrease(IChargerData data)
		{
			return _voltageIncreasedByCharger || IsBatteryNearFull(data);
		}

		private bool IsValidChargeCurrent( IChargerData data )
		{
			// Needs the charger current at or above the floor and the BMS-current flag set, and a
			// BMS reading, if there is one, also at or above the floor.
			return CanMeasureCurrent && data.ChargeCurrent >= MinimumChargeCurrent &&
			       ( CanMeasureCurrentFromBMS && ( LastBMSData == null || LastBMSData != null && LastBMSData.ChargeCurrent >= MinimumChargeCurrent ) );
		}

		public void StartingCooldown()
		{
			TrySendMessage( MessageType.Info , Utils.Format( Strings.StartCoolDownDelayOf, Parameters.MeasurementParams.PauseBetweenDischargeAndCharge ) );
			_state = States.CoolingDown;
		}

		public void CooldownFinished()
		{
			_state = States.WaitForCharger;
		}

		public void SkipCooldown()
		{
			TrySendMessage( MessageType.Info, Strings.NoCoolDownDelay );
		}

		public void ResetWaitForPowerDownTimer()
		{}


		/// <summary>
		/// Floored at AIndicatingCharge: a 0.05 A parameter gives 0.1 A, while 0.5 A stays 0.5 A.
		/// </summary>
		private double MinimumChargeCurrent => Parameters.BatteryParams.MinimumChargeCurrent < AIndicatingCharge ? AIndicatingCharge : Parameters.BatteryParams.MinimumChargeCurrent;


		protected override bool CheckBMSTemperature => false;


		[XmlIgnore]
		protected override bool FinishedIfNoChargerDetect => false;

		public bool IsVoltageDeltaVTStable => _chargeDeltaVT.Stabalized;

		private bool HasCooldownFinished => _state == States.WaitForCharger;

		public bool TimedOut => _timeoutCounter <= 0;

		protected override void OnStarted()
		{ }

		protected override void StoreData( ChargerData data )
		{}

		protected override void OnStopped()
		{ }

		private enum States
		{
			CoolingDown,
			WaitForCharger
		}
	}
}
