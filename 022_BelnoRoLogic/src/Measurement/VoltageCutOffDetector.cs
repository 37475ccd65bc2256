/*
 * Follows a discharge sample by sample to find the voltage at which the load cut off. Each call to
 * CheckCutOffVoltage compares the new loaded battery voltage and discharge current with the
 * previous sample. A sharp voltage drop that comes with a current drop records the previous
 * voltage as the cut-off. DischageStopped is called at the end: if no drop was seen within ten
 * seconds before the last active sample, the last voltage becomes the cut-off. All state sits in
 * atomic wrappers, and Reset clears it back to the no-cut-off state.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;

namespace BelnoRo.Logic.Measurement
{
  public class VoltageCutOffDetector
  {
    /// <summary>
    /// A window of ten seconds (10 * 1000 ms), used by NoVoltageDropNearEnd.
    /// </summary>
    public const int CutOffVoltageInLastMS = 1000*10;
    /// <summary>
    /// This is a factor, not volts: a drop counts only if it is more than three times the previous
    /// step's drop.
    /// </summary>
    public const double MaxVoltageDropThreshold = 3;
    public const double MinCurrentDropThreshold = 0.1;
    public const double MinAllowedDischargeCurrent = 0.5;

    private readonly AtomicBool _gotCutOffVoltage = new AtomicBool();
    private readonly AtomicULong _lastProcessTime = new AtomicULong();
    private readonly AtomicULong _lastVoltageDropTime = new AtomicULong();
    private readonly AtomicDouble _lastVoltageDrop = new AtomicDouble();
    private readonly AtomicDouble _lastVoltage = new AtomicDouble();
    private readonly AtomicDouble _lastCurrent = new AtomicDouble();

    private readonly AtomicDouble _cutOffVoltage = new AtomicDouble();
    private readonly AtomicObject<IDischargerData> _data = new AtomicObject<IDischargerData>();
    private readonly AtomicDouble _voltageDrop = new AtomicDouble();
    private readonly AtomicDouble _currentDrop = new AtomicDouble();

    private ILogger _logger;

    public VoltageCutOffDetector() : this(null)
    {
    }

    public VoltageCutOffDetector(ILogger logger)
    {
      SetLogger(logger);
      Reset();
    }

    public void SetLogger(ILogger logger)
    {
      _logger = logger;
    }

    public void Reset()
    {
      _gotCutOffVoltage.Reset();
      _lastVoltageDropTime.Reset();
      _lastProcessTime.Reset();
      _lastVoltageDrop.Reset();
      _lastVoltage.Reset();
      _lastCurrent.Reset();

      // MaxValue serves as the sentinel until a cut-off is recorded.
      _cutOffVoltage.Set(double.MaxValue);
    }

    public void CheckCutOffVoltage(IDischargerData data)
    {
      _data.Set(data);
      UpdateCutOffVoltage();
    }

    private void UpdateCutOffVoltage()
    {
      if (NeedInitialize()) Initialize();
      else TryCalculateCutOffVoltage();

      // save this time tick, so if the current is 0 the cut off stopped
      UpdateLastProcessTime();
    }

    private bool NeedInitialize()
    {
      // A zero last voltage means no previous sample is held, so the sample is only stored and no
      // drop is computed from it.
      return _lastVoltage == 0;
    }

    private void Initialize()
    {
      IDischargerData data = _data.Value;
      _lastVoltage.Set(data.VBatLoad);
      _lastCurrent.Set(data.DischargeCurrent);
    }

    private void UpdateLastProcessTime()
    {
      IDischargerData data = _data.Value;

      // Samples at or below 0.5 A leave the time unchanged, so _lastProcessTime holds the time of
      // the last sample with real discharge current.
      bool good = data.DischargeCurrent > MinAllowedDischargeCurrent;
      if (good) _lastProcessTime.Set(data.TimeMS);
    }

    private void TryCalculateCutOffVoltage()
    {
      IDischargerData data = _data.Value;

      // calculate voltage and current drop
      CalculateVoltageDrop();

      // A new drop must pass every candidate test. Once a cut-off is recorded, any further step
      // where both voltage and current drop keeps that state.
      if (IsValidCandiate || IsStillDropping)
      {
        // Only the first step of a drop records a voltage, so a drop spanning several samples
        // keeps the voltage from before it began.
        if (IsCutOffStarting)
        {
          _logger?.LogDebug(Source.MeasurementData, "Cut-Off-Starting V: {0} A: {1} (Vdrop: {2}, Cdrop: {3}, Cut-Off-Voltage: {4})", data.VBatLoad, data.DischargeCurrent, _voltageDrop, _currentDrop, _lastVoltage);
          ApplyCutOffVoltage();
        }
        else _logger?.LogDebug(Source.MeasurementData, "---- Same drop: V: {0} A: {1} (Vdrop: {2}, Cdrop: {3}, Cut-Off-Voltage: {4})", data.VBatLoad, data.DischargeCurrent, _voltageDrop, _currentDrop, _cutOffVoltage);
      }
      else
      {
        // A rising current clears the recorded state, so a later sharp drop can record a new
        // cut-off.
        if (IsCurrentIncreasing)
        {
          if (_gotCutOffVoltage) _logger?.LogDebug(Source.MeasurementData, "---- Drop stopped: Voltage: V: {0} A: {1} (Vdrop: {2}, Cdrop: {3})", data.VBatLoad, data.DischargeCurrent, _voltageDrop, _currentDrop);
          _gotCutOffVoltage.Reset();
        }
      }

      // This runs on every path, so each drop is measured against the immediately preceding
      // sample.
      UpdateLastValues();
    }

    private void CalculateVoltageDrop()
    {
      IDischargerData data = _data.Value;
      _voltageDrop.Set(_lastVoltage - data.VBatLoad);
      _currentDrop.Set(_lastCurrent - data.DischargeCurrent);
    }

    private bool IsValidCandiate
    {
      get
      {
        bool drop = _voltageDrop > 0;
        bool current_drop = _currentDrop > 0;
        // Example: with a previous drop of 0.01 V, a drop of 0.05 V exceeds 0.03 V. With a current
        // drop of 0.2 A (over 0.1 A) and a previous current of 2 A (over 0.5 A), all five tests
        // pass.
        bool v_drop_thresh_passed = _voltageDrop > (_lastVoltageDrop * MaxVoltageDropThreshold);
        bool c_drop_thresh_passed = _currentDrop > MinCurrentDropThreshold;
        bool last_current_was_discharging = _lastCurrent > MinAllowedDischargeCurrent;
        return drop && current_drop && v_drop_thresh_passed && c_drop_thresh_passed && last_current_was_discharging;
      }
    }

    private bool IsCurrentIncreasing
    {
      get { return _currentDrop < 0; }
    }

    private bool IsStillDropping
    {
      get
      {
        bool gotCutOff = _gotCutOffVoltage;
        bool drop = _voltageDrop > 0;
        bool current_drop = _currentDrop > 0;
        return gotCutOff && drop && current_drop;
      }
    }

    private bool IsCutOffStarting
    {
      get { return !_gotCutOffVoltage; }
    }

    private void ApplyCutOffVoltage()
    {
      _lastVoltageDropTime.Set(_data.Value.TimeMS);
      // The voltage from before the drop is stored, not the dropped reading.
      _cutOffVoltage.Set(_lastVoltage);
      _gotCutOffVoltage.Set(true);
    }

    private void UpdateLastValues()
    {
      IDischargerData data = _data.Value;
      _lastVoltageDrop.Set(_voltageDrop);
      _lastVoltage.Set(data.VBatLoad);
      _lastCurrent.Set(data.DischargeCurrent);
    }

    public void DischageStopped()
    {
      // This also replaces a cut-off recorded earlier whenever that drop lay more than ten seconds
      // before the last active sample.
      if (NoVoltageDropNearEnd()) TakeEndVoltageAsCutOffVoltage();
    }

    private bool NoVoltageDropNearEnd()
    {
      // Example: a last drop at 50000 ms and a last active sample at 65000 ms give 60000 < 65000,
      // so the end voltage is taken.
      return _lastVoltageDropTime + CutOffVoltageInLastMS < _lastProcessTime;
    }

    private void TakeEndVoltageAsCutOffVoltage()
    {
      _cutOffVoltage.Set(_lastVoltage);
      _gotCutOffVoltage.Set();
    }

    public double CutOffVoltage
    {
      get
      {
        // Callers see 0 instead of the MaxValue sentinel until a cut-off is recorded.
        if (!_gotCutOffVoltage) return 0;
        return _cutOffVoltage;
      }
    }
  }
}
