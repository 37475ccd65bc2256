/*
 * Runs one measurement channel of the device. Raw data points come in through AddDataPoint, where
 * they are checked for lost packets, changed IO bits and plausibility, and are then fed into a
 * long-period queue and a short current-loop queue. The short queue's interval event, hooked up in
 * Initialize, calls ShortQueueIntervalUpdate. That method publishes idle, charge or discharge data
 * to the measurement handler about once per second, and on every interval advances the state
 * machine in StateProcess. Public calls such as StartCharging, PrepareDischarging, StopDischarge
 * and SetDischargeCurrent only write a requested target or value. StateProcess reads these and
 * drives _channelState through the relay, inverter-reset and configuration steps of a discharge
 * start. Inverter replies arrive separately through DischargeStatusCatcher, so the state shared
 * between these paths is held in atomic wrappers.
 */
using System;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.BA1000.Communication;
using BelnoRo.Devices.BA1000.Controller;
using BelnoRo.Text;

// ReSharper disable PossibleNullReferenceException

namespace BelnoRo.Devices.BA1000.Channels
{
	/// <summary>
	/// Serves the charge, discharge and BMS interfaces of one channel of a Device. _channelState is
	/// the state actually entered, and _requestedChannelState is the pending target.
	/// DoStateTransition sets the target back to Initializing once a transition has consumed it, so
	/// Initializing in the target field means "no request pending".
	/// </summary>
	internal class DeviceChannel : MeasurementChannel, ICombinedChannel, IDischargeChannel, IChargeChannel, IBMSChannel
	{
		//the delay of the current set after we enable the relay's on the channel.
		//the discharger may not set the current if we send a current and then quickly
		//enable the discharge channel.
		private const int DischargeStartTimeoutAfterAllReady = 4000;
		private const double CurrentDifferenceForceQuickUpdate = 0.2;
		private const double VoltageDifferenceForceQuickUpdate = 0.2;
		/// <summary>
		/// Used as seconds in two places: as the deadline for the whole discharge start
		/// (_dischargeStartingStateTimeout), and as the per-state timeout of
		/// StartingDischargeEnableRelay when its relays were set.
		/// </summary>
		private const int DischargerDetectTimeout = 40;
		/// <summary>
		/// Seconds that StoppingDischarge stays active before StateProcess moves on to
		/// AbortingDischarge.
		/// </summary>
		private const int StoppingDischargeOverallTime = 1;
		/// <summary>
		/// Loaded battery voltage compared by CheckNearBatteryEnd; only readings at or below it can
		/// count toward a near-empty verdict.
		/// </summary>
		private const double NearBatteryEndDetectionVoltage = 21.0;
		/// <summary>
		/// Current sent in every StoppingDischarge interval until the discharger has answered once.
		/// </summary>
		private const double EmptyDischargeConductorsCurrent = 1.0;
		/// <summary>
		/// Resends of the set current allowed in UpdateDischargeCurrent while no status reply is
		/// present; once the count is reached the method returns false and StateProcess stops the
		/// discharge.
		/// </summary>
		private const int DischargerNoResponseStatusRetry = 25;
		/// <summary>
		/// Threshold for _dischargerSetSameCurrent in the Discharging branch of StateProcess; above
		/// it the stop countdown of _dischargeCurrentEndDebounce runs.
		/// </summary>
		private const int DischargerSameCurrentSetRetry = 60;
		/// <summary>
		/// Reload value of the status-request countdown _requestDischargerStatus in
		/// UpdateDischargeCurrent.
		/// </summary>
		private const int RequestDischargerStatusTicks = 4;
		/// <summary>
		/// Smallest current change, in amperes, treated as a new request. SetDischargeCurrent
		/// rejects smaller changes, and UpdateDischargeCurrent ignores a smaller gap between the
		/// set and the new current.
		/// </summary>
		private const double NewDischargeCurrentDifference = 0.001;
		/// <summary>
		/// Consecutive qualifying intervals CheckNearBatteryEnd needs before it latches near
		/// battery end. Also the reload value of _dischargeCurrentEndDebounce.
		/// </summary>
		private const int NearBatteryEndDebounce = 10;
		private const int DischargeCurrentDebounce = 10;
		/// <summary>
		/// First constructor argument of the discharge and charge validation debounce filters
		/// below.
		/// </summary>
		private const int InvalidateDischargeDebounceMSResetValue = 4000;
		private const int InvalidateChargeDebounceMSResetValue = 4000;
		/// <summary>
		/// Added to _lastSendDataTime in Reconnected after a device reset, so MaySendData holds
		/// back data for that much longer than its normal one-second gap.
		/// </summary>
		private const int DataSendBlackoutMS = 1500;
		/// <summary>
		/// Supply thresholds used by DischargerVersion: MinInverter5V for the low-side voltage and
		/// MinInverter12V for the high-side voltage.
		/// </summary>
		private const double MinInverter5V = 5.0;
		private const double MinInverter12V = 10.0;

		/// <summary>
		/// Plausibility limits for SanityCheckPacket. The ...Diff constants bound how far one
		/// packet may jump from the long-queue value, and the other constants bound the packet
		/// value itself.
		/// </summary>
		private const double MaxVoltageUnloadDiff = 2;
		private const double MaxVoltageUnload = 99;
		private const double MaxVoltageLossDiff = 3;
		private const double MaxVoltageLoss = 10;
		private const double MaxChargeCurrentDiff = 5;
		private const double MaxDischargeCurrentDiff = 5;
		private const double MaxDischargeCurrent = 45;

		/// <summary>
		/// Number of consecutive readings without a discharger that CheckACCableConnected needs
		/// before it reports the cable as disconnected.
		/// </summary>
		private const int ACCableDebounceTime = 50;

		/// <summary>
		/// Sub-steps used while resetting and configuring the inverter. Each Delay step gives the
		/// inverter one interval to reply before the next command. CheckResponse, as the first
		/// member, is the enum's default value.
		/// </summary>
		private enum InverterSubState
		{
			CheckResponse,
			Delay1,
			RequestStatus,
			Delay3,
			SendCommand
		}

		/// <summary>
		/// Long-queue millisecond time of the last publish. Written by SendTimeTick, read by
		/// MaySendData, and pushed forward by Reconnected.
		/// </summary>
		private ulong _lastSendDataTime;
		/// <summary>
		/// Longer-period queue; it supplies the validation limits and most of the published values.
		/// </summary>
		private readonly ChannelDataQueue _longPeriodChannelData;
		/// <summary>
		/// Shorter-period queue whose UpdateIntervalPassed event drives ShortQueueIntervalUpdate;
		/// CheckNearBatteryEnd and DischargerVersion read it.
		/// </summary>
		private readonly ChannelDataQueue _currentCalculationLoop;
		/// <summary>
		/// Previous published sample, kept so the next sample can be integrated against it; swapped
		/// to null whenever a charge or discharge run begins or ends.
		/// </summary>
		private DischargerData _lastSendDischargeData;
		private ChargerData _lastSendChargeData;

		/// <summary>
		/// Handler set in Initialize. While it is null the Do... helpers do nothing and
		/// StateProcess keeps the channel in Initializing.
		/// </summary>
		private IMeasurementHandler _handler;

		private readonly AtomicBool _buttonPushed = new AtomicBool();
		private readonly AtomicBool _boostConverterReady = new AtomicBool(true);
		private readonly AtomicBool _acCableConnected = new AtomicBool();
		private readonly AtomicEnum<ChannelBitmask> _lastIoState = new AtomicEnum<ChannelBitmask>(ChannelBitmask.None);
		/// <summary>
		/// ulong.MaxValue until EnterDischarging stores the long-queue time at which discharging
		/// began.
		/// </summary>
		private readonly AtomicULong _dischargeStartTime = new AtomicULong(ulong.MaxValue);
		/// <summary>
		/// Last inverter reply handed to DischargeStatusCatcher. Null means either no reply yet or
		/// a timed-out request, and commands clear it first so that only a fresh reply is seen.
		/// </summary>
		private readonly AtomicObject<IDischargerStatus> _dischargerStatus = new AtomicObject<IDischargerStatus>();
		/// <summary>
		/// Set only when a valid status arrives while Discharging after a first current was sent;
		/// CheckNearBatteryEnd does nothing until then.
		/// </summary>
		private readonly AtomicBool _mayValidateInverterStatus = new AtomicBool();
		private readonly AtomicBool _hardwareClipping = new AtomicBool();
		private readonly AtomicBool _firstTimeCurrentSet = new AtomicBool();
		private readonly AtomicBool _hardwareDcError = new AtomicBool();
		private readonly AtomicBool _hardwareAcError = new AtomicBool();
		private readonly AtomicBool _nearBatteryEnd = new AtomicBool();
		private readonly AtomicInt _nearBatteryEndDebounce = new AtomicInt();
		private readonly AtomicBool _criticalTemperature = new AtomicBool();
		private readonly AtomicBool _currentChangeSetSuccessfull = new AtomicBool();
		private readonly AtomicBool _dischargeCurrentChanged = new AtomicBool();
		/// <summary>
		/// Set when the discharger reports a change in power clipping, and cleared by any error
		/// code or by a new current request. While it is set, UpdateDischargeCurrent returns
		/// without talking to the discharger.
		/// </summary>
		private readonly AtomicBool _dischargeLimitApplied = new AtomicBool();
		/// <summary>
		/// Current last applied to the discharger; _newDischargeCurrent below holds the caller's
		/// request until UpdateDischargeCurrent picks it up.
		/// </summary>
		private readonly AtomicDouble _setDischargeCurrent = new AtomicDouble();
		private readonly AtomicDouble _newDischargeCurrent = new AtomicDouble();
		private readonly AtomicInt _dischargerStatusRetries = new AtomicInt();
		private readonly AtomicInt _dischargerSetSameCurrent = new AtomicInt();
		private readonly AtomicInt _dischargeCurrentEndDebounce = new AtomicInt(NearBatteryEndDebounce);
		private readonly AtomicInt _requestDischargerStatus = new AtomicInt();
		/// <summary>
		/// Each Check... method below logs only when TryValidate on its validator returns true.
		/// </summary>
		private readonly CounterSyncValidator _packetCountValidator = new CounterSyncValidator(0, 8, CounterValidatorType.TriggerAlways, "Packet Counter");
		private readonly CounterSyncValidator _resetCounterValidator = new CounterSyncValidator(0, 8, CounterValidatorType.TriggerChanged, "Reset Counter");
		private readonly CounterSyncValidator _rxBufferCounterValidator = new CounterSyncValidator(0, 8, CounterValidatorType.TriggerChanged, "RX Buffered");
		private readonly CounterSyncValidator _txBufferCounterValidator = new CounterSyncValidator(0, 8, CounterValidatorType.TriggerChanged, "TX Buffered");

