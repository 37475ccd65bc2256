/*
 * Decides when a pre-charge step is finished. When a BMS plugin overrides the charge state, only
 * the BMS result counts. Otherwise four rules are tried in order: voltage slope (only without
 * current measurement), charger current, BMS current, and reached ampere-hours. The three timer
 * rules follow one pattern: a threshold crossing near full battery starts a timer and sets the
 * step duration, crossing back resets it, and a finished timer ends the step. Each Tick advances
 * all three timers, and every rule sends its finish message once through a latch flag.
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
  public class PreChargeLogic : ChargeLogic
  {
    private const int SendVoltageMessageResetTime = 10 * 1000;
    private const int SendAmperesMessageResetTime = 5 * 1000;

    private TimeoutTimer _trickleAfterVMax;
    private TimeoutTimer _trickleAfterIMin;
    /// <summary>
    /// This timer uses the same duration parameter and message reset time as the charger-current
    /// timer, but it runs separately and is driven by BMS-reported current.
    /// </summary>
    private TimeoutTimer _trickleAfterBmsIMin;
    private bool _sendFinishedByVoltage;
    private bool _sendFinishedByAmperes;
    private bool _sendFinishedByBmsAmperes;
    private bool _sendFinishedByBms;
    /// <summary>
    /// A value of -1 turns the ampere-hour rule off, and it stays at -1 when the target is 100
    /// percent.
    /// </summary>
    private double _chargeToCapacity = -1;
    private double _currentCapacity;
    private double _capacityPerMS;
    /// <summary>
    /// Time of the previous sample, used when capacity is integrated without current measurement.
    /// It starts at 0 unless set through LastTimeMS, so the first integration covers all time up to
    /// that sample's TimeMS.
    /// </summary>
    private ulong _lastTimeMS;
    private bool _sendFinishedByAh;

    public PreChargeLogic()
    {
    }

    public PreChargeLogic(BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel) : base(slot, parameters, channel)
    {
    }

    #region overrides


    protected override void CreateTrickleTimers()
    {
      _trickleAfterVMax = new TimeoutTimer(
        Utils.MillisecFromMinutes(Parameters.BatteryParams.TrickleChargeDurationAfterMaxVoltage),
        SendVoltageMessageResetTime);
      _trickleAfterIMin = new TimeoutTimer(
        Utils.MillisecFromMinutes(Parameters.BatteryParams.TrickleChargeDurationAfterMinChargeCurrent),
        SendAmperesMessageResetTime);
      _trickleAfterBmsIMin = new TimeoutTimer(
        Utils.MillisecFromMinutes(Parameters.BatteryParams.TrickleChargeDurationAfterMinChargeCurrent),
        SendAmperesMessageResetTime);

      // A target within 0.001 of 100 percent returns early, leaving _chargeToCapacity at -1 and
      // _capacityPerMS at 0, so FinishedByAh can never report finished.
      if (Math.Abs(ChargeToPercentage - 100.0f) < 0.001)
        return;

      // Example: a 50 Ah rated capacity with an 80 percent target gives 50 × 0.8 = 40 Ah.
      _chargeToCapacity = Parameters.BatteryParams.RatedCapicity * (ChargeToPercentage / 100d);
      _capacityPerMS = CalculateCapacityPerMS();
    }

    /// <summary>
    /// Converts rated charger current into ampere-hours per millisecond. Example:
    /// 10 A, then 10 / 60 / 60 / 1000 ≈ 2.78e-6 Ah per ms. A zero RatedCurrent gives
    /// zero.
    /// </summary>
    protected double CalculateCapacityPerMS()
    {
      var ahPerHour = Parameters.ChargerParams.RatedCurrent;
      var ahPerMinute = ahPerHour / 60d;
      var ahPerSecond = ahPerMinute / 60d;
      return ahPerSecond / 1000d;
    }

    public override void Tick(int milliSeconds)
    {
      base.Tick(milliSeconds);
      _trickleAfterVMax.Tick(milliSeconds);
      _trickleAfterIMin.Tick(milliSeconds);
      _trickleAfterBmsIMin.Tick(milliSeconds);
    }

    protected override bool HasChargerFinished(IChargerData data)
    {
      // While the BMS plugin overrides the charge state, all four measurement rules are skipped,
      // including the capacity update inside FinishedByAh.
      if (BmsPluginOverridesChargeState)
      {
        return FinishedChargeByBmsState(data);
      }

      // Order matters: FinishedByAh, and the capacity update it performs, runs only on ticks where
      // the three timer rules return false. Because integration uses the gap since _lastTimeMS,
      // time on skipped ticks is counted on the next call rather than lost.
      return FinishedByVoltage(data) || FinishedByAmperes(data) || FinishedByBmsAmperes(data) || FinishedByAh(data);
    }

    /// <summary>
    /// Gets if the BMS indicates that charging has finished or failed.
    /// </summary>
    private bool FinishedChargeByBmsState(IChargerData data)
    {
      // Nothing is decided until the charging check has run and the BMS reports that it is no
      // longer charging.
      if (!BmsPluginOverridesChargeState || !CheckedIfCharging || BmsPluginOverrideIsCharging)
        return false;

      if (_sendFinishedByBms)
        return true;

      // A BMS failure sends a warning and a normal end sends an info message. Both report the last
      // BMS voltage and current, falling back to the charger sample when there is no BMS data.
      if (BmsPluginOverrideChargeFailed)
      {
        TrySendMessage(MessageType.Warning,
          "No charging was detected according to the BMS (End statistics: " + 
          $"Voltage: {LastBMSData?.VBat ?? data.VBat:0.00} [V] - Current: {LastBMSData?.ChargeCurrent ?? data.ChargeCurrent:0.00} [A] - State: {BmsPluginCurrentState})");
      }
      else
      {
        TrySendMessage(MessageType.Info,
          "The BMS indicates that charging has finished (End statistics: " +
          $"Voltage: {LastBMSData?.VBat ?? data.VBat:0.00} [V] - Current: {LastBMSData?.ChargeCurrent ?? data.ChargeCurrent:0.00} [A] - State: {BmsPluginCurrentState})");
      }

      // Latch: the message goes out once, and later calls return true without resending it.
      _sendFinishedByBms = true;
      return true;
    }

    /// <summary>
    /// Gets if we are done charging by analysis of the measured data and the supplied parameters
    /// </summary>
    private bool FinishedByVoltage(IChargerData data)
    {
      if (Parameters == null)
      {
        return false;
      }

      // The voltage timer can only start when current cannot be measured and the battery is near
      // full, but the reset branch below applies whether or not current is measurable.
      if (!CanMeasureCurrent && IsDeltaVTStable() && DeltaVTSecondenIndicatesCharging >= GetDeltaVT()
          && IsBatteryNearFull(data)
          && _trickleAfterVMax.Start())
      {
        SetStepDuration((int)_trickleAfterVMax.TrickleTime);
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeDeltaVTDroppedBelowThreshold,
            GetDeltaVT().ToString("F6"),
            DeltaVTSecondenIndicatesCharging,
            data.VBat,
            Parameters.BatteryParams.TrickleChargeDurationAfterMaxVoltage));
      }
      else if (IsDeltaVTStable() && DeltaVTSecondenIndicatesCharging < GetDeltaVT()
               && _trickleAfterVMax.Reset())
      {
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeDeltaVTRaisedAboveThreshold,
            GetDeltaVT(),
            DeltaVTSecondenIndicatesCharging));
      }
      else if (_trickleAfterVMax.HasFinished())
      {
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
      if (Parameters == null)
      {
        return false;
      }

      // Requires measurable charger current below the minimum parameter and a near-full battery. A
      // current exactly equal to the minimum neither starts nor resets the timer.
      if (CanMeasureCurrent && Parameters.BatteryParams.MinimumChargeCurrent > data.ChargeCurrent
          && IsBatteryNearFull(data)
          && _trickleAfterIMin.Start())
      {
        SetStepDuration((int)_trickleAfterIMin.TrickleTime);
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeCurrentDroppedBelowMinimumChargeParameters,
            data.ChargeCurrent, Parameters.BatteryParams.MinimumChargeCurrent, Parameters.BatteryParams.TrickleChargeDurationAfterMinChargeCurrent));
      }
      else if (Parameters.BatteryParams.MinimumChargeCurrent < data.ChargeCurrent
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

    private bool FinishedByBmsAmperes(IChargerData data)
    {
      // Without a BMS sample or parameters this rule cannot act, so its timer is never started or
      // reset.
      if (LastBMSData == null || Parameters == null)
      {
        return false;
      }

      // Compares BMS-reported current with the same minimum, while the near-full test still uses
      // the charger sample.
      if (CanMeasureCurrentFromBMS && Parameters.BatteryParams.MinimumChargeCurrent > LastBMSData.ChargeCurrent
          && IsBatteryNearFull(data)
          && _trickleAfterBmsIMin.Start())
      {
        SetStepDuration((int)_trickleAfterBmsIMin.TrickleTime);
        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.ChargeCurrentDroppedBelowMinimumBmsChargeParameters,
            LastBMSData.ChargeCurrent, Parameters.BatteryParams.MinimumChargeCurrent, Parameters.BatteryParams.TrickleChargeDurationAfterMinChargeCurrent));
      }
      else if (Parameters.BatteryParams.MinimumChargeCurrent < LastBMSData.ChargeCurrent
               && _trickleAfterBmsIMin.Reset())
      {
        TrySendMessage(MessageType.Info,
          Strings.ChargeCurrentRaisedAboveMinimumBmsChargeCurrentParameter);
      }
      else if (_trickleAfterBmsIMin.HasFinished())
      {
        if (_sendFinishedByBmsAmperes)
          return true;

        TrySendMessage(MessageType.Info,
          Utils.Format(Strings.TrickleChargeAfterMinimumBmsChargeCurrentReached,
            data.VBat,
            LastBMSData.ChargeCurrent));
        _sendFinishedByBmsAmperes = true;
        return true;
      }

      return false;
    }

    protected bool FinishedByAh(IChargerData data)
    {
      UpdateChargeCapacity(data);
      // Returns false while the rule is off (target at or below zero) or the capacity is still
      // below target. For example, a 40 Ah target with 39.9 Ah accumulated gives false.
      if (_chargeToCapacity <= 0 || _currentCapacity < _chargeToCapacity)
        return false;

      if (_sendFinishedByAh)
        return true;

      // The message shows the charger's Capacity_Ah, while the comparison used _currentCapacity,
      // which is an estimate when current cannot be measured.
      TrySendMessage(MessageType.Info,
        Utils.Format(Strings.ReChargeCapacityReached, data.Capacity_Ah, _chargeToCapacity));
      _sendFinishedByAh = true;
      return true;
    }

    private void UpdateChargeCapacity(IChargerData data)
    {
      // With measurable current, the charger's own ampere-hour count replaces the running total,
      // and _lastTimeMS is not advanced in this branch.
      if (CanMeasureCurrent)
      {
        _currentCapacity = data.Capacity_Ah;
        return;
      }

      // Otherwise capacity is estimated as rated current times elapsed time, and the result is
      // added to the running total.
      _currentCapacity += CalculatePossibleCapacity(data);
    }

    private double CalculatePossibleCapacity(IChargerData data)
    {
      // Example: at a 10 A rating, 360,000 ms since the last sample adds 360000 × 2.78e-6 ≈ 1.0
      // Ah.
      var res = (data.TimeMS - _lastTimeMS) * _capacityPerMS;
      _lastTimeMS = data.TimeMS;

      return res;
    }

    /// <summary>
    /// The start, stored-data and stop hooks send their events to the slot's pre-charge methods.
    /// </summary>
    protected override void OnStarted()
    {
      BatterySlot.PreChargingStarted();
    }

    protected override void StoreData(ChargerData data)
    {
      BatterySlot.PreChargeDataAdded(data);
    }

    protected override void OnStopped()
    {
      BatterySlot.PreChargingStopped();
    }
    #endregion

    #region Properties
    /// <summary>
    /// Falls back to 100 when the parameters or measurement parameters are missing, which turns the
    /// ampere-hour rule off. It is virtual, so a subclass can supply another target.
    /// </summary>
    protected virtual float ChargeToPercentage => Parameters?.MeasurementParams?.PreChargePercentage ?? 100;

    public double ChargeToCapacity
    {
      get { return _chargeToCapacity; }
      set { _chargeToCapacity = value; }
    }

    public double CurrentCapacity
    {
      get { return _currentCapacity; }
      set { _currentCapacity = value; }
    }

    public double CapacityPerMS
    {
      get { return _capacityPerMS; }
      set { _capacityPerMS = value; }
    }

    /// <summary>
    /// The timers, capacity values and latch flags have public get and set, so their state can be
    /// read or replaced from outside the class.
    /// </summary>
    public TimeoutTimer VoltageTrickleTimer
    {
      get { return _trickleAfterVMax; }
      set { _trickleAfterVMax = value; }
    }

    public TimeoutTimer CurrentTrickleTimer
    {
      get { return _trickleAfterIMin; }
      set { _trickleAfterIMin = value; }
    }

    public TimeoutTimer BmsCurrentTrickleTimer
    {
      get { return _trickleAfterBmsIMin; }
      set { _trickleAfterBmsIMin = value; }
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

    public bool SendFinishedByBms
    {
      get { return _sendFinishedByBms; }
      set { _sendFinishedByBms = value; }
    }

    public ulong LastTimeMS
    {
      get { return _lastTimeMS; }
      set { _lastTimeMS = value; }
    }

    public bool SendFinishedByAh
    {
      get { return _sendFinishedByAh; }
      set { _sendFinishedByAh = value; }
    }

    /// <summary>
    /// Pre-charge checks BMS temperature and finishes when no charger is detected, the opposite of
    /// BatteryRecoveryLogic.
    /// </summary>
    protected override bool CheckBMSTemperature => true;

    [XmlIgnore]
    protected override bool FinishedIfNoChargerDetect => true;


    #endregion
  }
}
