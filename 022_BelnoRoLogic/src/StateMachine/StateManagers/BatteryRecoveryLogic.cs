/*
 * Decides when a battery recovery charge is finished, using two separate trickle timers with fixed
 * durations rather than durations taken from parameters. Each Tick passes the elapsed time to the
 * base logic and to both timers. The base logic then calls HasChargerFinished, which tries a
 * voltage-slope rule and then a minimum-current rule. Crossing a threshold starts a timer and sets
 * the step duration, crossing back resets it, and a finished timer ends the charge. Each rule
 * sends its finish message once and then keeps returning true through a latch flag.
 */
using System;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Text;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
  [Serializable]
  public class BatteryRecoveryLogic : ChargeLogic
  {
    //Constants
    private const double MinimumChargeCurrent = 0.25;
    /// <summary>
    /// These are passed as the second TimeoutTimer argument, in milliseconds: 10 s for the voltage
    /// timer and 5 s for the current timer.
    /// </summary>
    private const int SendVoltageMessageResetTime = 10 * 1000;
    private const int SendAmperesMessageResetTime = 5 * 1000;
    /// <summary>
    /// Trickle durations in minutes, converted to milliseconds when the timers are built: 60
    /// minutes for the voltage-slope rule and 30 minutes for the current rule.
    /// </summary>
    private const int TrickleChargeAfterVMax = 60;
    private const int TrickleChargeAfterIMin = 30;

    //Private fields
    private TimeoutTimer _trickleAfterVMax;
    private TimeoutTimer _trickleAfterIMin;
    private bool _sendFinishedByVoltage;
    private bool _sendFinishedByAmperes;
    /// <summary>
    /// Starts at 30 s expressed in milliseconds, and each Tick subtracts the elapsed time from it
    /// with no lower bound.
    /// </summary>
    private long _primeChargeTimeout = Utils.MillisecFromSeconds(30);

    public BatteryRecoveryLogic()
    {
    }

    public BatteryRecoveryLogic(BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel) : base(slot, parameters, channel)
    {
    }

    #region overrides


    protected override void CreateTrickleTimers()
    {
      _trickleAfterVMax = new TimeoutTimer(Utils.MillisecFromMinutes(TrickleChargeAfterVMax), SendVoltageMessageResetTime);
      _trickleAfterIMin = new TimeoutTimer(Utils.MillisecFromMinutes(TrickleChargeAfterIMin), SendAmperesMessageResetTime);
    }


    public override void Tick(int milliSeconds)
    {
      base.Tick(milliSeconds);
      _trickleAfterVMax.Tick(milliSeconds);
      _trickleAfterIMin.Tick(milliSeconds);
      _primeChargeTimeout -= milliSeconds;
    }


    protected override bool HasChargerFinished(IChargerData data)
    {
      // The OR short-circuits: on a tick where the voltage rule returns true, FinishedByAmperes is
      // not called, so the current timer is neither started nor reset on that tick.
      return FinishedByVoltage(data) || FinishedByAmperes(data);
    }

    /// <summary>
    /// Gets if we are done charging by analysis of the measured data and the supplied parameters
    /// </summary>
    private bool FinishedByVoltage(IChargerData data)
    {
      // Enters only when the slope is stable, the measured slope is at or below the DeltaVT
      // threshold, and Start() returns true. If Start() returns false, the chain falls through to
      // the HasFinished branch.
      if (IsDeltaVTStable() && DeltaVTSecondenIndicatesCharging >= GetDeltaVT()
          && _trickleAfterVMax.Start())
      {
        SetStepDuration((int)_trickleAfterVMax.TrickleTime);
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeDeltaVTDroppedBelowThreshold,
            GetDeltaVT().ToString("F6"),
            DeltaVTSecondenIndicatesCharging,
            data.VBat,
            TrickleChargeAfterVMax));
      }
      else if (IsDeltaVTStable() && DeltaVTSecondenIndicatesCharging < GetDeltaVT()
               && _trickleAfterVMax.Reset())
      {
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeDeltaVTRaisedAboveThreshold,
            GetDeltaVT(),
            DeltaVTSecondenIndicatesCharging));
      }
      else if (_trickleAfterVMax.HasFinished() || (_trickleAfterVMax.IsRunning() && GetDeltaVT() < 0))
      {
        // Latch: the finish message goes out only on the first finishing call, and later calls
        // return true without it.
        if (_sendFinishedByVoltage)
          return true;

        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.TrickleChargeAfterDeltaVTThresholdReached,
            data.VBat,
            data.ChargeCurrent));
        _sendFinishedByVoltage = true;
        return true;
      }

      return false;
    }

    private bool FinishedByAmperes(IChargerData data)
    {
      // Starting the timer needs a measurable current below 0.25, but the reset branch below does
      // not check CanMeasureCurrent. At exactly 0.25 neither comparison holds, so only the
      // HasFinished branch can act.
      if (CanMeasureCurrent && MinimumChargeCurrent > data.ChargeCurrent
          && _trickleAfterIMin.Start())
      {
        SetStepDuration((int)_trickleAfterIMin.TrickleTime);
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeCurrentDroppedBelowMinimumChargeParameters,
            data.ChargeCurrent, MinimumChargeCurrent, TrickleChargeAfterIMin));
      }
      else if (MinimumChargeCurrent < data.ChargeCurrent
               && _trickleAfterIMin.Reset())
      {
        TrySendMessage(MessageType.Info,
          Strings.ChargeCurrentRaisedAboveMinimumChargeCurrentParameter);
      }
      else if (_trickleAfterIMin.HasFinished())
      {
        if (_sendFinishedByAmperes)
          return true;

        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.TrickleChargeAfterMinimumChargeCurrentReached,
            data.VBat,
            data.ChargeCurrent));
        _sendFinishedByAmperes = true;
        return true;
      }

      return false;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The countdown and both latch flags have public get and set, so this state can be read or
    /// replaced from outside the class.
    /// </summary>
    public long PrimeChargeTimeout
    {
      get { return _primeChargeTimeout; }
      set { _primeChargeTimeout = value; }
    }

    public bool SendFinishedByVoltage
    {
      get { return _sendFinishedByVoltage; }
      set { _sendFinishedByVoltage = value; }
    }

    public bool SendFinishedByAmperes
    {
      get { return _sendFinishedByAmperes; }
      set { _sendFinishedByAmperes = value; }
    }

    /// <summary>
    /// Recovery skips the BMS temperature check and does not finish when no charger is detected,
    /// which is the opposite of PreChargeLogic.
    /// </summary>
    protected override bool CheckBMSTemperature => false;

    [XmlIgnore]
    protected override bool FinishedIfNoChargerDetect => false;
    #endregion

    /// <summary>
    /// The start, stored-data and stop hooks send their events to the slot's battery-recovery
    /// methods.
    /// </summary>
    protected override void OnStarted()
    {
      BatterySlot.StartedBatteryRecovery();
    }

    protected override void StoreData(ChargerData data)
    {
      BatterySlot.AddBatteryRecoveryData(data);
    }

    protected override void OnStopped()
    {
      BatterySlot.StoppedBatteryRecovery();
    }
  }
}