		/// <summary>
		/// When false, SendChargerData publishes idle data instead of charge data.
		/// </summary>
		private readonly AtomicBool _sendChargeData = new AtomicBool();
		private readonly AtomicDouble _dischargeAh = new AtomicDouble();
		private readonly AtomicDouble _dischargeWh = new AtomicDouble();
		private readonly AtomicULong _chargeStartTime = new AtomicULong(ulong.MaxValue);
		/// <summary>
		/// Set by the charge scheduler through DoChargerEnable; StartingCharge waits for it before
		/// entering Charging.
		/// </summary>
		private readonly AtomicBool _startCharger = new AtomicBool();
		private readonly AtomicDouble _chargeAh = new AtomicDouble();
		private readonly AtomicDouble _chargeWh = new AtomicDouble();

		/// <summary>
		/// State actually entered; only DoStateTransition writes it, after a successful entry.
		/// </summary>
		private readonly AtomicEnum<InternalSlotState> _channelState = new AtomicEnum<InternalSlotState>(InternalSlotState.Initializing);
		/// <summary>
		/// Target written by the public API and by the error paths, then read by StateProcess.
		/// </summary>
		private readonly AtomicEnum<InternalSlotState> _requestedChannelState = new AtomicEnum<InternalSlotState>(InternalSlotState.Initializing);
		/// <summary>
		/// True once an entry has succeeded, so the next transition runs the matching exit exactly
		/// once.
		/// </summary>
		private readonly AtomicBool _stateNeedsExit = new AtomicBool();
		/// <summary>
		/// Deadlines stored as DateTime.UtcNow ticks and compared against the current ticks.
		/// </summary>
		private readonly AtomicLong _stateTimeout = new AtomicLong();
		private readonly AtomicLong _dischargeStartingStateTimeout = new AtomicLong();

		/// <summary>
		/// Validation results pass through these filters so that a short spike does not fail a run.
		/// </summary>
		private readonly Core.Filters.DebounceFilter _invalidateDischarge = new Core.Filters.DebounceFilter(InvalidateDischargeDebounceMSResetValue, 200);
		private readonly Core.Filters.DebounceFilter _invalidateCharge = new Core.Filters.DebounceFilter(InvalidateChargeDebounceMSResetValue, 200);

		/// <summary>
		/// Countdown for the AC cable disconnect debounce.
		/// </summary>
		private readonly AtomicInt _acCableDebounce = new AtomicInt(ACCableDebounceTime);
		private readonly AtomicEnum<InverterSubState> _inverterSubState = new AtomicEnum<InverterSubState>();
		private readonly Device _device;

		/// <summary>
		/// Relay bits chosen in StartCharging and applied in EnterCharging.
		/// </summary>
		private readonly AtomicEnum<RelayRegister> _chargeConfiguration = new AtomicEnum<RelayRegister>();
		/// <summary>
		/// Options from PrepareDischarging, reused by the limit command and by the current sets.
		/// </summary>
		private DischargeOptions _dischargeOptions;


		public DeviceChannel(int id, Device device) : base(id, device)
		{
			_device = device;

			// The two queues get different period arguments (1000 and 200); the shorter one paces
			// the control loop.
			_longPeriodChannelData = new ChannelDataQueue(1000, "LongPeriod", device);
			_currentCalculationLoop = new ChannelDataQueue(200, "CurrentLoopPeriod", device);
		}

		internal void SetCalibrationData(ICalibrationData calibrationData)
		{
			// Both queues get the same calibration so that values compared between them, such as
			// the set and measured current, agree.
			_longPeriodChannelData.SetCalibrationData(ChannelID, calibrationData);
			_currentCalculationLoop.SetCalibrationData(ChannelID, calibrationData);
		}

		internal void AddDataPoint(ChannelDataPoint data)
		{
			// Counters and IO bits are checked on the raw point first. SanityCheckPacket calls
			// CalculateValues on the point before either queue receives it.
			CheckPacketCounters(data);
			ProcessIOBitmask(data.ChannelBitmask);

			SanityCheckPacket(data, _longPeriodChannelData);

			_longPeriodChannelData.AddDataPoint(data, false);
			_currentCalculationLoop.AddDataPoint(data, false);
		}

		private void CheckPacketCounters(ChannelDataPoint data)
		{
			CheckPacketCount(data.PacketCounter);
			CheckResetCount(data.ResetCounter);
			CheckFifoCount(data.UsbTxFullCounter, _txBufferCounterValidator, "TX");
			CheckFifoCount(data.UsbRxFullCounter, _rxBufferCounterValidator, "RX");
		}

		private void CheckResetCount(byte resetCount)
		{
			// Reads the reset registers only when the validator reports the reset counter; the
			// reply comes back through _checkResetCause.
			if (!_resetCounterValidator.TryValidate(resetCount))
				return;

			_device.ReadResetRegisters(_checkResetCause);
		}

		private void _checkResetCause(byte resetCause, byte resetCount)
		{
			Warning(Source.DeviceManager, "Reset count changed, (resetCause: {0} - resetCount: {1})", resetCause, resetCount);
		}

		private void CheckFifoCount(byte newValue, CounterSyncValidator validator, string fifoName)
		{
			// Captured before TryValidate so the log shows the count that was expected before this
			// packet.
			var oldValue = validator.ExpectedCount;
			if (!validator.TryValidate(newValue))
				return;

			//special case, we often have a FIFO count of 1 or 2
			if (newValue >= 5)
			{
				Warning(Source.DeviceManager, "Fifo ({0}) has changed it's count from {1} to {2}",
						fifoName, oldValue, newValue);
			}
		}


		private void CheckPacketCount(byte packetCount)
		{
			var expected = _packetCountValidator.ExpectedCount;
			if (!_packetCountValidator.TryValidate(packetCount))
				return;

			// Lost packets are not logged while the channel is idle or in the default state.
			if (_channelState == InternalSlotState.Idle || _channelState == default(InternalSlotState))
				return;

			DoLogMessage(MessageType.Info, $"Packet's lost, expected packet ID {expected} but received {packetCount}");
		}

		/// <summary>
		/// 7 A when the device can measure charge current, otherwise 0, so any positive charge
		/// reading then fails the plausibility check.
		/// </summary>
		private double MaxChargeCurrent => _device.CanMeasureChargeCurrent ? 7 : 0.0;

		private bool SanityCheckPacket(ChannelDataPoint data, IChannelData queue)
		{
			data.CalculateValues(_device);
			// Compares the packet against the long-queue averages. For example, a queue voltage of
			// 24.0 V and a packet voltage of 26.5 V differ by 2.5 V, which exceeds
			// MaxVoltageUnloadDiff, so the result is false.
			bool result = Math.Abs(queue.BatVoltUnload - data.VoltageUnload) <= MaxVoltageUnloadDiff &&
						  data.VoltageUnload <= MaxVoltageUnload;

			if (IsDischarging)
			{
				// Voltage loss and discharge current are only checked while IsDischarging, because
				// outside a discharge they are not being driven.
				if (Math.Abs(queue.BatDischargeVoltLoss - data.VoltLoss) > MaxVoltageLossDiff || data.VoltLoss > MaxVoltageLoss)
					result = false;
			}

			if (Math.Abs(queue.BatChargeCurrent - data.ChargeCurrent) > MaxChargeCurrentDiff || data.ChargeCurrent > MaxChargeCurrent)
				result = false;

			if (IsDischarging)
			{
				if (Math.Abs(queue.BatDischargeCurrent - data.DischargeCurrentAVG) > MaxDischargeCurrentDiff || data.DischargeCurrentAVG > MaxDischargeCurrent)
					result = false;
			}

			return result;
		}

		private void ProcessIOBitmask(ushort ioState)
		{
			// The comparison with _lastIoState must happen before the new state is stored at the
			// end of this method.
			var state = (ChannelBitmask)ioState;

			//changed while running?
			if (_channelState != InternalSlotState.Idle && state != _lastIoState)
			{
				// An IO change outside Idle makes the device check its shadow registers for this
				// channel.
				this.LogWarning(Source.DeviceManager, Core.Utils.Format("IO State Changed from '{0}' to '{1}'", _lastIoState.Value, state));
				_device.CheckShadowRegisters(ChannelID);
			}


			CheckButtonStateChanged(state);
			CheckBoosterReadyChanged(state);
			CheckACCableConnected(state);

			//set new state
			_lastIoState.Set(state);
		}

		private void CheckButtonStateChanged(ChannelBitmask ioState)
		{
			// Update returns true only when the stored value changes, so one event is raised per
			// press and one per release.
			if (_buttonPushed.Update(ioState.HasFlag(ChannelBitmask.ButtonPressed)))
			{
				DoButtonEvent(new ChannelButtonEventArgs(ChannelButtons.StartButton, _buttonPushed));
			}
		}

		private void CheckBoosterReadyChanged(ChannelBitmask ioState)
		{
			// The booster counts as ready while the BoostConverterBusy bit is clear;
			// StartingDischargeEnableRelay waits on this flag.
			var boosterReady = !ioState.HasFlag(ChannelBitmask.BoostConverterBusy);
			var changed = _boostConverterReady.Update(boosterReady);
			if (!changed) return;
			Debug(Source.DeviceManager, boosterReady ? "Boost converter ready" : "Boost converter busy");
		}

		private void CheckACCableConnected(ChannelBitmask ioState)
		{
			// Cable presence is derived from DischargerVersion, that is from the measured
			// discharger supplies, and not from ioState.
			bool cableConnected = DischargerVersion > default(DischargerVersion);

			if (_acCableConnected != cableConnected)
			{
				// A connect is accepted at once, but a disconnect is accepted only when the
				// countdown reaches zero. Starting from 50, the first 49 disconnected readings
				// return here and the 50th goes through.
				if (!cableConnected && _acCableDebounce > 0 && _acCableDebounce.Decrement() > 0) return;

				_acCableConnected.Set(cableConnected);
				_acCableDebounce.Set(ACCableDebounceTime);

				if (_acCableConnected)
				{
					DoLogMessage(MessageType.Warning, Core.Utils.Format(Strings.ACCableConnected, Name));
					DoClear_LogError();
					return;
				}
				
				DoLogMessage(MessageType.Error, Core.Utils.Format(Strings.ACCableDisconnected, Name));
				return;
			}

			// Any reading that agrees with the stored state reloads the countdown, so disconnected
			// readings must be consecutive.
			_acCableDebounce.Set(ACCableDebounceTime);
		}

		internal void InverterInitializeFailed(string reason)
		{
			// Called from outside when inverter setup fails; DischargeError then releases the
			// discharger through AbortingDischarge on the next StateProcess.
			DoStateTransition(InternalSlotState.DischargeError);
			Error(Source.DeviceManager, reason);
			DoLogMessage(MessageType.Error, reason);
			DoDischargeEvent(DischargeEvents.DischargeException, new DischargeExceptionEventArgs(new DischargeException(reason)));
		}

		internal double GetVRefVoltage()
		{
			// Returns the long queue's VRef counts as they are.
			return _longPeriodChannelData.VRefCounts;
		}


		private bool ValidateCharge()
		{
			string message;
			// On failure the channel goes straight back to Idle, and the handler gets a log
			// message and a ChargeException.
			if (ValidateChargeValues(out message)) return true;

			DoStateTransition(InternalSlotState.Idle);
			Error(Source.DeviceManager, message);
			DoLogMessage(MessageType.Error, message);
			DoChargeEvent(ChargeEvents.ChargeException, new ChargeExceptionEventArgs(new ChargeException(message)));

			return false;
		}

		private bool ValidateChargeValues(out string message)
		{
			bool result = true;
			message = null;

			// Only the first failing check sets the message; the debounced result is what gets
			// returned.
			if (_longPeriodChannelData.BatVoltUnload > _device.DeviceRatings.MaximumVoltage)
			{
				message = Core.Utils.Format(Strings.VoltageReachedHardwareLimit, _longPeriodChannelData.BatVoltUnload,
											_device.DeviceRatings.MaximumVoltage);
				result = false;
			}
			else if (_longPeriodChannelData.BatChargeCurrent > _device.DeviceRatings.MaximumChargeCurrent)
			{
				message = Core.Utils.Format(Strings.ChargeCurrentReachedHardwareLimit, _longPeriodChannelData.BatChargeCurrent,
											_device.DeviceRatings.MaximumChargeCurrent);
				result = false;
			}

			return _invalidateCharge.DebounceValue(result);
		}

		private bool ValidateDischarge()
		{
			string message;
			if (ValidateDischargeValues(out message)) return true;

			// The target is set before the transition, so DoStateTransition sees it equal to
			// DischargeError and clears it. DischargeError then sets TargetStopDischarging, and
			// AbortingDischarge turns that into Idle.
			_requestedChannelState.Set(InternalSlotState.DischargeError);
			DoStateTransition(InternalSlotState.DischargeError);
			Error(Source.DeviceManager, message);
			DoLogMessage(MessageType.Error, message);
			DoDischargeEvent(DischargeEvents.DischargeException, new DischargeExceptionEventArgs(new DischargeException(message)));
			return false;
		}

		private bool ValidateDischargeValues(out string message)
		{
			message = null;
			bool result = true;

			if (_longPeriodChannelData.BatVoltUnload > _device.DeviceRatings.MaximumVoltage)
			{
				message = Core.Utils.Format(Strings.VoltageReachedHardwareLimit, _longPeriodChannelData.BatVoltUnload,
											_device.DeviceRatings.MaximumVoltage);
				result = false;
			}
			else if (_longPeriodChannelData.BatDischargeCurrent > 40.0)
			{
				message = Core.Utils.Format(Strings.DischargeCurrentReachedHardwareLimit, _longPeriodChannelData.BatDischargeCurrent,
											40.0);
				result = false;
			}
			else if (_longPeriodChannelData.DischargePower > 2100.0)
			{
				message = Core.Utils.Format(Strings.DischargePowerReachedHardwareLimit, _longPeriodChannelData.DischargePower,
											2100.0);
				result = false;
			}

			return _invalidateDischarge.DebounceValue(result);
		}

		private void ShortQueueIntervalUpdate(ChannelDataQueue queue)
		{
			// Does nothing at all while the device reports itself invalid, including advancing the
			// state machine.
			if (!_device.IsValid())
				return;

			CheckNearBatteryEnd();

			// Data goes out only when more than 1000 ms have passed since the last publish, but
			// StateProcess below runs on every short interval.
			if (MaySendData() && !MustSendFromLongQueue())
			{
				SendDeviceData(queue);
			}
			else if (MaySendData())
			{
				// send data from external interval but with inputs from the long interval queue
				SendDeviceData(_longPeriodChannelData);
			}

			StateProcess();
		}

		private bool MustSendFromLongQueue()
		{
			// The short queue is chosen only while charging with a large difference and not near
			// battery end. As the two difference checks stand they return false, so this method
			// returns true.
			if ((HasBigCurrentDifference() || HasBigVoltageDifference()) && !_nearBatteryEnd)
				return _channelState == InternalSlotState.Charging;

			return true;
		}

		private bool MaySendData()
		{
			// The cast to long makes a timestamp that lies ahead, as set by Reconnected, give a
			// negative gap instead of a huge unsigned one. For example, with last = 6500 and now =
			// 6000 the result is -500, so nothing is sent.
			return (long)(_longPeriodChannelData.MilliSecondPassed - _lastSendDataTime) > 1000;
		}

		private bool HasBigCurrentDifference()
		{
			return false;
		}

		private bool HasBigVoltageDifference()
		{
			return false;
		}


		/// <summary>
		/// Check if we have to send a data update
		/// </summary>
		private void SendDeviceData(ChannelDataQueue queue)
		{
			// The tick goes out first so the handler sees the elapsed time before the data of this
			// period.
			SendTimeTick();
			DoProcessChannelData(queue);
			//only channel 0 may send hardware related data
			SendHardwareData(queue);

			// Initializing and DischargeError are not listed, so in those states only the tick and
			// the hardware data are sent.
			switch (_channelState.Value)
			{
				case InternalSlotState.Idle:
					// In Idle, every publish also refreshes whether a discharge could be started
					// and announces that the charger is free.
					UpdateDischargerAvailability();
					DoIdleEvent(IdleEvents.ChargerAvailable, new IdleAvailabilityEventArgs(true));
					SendIdleData(queue);

					break;
				case InternalSlotState.Charging:
					SendChargerData(queue);
					break;

				// The discharge start steps already publish discharge data, timed from
				// _dischargeStartTime.
				case InternalSlotState.StartingDischargeWaitForDischarger:
				case InternalSlotState.StartingDischargeSetConfiguration:
				case InternalSlotState.Discharging:
					SendDischargerData(queue);
					break;

				case InternalSlotState.StoppingDischarge:
					DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
					SendIdleData(queue);
					break;

				case InternalSlotState.StartingCharge:
				case InternalSlotState.StartingDischargeEnableRelay:
				case InternalSlotState.AbortingStartDischargeEnableRelay:
				case InternalSlotState.AbortingDischarge:
					SendIdleData(queue);
					break;
			}
		}

		private void SendTimeTick()
		{
			//send tick
			var currentTime = _longPeriodChannelData.MilliSecondPassed;
			// Reports the milliseconds since the last publish, then stores the current time for
			// MaySendData.
			DoTick((int)(currentTime - _lastSendDataTime));
			_lastSendDataTime = currentTime;
		}

		private void SendHardwareData(ChannelDataQueue queue)
		{
			//only channel 0 sends hardware registers.
			//Since all Channels have their own queue with data we utilize that
			//otherwise we would have to create a new queue explicit for that for channel zero
			if (ChannelID == Core.LowLevelInterface.Channel.A)
			{
				_device.SendHardwareData(queue);
			}
		}

		internal void UpdateDischargerAvailability()
		{
			// Raises DischargerAvailable with true or false on every call, not only when
			// availability changes.
			if (AllowedToDischarge(_longPeriodChannelData))
			{
				DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(true));
				return;
			}

			DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
		}


		private bool AllowedToDischarge(ChannelDataQueue queue)
		{
			// The unloaded voltage must lie within minimum inclusive and maximum exclusive, and
			// the inverter must exist and be free.
			return _device.Inverter != null && _device.Inverter.IsFree && queue.BatVoltUnload >= _device.DeviceRatings.MinimumVoltage &&
				   queue.BatVoltUnload < _device.DeviceRatings.MaximumVoltage;
		}

		private void SendIdleData(ChannelDataQueue queue)
		{
			// Pooled object; it is released right after the handler call returns.
			IdleData data = ObjectPool.New<IdleData>();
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

		private void SendDischargerData(IChannelData queue)
		{
			var data = ObjectPool.New<DischargerData>();

			data.FastChange = false;
			data.DischargeCurrent = queue.BatDischargeCurrent;
			// Impedance is reported only once the set current is above 0.1 A, otherwise as 0.
			data.Impedance = _setDischargeCurrent > 0.1 ? queue.BatImpedance : 0.0;
			data.TimeMS = queue.MilliSecondPassed - _dischargeStartTime;
			data.VBatLoad = queue.BatVoltLoad;
			data.VBatUnLoad = queue.BatVoltUnload;
			// SteerCurrent is the current applied to the discharger, not the measured one.
			data.SteerCurrent = _setDischargeCurrent;
			data.BoosterVoltage = queue.BoosterVoltage;
			data.DacOutputVoltage = queue.DacOutputVoltage;
			data.HighDischargerVoltage = queue.DischargerHighVoltage;
			data.LowDischargerVoltage = queue.DischargerLowVoltage;
			data.InverterTemperature = _device.InverterTemperaturePercentage;
			data.Vdda = queue.Vdda;

			CalculateDischargeData(data);

			DoDischargeEvent(DischargeEvents.DischargeData, new DischargeDataEventArgs(data));
			data.Release();
		}

		private void CalculateDischargeData(DischargerData data)
		{
			var lastCurrent = _lastSendDischargeData?.DischargeCurrent ?? 0.0;
			var lastVoltage = _lastSendDischargeData?.VBatLoad ?? 0.0;
			var lastTime = _lastSendDischargeData?.TimeMS ?? 0ul;

			// Integrates from the previous published sample to this one. The first sample of a run
			// uses zero time, current and voltage as the previous point.
			Core.Utils.CalculateAhWh(lastTime, data.TimeMS, lastCurrent, data.DischargeCurrent,
									 lastVoltage, data.VBatLoad, out var ah, out var wh);

			_dischargeAh.Add(ah);
			_dischargeWh.Add(wh);

			data.Capacity_Ah = _dischargeAh;
			data.Energy_Wh = _dischargeWh;

			// Keeps this sample as the previous point for the next call; the totals persist until
			// EnterDischarging resets them.
			ObjectPool.Swap(ref _lastSendDischargeData, data);
		}

		private void SendChargerData(ChannelDataQueue queue)
		{
			//don't send charge data if we may not send it.
			//this is used in the capacity cycle tab since the handler
			//expects probing data.
			if (!_sendChargeData)
			{
				//if we don't send the charge data we have to send the idle data
				SendIdleData(queue);
				return;
			}


			// Same layout as the discharge path, with time counted from _chargeStartTime, which
			// EnterCharging sets.
			var data = ObjectPool.New<ChargerData>();

			data.FastChange = false;
			data.ChargeCurrent = queue.BatChargeCurrent;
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

		private void CalculateChargeData(ChargerData data)
		{
			var lastCurrent = _lastSendChargeData?.ChargeCurrent ?? 0.0;
			var lastVoltage = _lastSendChargeData?.VBat ?? 0.0;
			var lastTime = _lastSendChargeData?.TimeMS ?? 0ul;

			Core.Utils.CalculateAhWh(lastTime, data.TimeMS, lastCurrent, data.ChargeCurrent,
									 lastVoltage, data.VBat, out var ah, out var wh);

			_chargeAh.Add(ah);
			_chargeWh.Add(wh);

			data.Capacity_Ah = _chargeAh;
			data.Energy_Wh = _chargeWh;

			ObjectPool.Swap(ref _lastSendChargeData, data);
		}

		/// <summary>
		/// Anything during StartingDischargeEnableRelay counts.
		/// Meaning, from discharger relay switch to discharge start
		/// 
		/// Checks the booster timeout and discharger timeout.
		/// </summary>
		/// <param name="stateTimeoutMessage">Message to print on timeout of the generic state</param>
		/// <param name="destinationStateOnError">State to goto on timeout of owned states</param>
		/// <returns>True to quit current state processing, or false if we may continue processing</returns>
		private bool MustAbortStartDischarge(string stateTimeoutMessage, InternalSlotState destinationStateOnError)
		{
			// Read once for log text; the same check runs in every discharge start state.
			var state = _channelState.Value;

			// A passed overall deadline or state deadline only requests a stop here; the request
			// is then acted on by the target check further down in this same call.
			if (_dischargeStartingStateTimeout.Value < DateTime.UtcNow.Ticks || _stateTimeout < DateTime.UtcNow.Ticks)
			{
				this.LogWarning(Source.DeviceManager, $"during discharge start the state {state} timed-out");
				DoLogMessage(MessageType.Error, stateTimeoutMessage);
				if (!StopDischarge())
				{
					this.LogWarning(Source.DeviceManager, $"failed to stop discharging while timeout. state: {state}");
				}
			}

			// Losing the discharger slot to another channel also requests a stop.
			if (!_device.IsDischargerSlot(this.ChannelID))
			{
				DoLogMessage(MessageType.Error, Core.Utils.Format(Strings.StartingDischargeStateInvalid, state.ToString()));
				if (!StopDischarge())
				{
					this.LogWarning(Source.DeviceManager, $"we are not the discharge owner state: {state}");
				}
			}

			// A stop or abort target, whether set just now or earlier by a caller, sends the
			// channel to the given error state and ends this tick's processing.
			var target = _requestedChannelState.Value;
			if (target == InternalSlotState.TargetStopDischarging || target == InternalSlotState.TargetAbortingStartDischarge)
			{
				DoStateTransition(destinationStateOnError);
				return true;
			}

			// During a discharge start the only other allowed target is TargetStartingDischarge;
			// anything else throws.
			if (_requestedChannelState != InternalSlotState.TargetStartingDischarge)
			{
				throw new InvalidOperationException($"don't expected target {_requestedChannelState.Value} in state {state}");
			}

			return false;
		}

		/// <summary>
		/// Aborts the discharge start
		/// turns booster and discharge relay off.
		/// 
		/// When done transitions to destinationState.
		/// </summary>
		/// <param name="errorMessage">Will be logged into the results table with a prefix</param>
		/// <param name="failedToStopMessage">Will be logged explicit (if different)</param>
		/// <param name="destinationState">The state to transition on success or failure</param>
		private void AbortStartingDischarge(string errorMessage, string failedToStopMessage, InternalSlotState destinationState)
		{
			this.LogError(Source.DeviceManager, errorMessage);
			// If the stop request cannot be written, the state does not change and the same
			// handler tries again on the next interval.
			if (StopDischarge())
			{
				DoStateTransition(destinationState);
				return;
			}

			this.LogWarning(Source.DeviceManager, failedToStopMessage);
		}


#region internal state handling

		private void StateProcess()
		{
			// The diagnostic text is logged as a warning for states in the enum range from Idling
			// up to, but not including, Discharging.
			string debug =
				"\r\n\tinternal state process: " +
				$"(state: {_channelState.Value} - target: {_requestedChannelState.Value})" +
				$" invLogic: (state: {_inverterSubState.Value} - lastStatus: {_dischargerStatus.Value})" +
				$" booster: {(_boostConverterReady ? "ready" : "busy")}";

			if (_channelState >= InternalSlotState.Idling && _channelState <= InternalSlotState.Discharging &&
				_channelState != InternalSlotState.Discharging)
			{
				this.LogWarning(Source.DeviceManager, debug);
			}

			switch (_channelState.Value)
			{
				case InternalSlotState.Initializing:
					// Leaves Initializing only once a handler has been set.
					if (_handler == null) break;
					DoStateTransition(InternalSlotState.Idle);
					break;
				case InternalSlotState.Idle:
					// Idle acts only on a charge or discharge request; a discharge request first
					// closes the relays.
					switch (_requestedChannelState.Value)
					{
						case InternalSlotState.StartingCharge:
							DoStateTransition(InternalSlotState.StartingCharge);
							break;
						case InternalSlotState.TargetStartingDischarge:
							DoStateTransition(InternalSlotState.StartingDischargeEnableRelay);
							break;
					}
					break;
				case InternalSlotState.StartingCharge:
					if (!ValidateCharge()) break;
					if (_requestedChannelState == InternalSlotState.Idle)
					{
						DoStateTransition(InternalSlotState.Idle);
						break;
					}
					// Waits for the charge scheduler's callback before the relays are switched.
					if (!_startCharger) break;

					DoStateTransition(InternalSlotState.Charging);
					break;

				case InternalSlotState.Charging:
					if (!ValidateCharge()) break;
					if (_requestedChannelState != InternalSlotState.Idle) break;
					DoStateTransition(InternalSlotState.Idle);
					break;

				// Advances once the booster no longer reports busy; the per-state and overall
				// deadlines are checked first.
				case InternalSlotState.StartingDischargeEnableRelay:
					if (MustAbortStartDischarge(Strings.BoostCircuitFailedDueToTimeout, InternalSlotState.AbortingStartDischargeEnableRelay)) break;

					if (!_boostConverterReady.Value) break;
					DoStateTransition(InternalSlotState.StartingDischargeWaitForDischarger);
					break;
				case InternalSlotState.StartingDischargeWaitForDischarger:
					if (MustAbortStartDischarge(Strings.CouldntResetInverter, InternalSlotState.AbortingStartDischargeEnableRelay)) break;

					// Entry already sent an inverter reset. The sub-steps then cycle
					// CheckResponse, Delay1, RequestStatus, Delay3 and SendCommand, checking each
					// interval for a valid, error-free reply and resending the reset in
					// RequestStatus and SendCommand.
					switch (_inverterSubState.Value)
					{
						case InverterSubState.CheckResponse:
							if (!InvCheckResponse(false))
							{
								if (!InvClearError())
								{
									AbortStartingDischarge("failed to request inverter status during reset",
														   "failed to stop discharging while checking the inverter status",
														   InternalSlotState.StoppingDischarge);
									break;
								}
									
								// InvClearError sets the sub-step back to CheckResponse, so the
								// wanted sub-step is written after it.
								_inverterSubState.Set(InverterSubState.Delay1);
								break;
							}
							DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
							break;
						case InverterSubState.Delay1:
							//read answer coming from inverterSubState.SendCommand
							if (InvCheckResponse(false))
							{
								DoStateTransition(InternalSlotState.StartingDischargeSetConfiguration);
								break;
							}
							_inverterSubState.Set(InverterSubState.RequestStatus);
							break;
						case InverterSubState.RequestStatus:
							if (!InvClearError())
							{
								AbortStartingDischarge("failed to request inverter status during reset",
													   "failed to stop discharging while checking the inverter status",
													   InternalSlotState.StoppingDischarge);
								break;
							}
							_inverterSubState.Set(InverterSubState.Delay3);
							break;
						case InverterSubState.Delay3:
							//read answer coming from inverterSubState.RequestStatus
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

							// Sending the reset again leaves the sub-step at CheckResponse, which
							// restarts the cycle.
							if (!InvClearError())
							{
								AbortStartingDischarge("failed to retry the reset command",
													   "failed to stop discharging while resetting the inverter",
													   InternalSlotState.StoppingDischarge);
							}

							break;
						default:
							throw new DebugException("invalid inverter sub state");
					}
					break;
				case InternalSlotState.StartingDischargeSetConfiguration:
					if (MustAbortStartDischarge(Strings.CouldntSetInverterLicense, InternalSlotState.StoppingDischarge)) break;

					// Entry already sent the discharge limits. The cycle here is CheckResponse,
					// Delay1, SendCommand and Delay3, resending the limits in SendCommand, and any
					// good reply ends the start.
					switch (_inverterSubState.Value)
					{
						case InverterSubState.CheckResponse:
							if (InvCheckResponse(false)) //set configuration successful
							{
								// TargetStartingDischarge is mapped to Discharging by
								// DoStateTransition. Because it equals the pending target, the
								// target is cleared to Initializing, which is the steady running
								// case below.
								DoStateTransition(InternalSlotState.TargetStartingDischarge);
								break;
							}
							_inverterSubState.Set(InverterSubState.Delay1);
							break;
						case InverterSubState.Delay1:
							//wait for answer from InverterSubState.SendCommand
							if (InvCheckResponse(false))
							{
								DoStateTransition(InternalSlotState.TargetStartingDischarge);
								break;
							}
							_inverterSubState.Set(InverterSubState.SendCommand);
							break;
						case InverterSubState.SendCommand:
							if (!InvSetDeviceLicense())
							{
								AbortStartingDischarge("failed to retry the set configuration command",
													   "failed to stop discharging while setting the configuration",
													   InternalSlotState.StoppingDischarge);
								break;
							}
							_inverterSubState.Set(InverterSubState.Delay3);
							break;
						case InverterSubState.Delay3:
							//wait for answer from InverterSubState.SendCommand
							if (InvCheckResponse(false)) //set configuration successful
							{
								DoStateTransition(InternalSlotState.TargetStartingDischarge);
								break;
							}
							_inverterSubState.Set(InverterSubState.CheckResponse);
							break;
						default:
							throw new DebugException("invalid inverter sub state");
					}
					break;
				case InternalSlotState.Discharging:
					switch (_requestedChannelState.Value)
					{
						// A new start request while discharging runs the whole start sequence
						// again.
						case InternalSlotState.TargetStartingDischarge:
							this.LogWarning(Source.DeviceManager, "Restart discharge due to start request");
							DoStateTransition(InternalSlotState.StartingDischargeEnableRelay);
							return;
						case InternalSlotState.TargetStopDischarging:
						case InternalSlotState.TargetAbortingStartDischarge:
							this.LogWarning(Source.DeviceManager, "Stopping discharge due to stop request");
							DoStateTransition(InternalSlotState.StoppingDischarge);
							return;
						// No pending request: normal running. Each interval validates the limits
						// and pushes the current to the discharger.
						case InternalSlotState.Initializing:
							if (!ValidateDischarge()) break;

							if (!UpdateDischargeCurrent())
							{
								var failedToSetDischargeCurrentMessage = Strings.StopDischargeDueToCommunicationError;

								Debug(Source.DeviceManager, failedToSetDischargeCurrentMessage);
								DoLogMessage(MessageType.Info, failedToSetDischargeCurrentMessage);
								DoDischargeEvent(DischargeEvents.DischargeException, new DischargeExceptionEventArgs(new DischargeException(failedToSetDischargeCurrentMessage)));
								DoStateTransition(InternalSlotState.StoppingDischarge);
							}

							//HACK #01 - There is an issue with continously discharging, that the voltage starts rising again
							//           meanwhile we are still willing to set the current. 'Just' check if this happens.
							if (_dischargerSetSameCurrent > DischargerSameCurrentSetRetry)
							{
								// The countdown must reach zero before the stop happens, and it is
								// reloaded on every interval where the same-current count is not
								// over its limit.
								if (_dischargeCurrentEndDebounce.Decrement() > 0) break;

								// A null inverter counts as no over-temperature, so
								// InverterLowVoltageError is raised in that case.
								var temperatureAlert = _device.Inverter?.HasOverTemperature ?? false;

								if (temperatureAlert)
								{
									Error(Source.DeviceManager, "discharge over temperature");
								}
								else if (_dischargerSetSameCurrent > DischargerSameCurrentSetRetry)
								{
									Error(Source.DeviceManager, "failed on set same current");
								}

								Debug(Source.DeviceManager, Strings.StopDischargeDueToLowBatteryVoltage);
								DoDischargeEvent(
									temperatureAlert ? DischargeEvents.OverTemperature : DischargeEvents.InverterLowVoltageError,
									EventArgs.Empty);
								DoStateTransition(InternalSlotState.StoppingDischarge);
								break;
							}
							_dischargeCurrentEndDebounce.Set(NearBatteryEndDebounce);
							break;
						default:
							throw new InvalidOperationException("Invalid request target state");
					}
					break;
				case InternalSlotState.StoppingDischarge:
					// StoppingDischarge ends only through its timeout, which entry sets to
					// StoppingDischargeOverallTime.
					if (_stateTimeout < DateTime.UtcNow.Ticks)
					{
						DoStateTransition(InternalSlotState.AbortingDischarge);
						break;
					}

					// Keeps sending the small current until a reply is stored; the reply stops
					// further sends.
					if (_dischargerStatus.Value == null)
					{
						_device.SetDischargeCurrent(EmptyDischargeConductorsCurrent, null, DischargeStatusCatcher);
					}
					break;
				case InternalSlotState.AbortingStartDischargeEnableRelay:
					//maybe we did not even disable the relay
					if (!_device.SetRelays(ChannelID, RelayRegister.None))
					{
						AbortStartingDischarge("failed to disable the booster + discharge relay", "failed to abort the relay",
											   InternalSlotState.AbortingDischarge);
						break;
					}
					if (!_device.SendRegisters(ChannelID, true))
					{
						AbortStartingDischarge("failed to write register during booster + relay disable",
											   "failed to abort the booster (during register write)", InternalSlotState.AbortingDischarge);
						break;
					}
					DoStateTransition(InternalSlotState.AbortingDischarge);
					break;
				case InternalSlotState.AbortingDischarge:
					// Releases this channel's claim and refreshes availability on every channel of
					// the device, since the inverter is shared.
					if (_device.Inverter?.ReleaseDischarger(ChannelID) == true)
					{
						Logger.Debug(Source.DeviceManager, "Released inverter channel");
						foreach (DeviceChannel channel in _device.MeasurmentChannels)
						{
							channel.UpdateDischargerAvailability();
						}
					}
					var next = _requestedChannelState.Value;
					// The pending target decides where to go. A stop or abort target is mapped to
					// Idle, and the default value also becomes Idle.
					if (next == default(InternalSlotState)) next = InternalSlotState.Idle;
					DoStateTransition(next);
					break;
				case InternalSlotState.DischargeError:
					// Errors always leave through AbortingDischarge so the inverter claim is
					// released.
					_requestedChannelState.Set(InternalSlotState.TargetStopDischarging);
					DoStateTransition(InternalSlotState.AbortingDischarge);
					break;
			}
		}

		private void DoStateTransition(InternalSlotState state)
		{
			Debug(Source.DeviceManager, "Leaving state: {0}", _channelState.Value);
			// Exit runs only if the previous entry succeeded. It runs before the new entry is
			// attempted, even when that entry then fails.
			if (_stateNeedsExit)
			{
				DoStateExit(_channelState);
				_stateNeedsExit.Reset();
			}

			var dest = state;

			// Target... values are requests, not states; here they are mapped to the state that is
			// actually entered.
			switch (state)
			{
				case InternalSlotState.TargetStartingDischarge:
					dest = InternalSlotState.Discharging;
					break;
				case InternalSlotState.TargetStopDischarging:
				case InternalSlotState.TargetAbortingStartDischarge:
					dest = InternalSlotState.Idle;
					break;
			}

			this.LogWarning(Source.DeviceManager, $"Entering state: {dest} with target: {state}");
			// If entry fails, _channelState keeps its old value and the target stays unchanged, so
			// StateProcess tries again later.
			if (DoStateEntry(dest))
			{
				_channelState.Set(dest);
				_stateNeedsExit.Set();

				//bms communication may only be allowed in the idle state.
				_device.UpdateBmsCommunicationAllowed();

				//clears the reset, meaning that a new value to this state may be assigned.
				//that's why we have to check if we still have to be this state, if not
				//we break the innerloop on the next tick.
				//in the specific subset of states (only idle for now) the PluginModule
				//checks the InternalSlotState (atomic value) to request a new state 
				//(currently for planned discharge start).
				//
				//When we use lock or have the way plugin module accesses the intern state
				//we may remove this functionality (It's because there is no reset
				//before every tick).
				if (_requestedChannelState == state)
				{
					_requestedChannelState.Set(InternalSlotState.Initializing);
					if (state == InternalSlotState.TargetAbortingStartDischarge)
					{
						DoDischargeEvent(DischargeEvents.PrepareFailed, EventArgs.Empty);
					}
				}
			}

			// Registers are sent after every transition attempt, whether or not the entry
			// succeeded.
			_device.SendRegisters(ChannelID);
		}


		private void DoStateExit(InternalSlotState state)
		{
			// States that need no cleanup are listed explicitly, so an unknown state throws
			// instead of being skipped.
			switch (state)
			{
				case InternalSlotState.Idle:
					ExitIdling();
					break;

				case InternalSlotState.Charging:
					ExitCharging();
					break;

				case InternalSlotState.StoppingDischarge:
				case InternalSlotState.DischargeError:
					ExitStoppingDischarge();
					break;


				case InternalSlotState.Initializing:
				case InternalSlotState.StartingCharge:
				case InternalSlotState.StartingDischargeEnableRelay:
				case InternalSlotState.StartingDischargeWaitForDischarger:
				case InternalSlotState.StartingDischargeSetConfiguration:
				case InternalSlotState.Discharging:
				case InternalSlotState.AbortingStartDischargeEnableRelay:
				case InternalSlotState.AbortingDischarge:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}
		private bool DoStateEntry(InternalSlotState state)
		{

			switch (state)
			{
				case InternalSlotState.StartingCharge:
					return EnterStartingCharge();

				case InternalSlotState.Charging:
					return EnterCharging();

				case InternalSlotState.StartingDischargeEnableRelay:
					return EnterStartingDischargeEnableRelay();

				case InternalSlotState.StartingDischargeWaitForDischarger:
					// Both inverter steps set the per-state timeout and send their first command
					// on entry; the entry fails if that command cannot be sent.
					SetStateTimeout(DischargeStartTimeoutAfterAllReady);
					return InvClearError();

				case InternalSlotState.StartingDischargeSetConfiguration:
					SetStateTimeout(DischargeStartTimeoutAfterAllReady);
					return InvSetDeviceLicense();

				case InternalSlotState.Discharging:
					return EnterDischarging();

				case InternalSlotState.StoppingDischarge:
					return EnterStoppingDischarge();

				case InternalSlotState.AbortingStartDischargeEnableRelay:
					return true;

				case InternalSlotState.AbortingDischarge:
					return true;

				case InternalSlotState.Initializing:
				case InternalSlotState.Idle:
				case InternalSlotState.DischargeError:
					return true;

				default:
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}


		public override bool IsBusy
		{
			get
			{
				// Busy means any entered state other than the default value and Idle.
				return _channelState != default(InternalSlotState) &&
					   _channelState != InternalSlotState.Idle;
			}
		}

		internal InternalSlotState CurrentState => _channelState;

		internal InternalSlotState NextState => _requestedChannelState;

		private bool EnterStartingCharge()
		{
			// Clears the scheduler flag so that a callback from an earlier request cannot start
			// this charge early.
			_startCharger.Reset();
			_chargeStartTime.Set(ulong.MaxValue);

			var message = Strings.WaitingForChargeScheduler;
			Debug(Source.DeviceManager, message);
			DoLogMessage(MessageType.Info, message);

			// The scheduler calls DoChargerEnable later, which sets _startCharger.
			ChargeScheduler.ReqeustStartEvent(DoChargerEnable);
			return true;
		}


		private bool EnterCharging()
		{
			var message = Strings.EnabledTheCharger;
			Debug(Source.DeviceManager, message);
			DoLogMessage(MessageType.Info, message);

			// Applies the relay bits chosen in StartCharging; charge time and totals start from
			// zero here.
			_device.SetRelays(ChannelID, _chargeConfiguration);

			_chargeStartTime.Set(_longPeriodChannelData.MilliSecondPassed);
			ObjectPool.Swap(ref _lastSendChargeData, null);
			_chargeAh.Reset();
			_chargeWh.Reset();
			DoChargeEvent(ChargeEvents.StartSuccess, EventArgs.Empty);
			return true;
		}


		private bool EnterStartingDischargeEnableRelay()
		{
			_dischargeStartTime.Set(ulong.MaxValue);
			// The overall start deadline is set on every entry, including a restart while
			// discharging.
			_dischargeStartingStateTimeout.Set(DateTime.UtcNow.AddSeconds(DischargerDetectTimeout).Ticks);

			// Relays are first cleared and then set to discharge. The per-state timeout is set
			// only if both calls succeed, while the entry itself always succeeds.
			bool result = _device.SetRelays(ChannelID, RelayRegister.None) &&
						  _device.SetRelays(ChannelID, RelayRegister.Discharge);

			if (result)
			{
				SetStateTimeout(DischargerDetectTimeout);
			}

			var message = Strings.InitializingInverter;
			Debug(Source.DeviceManager, message);
			DoLogMessage(MessageType.Info, message);

			return true;
		}

		private bool InvClearError()
		{
			// Sub-step and status are cleared before sending, so a stale reply cannot be taken for
			// the answer; without an inverter the result is false.
			_inverterSubState.Reset();
			_dischargerStatus.Reset();
			return _device.Inverter?.Reset(DischargeStatusCatcher) ?? false;
		}

		private bool InvSetDeviceLicense()
		{
			_inverterSubState.Reset();
			_dischargerStatus.Reset();
			// Sends the stored options as the discharge limits; the reply arrives through
			// DischargeStatusCatcher.
			return _device.SetDischargeLimits(_dischargeOptions, DischargeStatusCatcher);
		}

		private bool InvCheckResponse(bool allowError)
		{
			// Success needs a stored reply that is valid and, unless allowError is true, free of
			// errors. Every caller here passes false.
			IDischargerStatus result = _dischargerStatus.Value;
			if (result == null)
			{
				this.LogWarning(Source.DeviceManager, "\t- inv no response received");
				return false;
			}

			if (!result.Valid)
			{
				this.LogWarning(Source.DeviceManager, $"\t- inv status invalid: {result}");
				return false;
			}

			if (result.HasError && !allowError)
			{
				this.LogWarning(Source.DeviceManager, $"\t- inv hasError: {result}");
				return false;
			}

			this.LogWarning(Source.DeviceManager, $"\t- inv response successful: {result}");
			return true;
		}

		private void SetStateTimeout(int seconds)
		{
			// The argument is in seconds and is stored as absolute UTC ticks.
			_stateTimeout.Set(DateTime.UtcNow.AddSeconds(seconds).Ticks);
		}

		private bool EnterDischarging()
		{
			// Resets every per-run flag, counter and total, so nothing from an earlier discharge
			// affects near-end detection or current updates.
			_hardwareClipping.Reset();
			_hardwareAcError.Reset();
			_hardwareDcError.Reset();
			_dischargeCurrentEndDebounce.Set(NearBatteryEndDebounce);
			_newDischargeCurrent.Reset();
			_setDischargeCurrent.Reset();
			_dischargeAh.Reset();
			_dischargeWh.Reset();
			_dischargerStatusRetries.Reset();
			_dischargerSetSameCurrent.Reset();
			_mayValidateInverterStatus.Reset();
			_dischargeLimitApplied.Reset();
			_firstTimeCurrentSet.Reset();
			_currentChangeSetSuccessfull.Reset();
			_nearBatteryEnd.Reset();
			_nearBatteryEndDebounce.Reset();
			ObjectPool.Swap(ref _lastSendDischargeData, null);
			_dischargeStartTime.Set(_longPeriodChannelData.MilliSecondPassed);

			var message = Strings.SuccessfullyInitializedInverter;

			Debug(Source.DeviceManager, message);
			DoLogMessage(MessageType.Info, message);
			DoDischargeEvent(DischargeEvents.PrepareReady, EventArgs.Empty);

			return true;
		}

		private bool EnterStoppingDischarge()
		{
			// Cleared so that StoppingDischarge keeps sending the small current until a reply
			// arrives.
			_dischargerStatus.Set(null);
			SetStateTimeout(StoppingDischargeOverallTime);
			return true;
		}

		private void ExitIdling()
		{
			// Leaving Idle marks both charger and discharger as unavailable for the handler.
			DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
			DoIdleEvent(IdleEvents.ChargerAvailable, new IdleAvailabilityEventArgs(false));
		}

		private void ExitCharging()
		{
			var message = Strings.DisabledTheCharger;
			Debug(Source.DeviceManager, message);
			DoLogMessage(MessageType.Info, message);

			_device.SetRelays(ChannelID, RelayRegister.None);
			_chargeStartTime.Set(ulong.MaxValue);
			ObjectPool.Swap(ref _lastSendChargeData, null);
			DoChargeEvent(ChargeEvents.Stopped, EventArgs.Empty);
		}

		private void ExitStoppingDischarge()
		{
			// Runs for StoppingDischarge and DischargeError. It opens the relays with a forced
			// register write and pushes the state timeout to DateTime.MaxValue so an old deadline
			// cannot fire in a later state.
			_device.SetRelays(ChannelID, RelayRegister.None);
			_device.SendRegisters(ChannelID, true);
			_stateTimeout.Set(DateTime.MaxValue.Ticks);

			ObjectPool.Swap(ref _lastSendDischargeData, null);

			DoIdleEvent(IdleEvents.DischargerAvailable, new IdleAvailabilityEventArgs(false));
			DoDischargeEvent(DischargeEvents.Stopped, EventArgs.Empty);
		}


		/// <summary>
		/// Enables the charger
		/// </summary>
		private void DoChargerEnable()
		{
			_startCharger.Set();
		}

		private void DischargeStatusCatcher(object sender, IDischargerStatus status)
		{
			// Called on a reply or on a timeout (null). The status is stored first, because the
			// state machine reads it on its next interval.
			_dischargerStatus.Set(status);

			Console.WriteLine("Discharger current: {0}, with DcError: {1}", status?.DCCurrent, status?.DCErrorCode);

			if (status != null && status.Valid)
			{
				// A change in power clipping is reported to the handler and marks the limit as
				// applied, so UpdateDischargeCurrent stops sending.
				if (status.DCPowerClipping != _hardwareClipping)
				{
					Debug(Source.DeviceManager, "Discharger set's hardware clipping: {0}", status.DCPowerClipping ? "On" : "Off");
					DoDischargeEvent(status.DCPowerClipping ? DischargeEvents.HardwareClippingEnabled : DischargeEvents.HardwareClippingDisabled,
									 EventArgs.Empty);
					_hardwareClipping.Set(status.DCPowerClipping);
					_dischargeLimitApplied.Set();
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

				// Any error code cancels the applied limit, so current updates resume.
				if (status.ErrorCode != ErrorCode.ErrorNone && _dischargeLimitApplied)
				{
					_dischargeLimitApplied.Reset();
				}

				// Hysteresis: the flag is set above 100 % and cleared only below 90 %; a reading
				// of 95 % after it was set leaves it set.
				if (status.TemperaturePercentage > 100)
				{
					this.LogWarning(Source.DeviceManager, "The discharger is near it's critical operating temperature");
					_criticalTemperature.Set(true);
				}
				else if (_criticalTemperature && status.TemperaturePercentage < 90)
				{
					this.LogWarning(Source.DeviceManager, "Critical discharger temperature warning cleared");
					_criticalTemperature.Reset();
				}
			}
			else if (status == null)
			{
				this.LogError(Source.DeviceManager, "Discharge status request / set current request timed out.");
			}

			// CurrentApplied is raised once per requested change, on the first reply of any kind
			// that follows it.
			if (_channelState == InternalSlotState.Discharging && _dischargeCurrentChanged && status != null)
			{
				DoDischargeEvent(DischargeEvents.CurrentApplied, EventArgs.Empty);
				_dischargeCurrentChanged.Reset();
			}

			// A valid reply after the first current was set allows near battery end detection to
			// begin.
			if (status != null && status.Valid && _channelState == InternalSlotState.Discharging)
			{
				if (_firstTimeCurrentSet)
				{
					_mayValidateInverterStatus.Set();
				}
				_currentChangeSetSuccessfull.Set();
			}
		}

		private void DischargeReadyForStart(object sender, IDischargerStatus status)
		{
			this.LogWarning(Source.DeviceManager, $"received: {status}");
			// Only a valid reply with no error and no power clipping is forwarded to
			// DischargeStatusCatcher; error replies are only logged.
			if (status != null && status.Valid && !status.HasError && !status.DCPowerClipping)
			{
				DischargeStatusCatcher(sender, status);
				return;
			}

			if (status?.Valid == true && status.HasError)
			{
				Debug(Source.DeviceManager, "status: {0}", status);
			}
		}

		/// <summary>
		/// Checks for discharge current calls.
		/// 
		/// What we do here, is we calculate a current request in an
		/// update cycle (meaning a periodic update to the discharger).
		/// 
		/// This simple function can get rather complicated if we
		/// check the received responses from the device.
		/// 
		/// In order to do our intended task, we have to loop in
		/// a way so we request the status of the device and cannot
		/// successfully send a new request. However if we reach the
		/// point of set_discharge_current we have to request a new
		/// status here aswell to validate it's really valid.
		/// </summary>
		/// <returns></returns>
		private bool UpdateDischargeCurrent()
		{
			var setCurrent = _setDischargeCurrent.Value;
			var sendCurrent = setCurrent;
			// Taken before the new-request branch below clears the flag; limitApplied decides
			// whether this call talks to the discharger.
			var limitApplied = _dischargeLimitApplied.Value;

			//is there a new discharge current update? sendCurrent holds it
			if (Math.Abs(_setDischargeCurrent - _newDischargeCurrent) >= NewDischargeCurrentDifference)
			{
				// With the limit applied, a lower request is taken and sending resumes, while a
				// higher one is reverted. For example, with set 10 A and the limit active, a
				// request for 8 A sets 8 A, but a request for 12 A puts the request back to 10 A
				// and sends nothing.
				sendCurrent = _newDischargeCurrent;
				_currentChangeSetSuccessfull.Set();
				_dischargeCurrentChanged.Set();

				_dischargeLimitApplied.Reset();
				if (limitApplied)
				{
					if (_newDischargeCurrent.Value < _setDischargeCurrent.Value)
					{
						_setDischargeCurrent.Set(_newDischargeCurrent);
						limitApplied = false;
					}
					else
					{
						_newDischargeCurrent.Set(_setDischargeCurrent);
					}
				}
				else
				{
					_setDischargeCurrent.Set(_newDischargeCurrent);
				}
			}

			//if the discharger is already at the expected state we continue
			//without query discharger status
			//we consider the limit applied once we receive the response that
			//a bigger current number failed.
			if (limitApplied)
				return true;

			//wait until we may request the discharger. sends only every X ticks.
			//this prevents spamming the status on the bus.
			if (_requestDischargerStatus.Decrement() < 0)
			{
				//invalidate status to be able
				//to track new status messages
				_dischargerStatus.Set(null);

				//reached tick count, request a status update
				_requestDischargerStatus.Set(RequestDischargerStatusTicks);
				// The status is cleared before the request, so only the answer to this request
				// counts.
				return _device.GetDischargerStatus(DischargeStatusCatcher);
			}

			//after we requested the status we are okay to re-request it again after some
			//ticks. This reset is important because otherwise we wouldn't send the current
			//resend the next packet with the desired value.
			_requestDischargerStatus.Set(RequestDischargerStatusTicks);


			//check if we received the status update we explicit requested
			//or if we already sent the new discharge current
			if (_dischargerStatus.Value != null)
			{
				//if dcLimitApplied is true do not send a new current, because
				//that means the discharger logic is set a discharge limit manually.
				//and that value should be allowed to change to prevent discharge error's

				_dischargerStatus.Set(null);
				// A reply is present, so the pending current is sent with the options. A success
				// resets the retry count, and a failed send ends the discharge through the caller.
				if (_device.SetDischargeCurrent(sendCurrent, _dischargeOptions, DischargeStatusCatcher))
				{
					_dischargerStatusRetries.Reset();

					//still waiting for response, so the discharger may start up
					if (_setDischargeCurrent <= 0.0)
						return true;

					//first time we set a current, so there may come a required current change
					_firstTimeCurrentSet.Set();
				}
				else
				{
					return false;
				}
			}
			else if (_dischargerStatus.Value == null)
			{
				// No reply yet: the set current is resent without options, up to
				// DischargerNoResponseStatusRetry times, before the method reports failure.
				if (_dischargerStatusRetries < DischargerNoResponseStatusRetry)
				{
					_dischargerStatusRetries.Increment();
					if (!_device.SetDischargeCurrent(_setDischargeCurrent, null, DischargeStatusCatcher))
						return false;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private void CheckNearBatteryEnd()
		{
			//HACK: #2 There is the issue, that we should differ between no load and near since we
			//      have no feedback from the discharger when we can't set the requested current value anymore.
			//      We may identify this situation because we don't measure a decreasing current while we
			//      request a smaller value.
			//
			//      This variable check's if there is a difference in the measured value and the requested value
			//      to validate the measure current behind our consideration, otherwise it would end the discharge
			//      even if we should wait for the discharger, because we were asking for a too big current value.
			//      
			var diffCurrent = Math.Abs(_setDischargeCurrent - _currentCalculationLoop.BatDischargeCurrent);

			// Any failing condition sets the count back to zero unless the verdict is already
			// latched. Once latched, it stays set until EnterDischarging resets it.
			if (_channelState != InternalSlotState.Discharging ||
				_nearBatteryEnd ||
				_longPeriodChannelData.BatVoltLoad > NearBatteryEndDetectionVoltage ||
				!_mayValidateInverterStatus ||
				!_currentChangeSetSuccessfull ||
				diffCurrent < _setDischargeCurrent / 2.0
			)
			{
				if (!_nearBatteryEnd)
				{
					_nearBatteryEndDebounce.Set(0);
				}
				return;
			}
			 
			//battery end? maybe
			if (_nearBatteryEndDebounce.Increment() < NearBatteryEndDebounce) return;

			//battery end.
			_nearBatteryEnd.Set();
			// Reached after NearBatteryEndDebounce consecutive qualifying intervals. It also makes
			// MustSendFromLongQueue ignore the difference checks.
			DoLogMessage(MessageType.Info, Strings.NearBatteryEmpty);
		}

#endregion //internal state handling


#region IBatteryDischargerChannel

		/// <summary>
		/// Prepares the discharging
		/// currently only sets the inverterSubState.
		/// 
		/// If the device is not available or already in
		/// discharging/idle cycle's then we return false.
		/// 
		/// However if the device is availbale it's set to
		/// StartingDischargeEnableRelay.
		/// </summary>
		/// <param name="options"></param>
		/// <returns></returns>
		public bool PrepareDischarging(DischargeOptions options)
		{
			// The inverter claim is the last check, so it is taken only when every other condition
			// holds and no request is pending. A missing inverter makes AllowedToDischarge false
			// before that.
			if (!IsDischargerAvailable || _requestedChannelState != InternalSlotState.Initializing ||
				!AllowedToDischarge(_longPeriodChannelData) || _device.Inverter?.ClaimDischarger(ChannelID) == false)
				return false;

			// Only the target is written; StateProcess starts the relay sequence on the next
			// short-queue interval.
			_requestedChannelState.Set(InternalSlotState.TargetStartingDischarge);
			_dischargeOptions = options ?? new DischargeOptions();

			Logger.Debug(Source.DeviceManager, "Setting inverter channel to {0}", ChannelID);
			// The claim changes availability for every channel sharing the inverter.
			foreach (DeviceChannel channel in _device.MeasurmentChannels)
			{
				channel.UpdateDischargerAvailability();
			}

			if (_dischargeOptions?.SampleRawData == true)
			{
				_device.StartRawSampleDump(AdcChannel.DischargeCurrent, AdcChannel.LoadHighVoltage, $@"D:\discharge_{DateTime.UtcNow.Ticks}", null);
			}

			return true;
		}

		/// <summary>
		/// Sets the discharge current
		/// if we are discharging and value is valid
		/// </summary>
		/// <param name="current"></param>
		/// <returns></returns>
		public bool SetDischargeCurrent(double current)
		{
			// Accepted only while Discharging, for non-negative values that differ from the
			// pending request by at least NewDischargeCurrentDifference; UpdateDischargeCurrent
			// applies the value later.
			current = ApplyDischargePowerLimit(current);
			if (_channelState != InternalSlotState.Discharging || current < 0.0 ||
				Math.Abs(current - _newDischargeCurrent) < NewDischargeCurrentDifference)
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

		/// <summary>
		/// Stops the discharge
		/// </summary>
		/// <returns></returns>
		public bool StopDischarge()
		{
			var current = _requestedChannelState.Value;
			// Allowed during any discharge state, but only when no request other than a discharge
			// start is pending.
			if (!IsDischarging || (current != default(InternalSlotState) && current != InternalSlotState.TargetStartingDischarge))
				return false;

			if (_dischargeOptions?.SampleRawData == true)
			{
				_device.StopRawSampleDump();
			}

			for (int i = 10; i >= 0; --i)
			{
				// A pending start becomes an abort request, so DoStateTransition raises
				// PrepareFailed; otherwise a normal stop is requested. The loop ends as soon as
				// Set with the earlier read value returns true.
				var target = current == InternalSlotState.TargetStartingDischarge
								 ? InternalSlotState.TargetAbortingStartDischarge
								 : InternalSlotState.TargetStopDischarging;
				if (_requestedChannelState.Set(target, current))
					break;
			}
			return true;
		}

		/// <summary>
		/// Gets the inverter device.
		/// It's used to switch the API/Sample between multiple dischargers.
		/// </summary>
		public IDevice DischargeDevice => _device;

		/// <summary>
		/// Returns the most recent discharger version.
		/// </summary>
		public DischargerVersion DischargerVersion
		{
			get
			{
				// Below MinInverter12V on the high side no discharger is assumed. Both sides must
				// be above their thresholds for SuperDischarger, so for example 12 V high with 3 V
				// low gives Unknown.
				if (_currentCalculationLoop.DischargerHighVoltage < MinInverter12V)
				{
					return DischargerVersion.None;
				}

				if (_currentCalculationLoop.DischargerHighVoltage > MinInverter12V &&
					_currentCalculationLoop.DischargerLowVoltage > MinInverter5V)
				{
					return DischargerVersion.SuperDischarger;
				}

				return DischargerVersion.Unknown;
			}
		}

		/// <summary>
		/// Returns True if the discharger is in discharge mode yet.
		/// </summary>
		public bool IsDischarging => _channelState >= InternalSlotState.StartingDischargeEnableRelay &&
									 _channelState <= InternalSlotState.DischargeError;

		/// <summary>
		/// Requires Idle and a free inverter.
		/// </summary>
		public bool IsDischargerAvailable => _channelState == InternalSlotState.Idle &&
											 _device?.Inverter.IsFree == true;

		/// <summary>
		/// Converts the long queue's period to a rate; for example, 100 ms gives 10 Hz.
		/// </summary>
		double IDischargeChannel.DataPointRateHz => 1.0 / (_longPeriodChannelData.DataPeriodMS / 1000.0);

		#endregion

		public override void Initialize(IMeasurementHandler channelHandler)
		{
			_channelState.Set(InternalSlotState.Initializing);
			// From here on every short-queue interval drives data publishing and StateProcess.
			_currentCalculationLoop.UpdateIntervalPassed += ShortQueueIntervalUpdate;
			// Starts the publish gap at the present time, so the first data goes out after more
			// than a second.
			_lastSendDataTime = _longPeriodChannelData.MilliSecondPassed;

			// The handler is stored last; StateProcess leaves Initializing only once it is
			// present.
			Interlocked.Exchange(ref _handler, channelHandler);
		}

		internal void Reconnected(bool gotReset)
		{
			//re connect updates
			if (IsBusy)
			{
				const string message = "Device reconnected.";
				DoLogMessage(MessageType.Info, message);
			}

			// Only a device reset clears both queues and delays publishing by DataSendBlackoutMS;
			// the state machine keeps its state either way.
			if (!gotReset) return;
			_longPeriodChannelData.Clear();
			_currentCalculationLoop.Clear();

			_lastSendDataTime += DataSendBlackoutMS;
		}

		public override void Disconnected(string source)
		{
			// Every handler side is told, whatever state the channel is in.
			DoIdleEvent(IdleEvents.Disconnected, EventArgs.Empty);
			DoChargeEvent(ChargeEvents.Disconnected, EventArgs.Empty);
			DoDischargeEvent(DischargeEvents.Disconnected, EventArgs.Empty);
		}

		public override void NotifyConnected()
		{
			DoLogMessage(MessageType.Info, Strings.DeviceConnectedSuccessfully);
		}

		public override void NotifyDisconnected()
		{
			DoLogMessage(MessageType.Info, Strings.DeviceDisconnected);
		}

		public override void NotifyReconnected()
		{
			DoLogMessage(MessageType.Info, Strings.DeviceReconnected);
		}

		public override void NotifyConnectionFailed(string errorMessage)
		{
			DoLogMessage(MessageType.Info, Core.Utils.Format(Strings.DeviceConnectionFailed, errorMessage));
		}

		public override void SetLedState(LedState state, LedColor color)
		{
			// Off gives no LED bits at all. For every other state the color bits are combined with
			// the pattern bits, and Constant adds no pattern bit.
			LedRegister reg = LedRegister.Off;
			if (state != LedState.Off)
			{
				reg |= GetRegisterValueForLedState(state);
				reg |= GetRegisterValueForLedColor(color);
			}

			_device.SetLeds(ChannelID, reg);
			_device.SendRegisters(ChannelID);
		}

		private static LedRegister GetRegisterValueForLedColor(LedColor color)
		{
			switch (color)
			{
				case LedColor.Red:
					return LedRegister.Red;
				case LedColor.Orange:
					// Orange is produced by combining the red and green bits.
					return LedRegister.Red | LedRegister.Green;
				case LedColor.Green:
					return LedRegister.Green;
				default:
					throw new NotImplementedException("Unknown LedColor to set");
			}
		}


		private static LedRegister GetRegisterValueForLedState(LedState state)
		{
			switch (state)
			{
				case LedState.Off:
					return LedRegister.Off;
				// Constant adds no pattern bit, so only the color bits remain.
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

		public override void Stop()
		{
			// Each stop only writes a request; the state machine carries it out on later
			// intervals.
			if (IsCharging)
			{
				StopCharging();
			}
			if (IsDischarging)
			{
				StopDischarge();
			}
		}

		/// <summary>
		/// Returns statistics from the device's BMS interface entry indexed by this channel's ID.
		/// </summary>
		public override TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics => _device._bmsInterface[(int)ID].Statistics;

		public override IChannelData AnalogDataValues => _longPeriodChannelData;

		protected override void Dispose(bool disposing)
		{
		}


		#region IBatteryChargerChannel

		/// <summary>
		/// Starts the charging
		/// </summary>
		/// <param name="enableChargeCurrentRouting">Routes the charge voltage to the DUT</param>
		/// <param name="enableChargeSignalRouting">Routes the charge signal to the DUT</param>
		/// <param name="sendChargeData">
		/// Set to true to send charge data, otherwise only idle data.
		/// This is used in the capacity cycle since the handler would
		/// differ charge/discharge values.
		/// </param>
		public bool StartCharging(double adapterOutputVoltage, bool enableChargeCurrentRouting, bool enableChargeSignalRouting, bool sendChargeData = true)
		{
			// Requires Idle and no pending request; the relay bits and the data mode are stored
			// here and applied when Charging is entered.
			if (!IsChargerAvailable || _requestedChannelState != InternalSlotState.Initializing)
				return false;

			RelayRegister chargeRelayState = RelayRegister.Charge;

			if (enableChargeCurrentRouting)
				chargeRelayState |= RelayRegister.ChargerPower;

			if (enableChargeSignalRouting)
				chargeRelayState |= RelayRegister.ChargerSignal;

			_chargeConfiguration.Set(chargeRelayState);
			_sendChargeData.Set(sendChargeData);
			// The request is picked up by StateProcess in Idle, which then waits for the charge
			// scheduler.
			_requestedChannelState.Set(InternalSlotState.StartingCharge);
			// Gives the adapter voltage to the charge-current correction of both queues, so both
			// compute the same charge current.
			SetChargeCurrentCorrectionVoltage(adapterOutputVoltage);
			return true;
		}

		/// <summary>
		/// Stops charging
		/// </summary>
		/// <returns></returns>
		public bool StopCharging()
		{
			// Refused while another request is pending; a set Idle target moves StartingCharge or
			// Charging back to Idle.
			if (!IsCharging || _requestedChannelState != InternalSlotState.Initializing)
				return false;

			_requestedChannelState.Set(InternalSlotState.Idle);
			// Hands -1 to the charge-current correction of both queues.
			SetChargeCurrentCorrectionVoltage(-1);
			return true;
		}

		private void SetChargeCurrentCorrectionVoltage(double voltage)
		{
			_longPeriodChannelData.SetChargeCurrentCorrection(voltage);
			_currentCalculationLoop.SetChargeCurrentCorrection(voltage);
		}

		/// <summary>
		/// Returns true if the charger is enabled
		/// </summary>
		public bool IsChargerPresent => true;

		/// <summary>
		/// Returns true if the charger is currently enabled
		/// and charging
		/// </summary>
		public bool IsCharging => _channelState == InternalSlotState.StartingCharge ||
								  _channelState == InternalSlotState.Charging;

		/// <summary>
		/// True if the charger is available (that is if we don't
		/// discharge)
		/// </summary>
		public bool IsChargerAvailable => _channelState == InternalSlotState.Idle;

		/// <summary>
		/// Gets the inverter device.
		/// It's used to switch the API/Sample between multiple inverters.
		/// </summary>
		public IDevice ChargeDevice => _device;

		/// <summary>
		/// Returns true
		/// </summary>
		public bool CanRouteChargeCurrent => true;

		double IChargeChannel.DataPointRateHz => 1.0 / (_longPeriodChannelData.DataPeriodMS / 1000.0);

		#endregion


		public bool ClaimChannel(IBMSClient plugin)
		{
			// Each BMS call passes this channel's ID to the device, which handles ownership and
			// transfer.
			return _device.BMSClaimChannel(ChannelID, plugin);
		}

		public bool BMSChannelReset(BMSChannelConfiguration config)
		{
			return _device.BMSChannelReset(ChannelID, config);
		}

		public bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
		{
			// The register-object overloads unpack the register, data and length and call the raw
			// overloads.
			return BMSWrite(config, reg.Register, reg.RawWriteValue, callback);
		}

		public bool BMSWrite(BMSChannelConfiguration config, byte register, byte[] data, Action<object, IBMSResponse> callback)
		{
			return _device.BMSWrite(ChannelID, config, register, data, callback);
		}

		public bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
		{
			return BMSRead(config, reg.Register, reg.Length, callback);
		}

		public bool BMSRead(BMSChannelConfiguration config, byte register, byte length, Action<object, IBMSResponse> callback)
		{
			return _device.BMSRead(ChannelID, config, register, length, callback);
		}

		public bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback)
		{
			return BMSWriteRead(config, reg.Register, reg.RawWriteValue, reg.Length, callback);
		}

		public bool BMSWriteRead(BMSChannelConfiguration config, byte register, byte[] writeData, byte readLength,
								 Action<object, IBMSResponse> callback)
		{
			return _device.BMSWriteRead(ChannelID, config, register, writeData, readLength, callback);
		}

		public bool ReleaseChannel(IBMSClient plugin)
		{
			return _device.BMSReleaseChannel(ChannelID, plugin);
		}

		public IBMSChannel BaseChannel => this;

		public CommunicationProtocol Protocol => CommunicationProtocol.I2C;

		#region Handler Call's

		private void DoTick(int msPassed)
		{
			// Every handler call is null-conditional, so events raised before Initialize are
			// dropped.
			_handler?.Tick(msPassed);
		}

		private void DoButtonEvent(ChannelButtonEventArgs args)
		{
			_handler?.ButtonEvent(args);
		}

		private void DoDischargeEvent(DischargeEvents evt, EventArgs args)
		{
			_handler?.DischargeEvent(evt, args);
		}

		private void DoChargeEvent(ChargeEvents evt, EventArgs args)
		{
			_handler?.ChargeEvent(evt, args);
		}

		private void DoBMSEvent(BMSEvents evt, EventArgs args)
		{
			_handler?.BMSEvent(evt, args);
		}

		private void DoIdleEvent(IdleEvents evt, EventArgs args)
		{
			_handler?.IdleEvent(evt, args);
		}

		private void DoProcessChannelData(IChannelData data)
		{
		}

		internal void DoLogMessage(MessageType type, string message)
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
