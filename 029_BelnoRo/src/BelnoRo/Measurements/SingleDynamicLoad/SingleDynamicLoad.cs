/*
 * Drives a repeating three-state discharge: cruise current for 120 s, peak current for 10 s, then
 * a mid-level current for 15 s, then cruise again. The currents come from the configured power,
 * the battery's nominal voltage and the peak factor. During peak, the load voltage and current are
 * compared with the last cruise readings to estimate internal resistance, with a voltage slope
 * tracked during cruise as a correction. Each estimate that changes enough is logged and sent to
 * the data-store callback. Every transition writes the cycle to the variable store, and
 * InitializeMeasurementStep reads it back, so SetVariableStore must be called first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Measurements.SingleDynamicLoad
{
    public class SingleDynamicLoad : ISingleMeasurementPlugin
    {
        /// <summary>
        /// Keys under which the cycle position and the cruise baseline are persisted; the matching
        /// Get methods return zero when a key is absent.
        /// </summary>
        private const string CurrentStateKey = "SDL_CurrentState";
        private const string StateStartTimeKey = "SDL_CurrentTimeIntoState";
        private const string LastImpedanceKey = "SDL_LastImpedance";
        private const string LowVoltageKey = "SDL_LowVoltage";
        private const string LowCurrentKey = "SDL_LowCurrent";

        /// <summary>
        /// Cycle lengths: 120 s cruise, then 10 s peak, then a 15 s recovery state (see
        /// RestAccelerationPowerDuration).
        /// </summary>
        private const int CruiseStateDuration = 2 * 60 * 1000; // ms
        private const int PeakPowerStateDuration = 10 * 1000; // ms

        /// <summary>
        /// 0 is cruise, 1 is peak, 2 is recovery; NextState wraps back to 0 after 2, and any other
        /// value makes GetRequiredCurrent return 0.
        /// </summary>
        private int _currentState;
        /// <summary>
        /// Discharger time in ms (IDischargerData.TimeMS) when the current state began, not a
        /// msRunTime value.
        /// </summary>
        private ulong _stateStartTime;

        private IVariableStore _variableStore;

        private SingleDynamicLoadSettings _settings = new SingleDynamicLoadSettings();

        public int Priority { get { return 5; } }

        public bool DefaultVisible { get { return false; } }

        /// <summary>
        /// Currents computed by CalculateDischargeParameters; they stay 0 until it runs.
        /// </summary>
        private double _restAccelerationCurrent;
        private double _cruiseCurrent;
        private double _minImpedanceCalcCurrent;
        private double _peakCurrent;

        /// <summary>
        /// Estimate for the running peak state; NaN during cruise marks that none exists yet, and
        /// NextState resets it to 0.
        /// </summary>
        private double _impedance;
        /// <summary>
        /// Last saved impedance; a new estimate is saved only when it differs from this by more
        /// than 0.002.
        /// </summary>
        private double _lastImpedance;
        /// <summary>
        /// Load voltage and current from the latest cruise sample, the baseline for the peak-state
        /// estimate.
        /// </summary>
        private double _lowVoltage;
        private double _lowCurrent;

        public string LocalizedName
        {
            get { return Resource.PluginName; }
        }

        public string LocalizedDescription
        {
            get { return Resource.PluginDescription; }
        }

        public Image ExampleImage
        {
            get
            {
                return Resource.Road_Test;
            }
        }

        /// <summary>
        /// Replaces all settings; RatedImpedance is divided by 1000, so a rated value of 400 gives
        /// a limit of 0.4.
        /// </summary>
        public void GenerateSettings(IBatteryParameters batteryParameters, float constant, float peakFactor)
        {
            _settings = new SingleDynamicLoadSettings
            {
                EnginePower = constant,
                PeakFactor = peakFactor,
                MaximumImpedance = batteryParameters.RatedImpedance / 1000f
            };
        }

        /// <summary>
        /// With the defaults of 250 W and peak factor 1.8 on a 12 V battery: cruise 20.83 A, peak
        /// 37.5 A, impedance threshold 29.17 A, recovery factor 1.4 giving 29.17 A.
        /// </summary>
        public void CalculateDischargeParameters(IBatteryParameters parameters)
        {
            double basePower = _settings.EnginePower;
            double nominativeCurrent = basePower / parameters.NominalVoltage;

            // Halfway between 1 and the peak factor, so the recovery current always equals the
            // midpoint of cruise and peak, the same value as _minImpedanceCalcCurrent.
            double restFactor = ((_settings.PeakFactor - 1) / 2) + 1;

            _cruiseCurrent = nominativeCurrent;
            _peakCurrent = nominativeCurrent * _settings.PeakFactor;
            // Peak-state samples below this current are not used for the impedance estimate.
            _minImpedanceCalcCurrent = (_cruiseCurrent + _peakCurrent) / 2;

            _restAccelerationCurrent = nominativeCurrent * restFactor;
        }

        public string Name
        {
            get
            {
                return "Usability Test (Old - None True Power)";
            }
        }

        public string SettingsGUID
        {
            get
            {
                return Utils.GetAssemblyGuid();
            }
        }

        public string Description
        {
            get
            {
                return "This constant current measurement will perform a constant current on " +
            "during the discharge but at the start and the end of the discharge procedure, it will measure the internal resistance.";
            }
        }

        public string Author
        {
            get
            {
                return "Example Instruments";
            }
        }

        public string Version
        {
            get
            {
                return Utils.GetAssemblyVersion();
            }
        }

        string IDictifyableOutput.GeneratorName
        {
            get
            {
                return Name;
            }
        }

        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

        private event MeasurementPlugin.LogLine LogLineCallback;

        public SingleDynamicLoad()
        {
            DebugLogging = false;

            ResetSettings();
        }

        public override string ToString()
        {
            return Name;
        }

        public bool DebugLogging { get; set; }

        public string GetSettingsXML()
        {
            return _settings.Serialize();
        }

        /// <summary>
        /// Returns what Deserialize reports; the out argument assigns _settings whenever the call
        /// returns.
        /// </summary>
        public bool ParseSettingsXML(string settings)
        {
            return settings.Deserialize(out _settings);
        }

        public void ResetSettings()
        {
            _settings = new SingleDynamicLoadSettings();
        }

        public string GetEndConditionDescription()
        {
            return "00:00:00";
        }

        public string GetMeasurementDescription()
        {
            return String.Format("Motor Power: {0:0.0} [W]", _settings.EnginePower);
        }

        public DynamicDataTypes ConfigurationUnitType
        {
            get { return DynamicDataTypes.Power; }
        }

        public bool UsesPeakFactor
        {
            get
            {
                return true;
            }
        }

        public bool ValidateParameters
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Settings stay unchanged unless the dialog returns OK.
        /// </summary>
        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            var settingsForm = new SettingsForm(this, ratings, battery) { Settings = _settings };

            if (settingsForm.ShowDialog() != DialogResult.OK) return false;
            _settings = settingsForm.Settings;
            return true;
        }

        private const int DeltaVTUpdateInterval = 10 * 1000;  // ms
        private double _lastVoltage;
        private ulong _lastDeltaVT;
        private double _deltaVT;

        /// <summary>
        /// Slope in V per ms since the previous update; for example, 12.00 V to 11.99 V over 10000
        /// ms gives -1e-6. On the first call, _lastVoltage and _lastDeltaVT are still 0.
        /// </summary>
        private void UpdateDeltaVT(IDischargerData data)
        {
            if (data.TimeMS - _lastDeltaVT < DeltaVTUpdateInterval) return;

            _deltaVT = (data.VBatLoad - _lastVoltage) / (data.TimeMS - _lastDeltaVT);
            _lastVoltage = data.VBatLoad;

            _lastDeltaVT = data.TimeMS;
        }

        /// <summary>
        /// Set by NextState and cleared by GetRemainingRunTime, which reports 1000 instead of 5000
        /// once after each transition.
        /// </summary>
        private bool _changedState = false;

        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
            // Without a sample, no state logic runs and a fixed 5 A is requested.
            if (measuredData == null) return 5.0;

            // The slope is only tracked while cruising, so the peak state projects with the slope
            // from the cruise just before it.
            if (_currentState == 0)
            {
                UpdateDeltaVT(measuredData);
            }
            ulong stateElapsedTime = measuredData.TimeMS - _stateStartTime;

            switch (_currentState)
            {
                case 0:
                    // A transition returns the next state's current for this same sample.
                    if (stateElapsedTime >= CruiseStateDuration) return NextState(msRunTime, measuredData);

                    // Overwritten on every cruise sample, so the baseline is the last reading
                    // before peak begins.
                    _lowVoltage = measuredData.VBatLoad;
                    _lowCurrent = measuredData.DischargeCurrent;
                    _impedance = double.NaN;

                    return _cruiseCurrent;

                case 1:
                    if (stateElapsedTime >= PeakPowerStateDuration) return NextState(msRunTime, measuredData);

                    // Example: baseline 12.0 V at 20 A, slope -1e-6 V/ms, 5000 ms into peak,
                    // reading 11.5 V at 37 A. The projection is 11.995 V, so 0.495 V over 17 A
                    // gives about 0.0291.
                    if (measuredData.DischargeCurrent >= _minImpedanceCalcCurrent)
                    {
                        double deltaCurrent = measuredData.DischargeCurrent - _lowCurrent;
                        // Projects the voltage from cruise drift alone, so only the drop caused by
                        // the extra current is counted.
                        double projectedLoadVoltage = _lowVoltage + _deltaVT * stateElapsedTime;
                        double deltaVoltage = projectedLoadVoltage - measuredData.VBatLoad;

                        _impedance = deltaVoltage / deltaCurrent;
                    }
                    else if (double.IsNaN(_impedance))
                    {
                        _impedance = 0;
                    }

                    return _peakCurrent;

                case 2:
                    if (stateElapsedTime >= RestAccelerationPowerDuration) return NextState(msRunTime, measuredData);

                    return _restAccelerationCurrent;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Saves the finished state's impedance only when it is positive and differs from the last
        /// saved value by more than 0.002. For example, 0.0320 after 0.0280 is saved, but 0.0291
        /// after 0.0280 is not. It then advances and persists the state and re-enters
        /// GetRequiredCurrent. That call sees zero elapsed time, so it returns a current without
        /// another transition.
        /// </summary>
        private double NextState(double msRunTime, IDischargerData data)
        {
            if (!double.IsNaN(_impedance) && _impedance > 0)
            {
                if (Math.Abs(_impedance - _lastImpedance) > 0.002)
                {
                    SaveImpedance(_impedance);
                }
            }

            _impedance = 0;

            if (++_currentState >= 3) _currentState = 0;

            _stateStartTime = data.TimeMS;

            _changedState = true;

            _variableStore.SetValue(CurrentStateKey, _currentState.ToString());
            _variableStore.SetValue(StateStartTimeKey, _stateStartTime.ToString());
            // Invariant culture keeps the stored decimals parseable by the Get methods whatever
            // the thread culture is.
            _variableStore.SetValue(LastImpedanceKey, _lastImpedance.ToString(CultureInfo.InvariantCulture));
            _variableStore.SetValue(LowVoltageKey, _lowVoltage.ToString(CultureInfo.InvariantCulture));
            _variableStore.SetValue(LowCurrentKey, _lowCurrent.ToString(CultureInfo.InvariantCulture));

            return GetRequiredCurrent(msRunTime, data);
        }

        private const int RestAccelerationPowerDuration = 15 * 1000;  // ms

        /// <summary>
        /// _lastImpedance updates before the callback check, so the 0.002 threshold applies even
        /// with no data store attached.
        /// </summary>
        private void SaveImpedance(double impedance)
        {
            _lastImpedance = impedance;
            LogLineCallback?.Invoke(MessageType.Debug, $"Measured internal resistance of: {impedance:0.000}");

            if (DataStoreCallBack == null) return;

            ImpedanceData data = new ImpedanceData
            {
                Impedance = impedance,
                MaximumImpedance = _settings.MaximumImpedance
            };
            DataStoreCallBack(Utils.GetAssemblyGuid(), data.Serialize());
        }

        /// <summary>
        /// Restores the persisted cycle so a resumed step continues in the same state; with no
        /// stored keys it starts at cruise with start time 0. The voltage slope is not restored and
        /// is rebuilt from zero.
        /// </summary>
        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
            LogLineCallback = logCallback;

            _currentState = GetLastSavedState();
            _stateStartTime = GetStateStartTime();
            _lastImpedance = GetLastImpedance();
            _lowVoltage = GetLowVoltage();
            _lowCurrent = GetLowCurrent();
        }

        private int GetLastSavedState()
        {
            string value;
            if (!_variableStore.TryGetValue(CurrentStateKey, out value))
                return 0;

            // int.Parse here and ulong.Parse below use the current culture and throw on malformed
            // stored text.
            return int.Parse(value);
        }

        private ulong GetStateStartTime()
        {
            string value;
            if (!_variableStore.TryGetValue(StateStartTimeKey, out value))
                return 0;

            return ulong.Parse(value);
        }

        private double GetLastImpedance()
        {
            string value;
            if (!_variableStore.TryGetValue(LastImpedanceKey, out value))
                return 0;

            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private double GetLowVoltage()
        {
            string value;
            if (!_variableStore.TryGetValue(LowVoltageKey, out value))
                return 0;

            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private double GetLowCurrent()
        {
            string value;
            if (!_variableStore.TryGetValue(LowCurrentKey, out value))
                return 0;

            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        public void SetVariableStore(IVariableStore store)
        {
            _variableStore = store;
        }

        /// <summary>
        /// Returns 1000 right after a state change and 5000 otherwise; reading it clears the flag.
        /// </summary>
        public int GetRemainingRunTime(double msRunTime)
        {
            bool stateChanged = _changedState;
            _changedState = false;

            if (!stateChanged) return 5000;

            return 1000;
        }

        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            return MeasurementAction.ContinueMeasurement;
        }

        /// <summary>
        /// Time-weighted mean over one 145 s cycle; with the 12 V example currents of 20.83, 37.5
        /// and 29.17 A it gives about 22.85 A.
        /// </summary>
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            stepDuration = 1; // s
            maximumCurrent = _peakCurrent;
            averageCurrent = _cruiseCurrent * CruiseStateDuration + _peakCurrent * PeakPowerStateDuration + _restAccelerationCurrent * RestAccelerationPowerDuration;
            averageCurrent /= (CruiseStateDuration + PeakPowerStateDuration + RestAccelerationPowerDuration);
        }

        /// <summary>
        /// Only the stored power changes; the currents follow after CalculateDischargeParameters
        /// runs again.
        /// </summary>
        public void ScaleDown(double factor)
        {
            _settings.EnginePower *= factor;
        }

        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            result = null;
            return null;
        }

        /// <summary>
        /// Returns an empty dictionary when the data cannot be deserialized.
        /// </summary>
        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            Dictionary<string, ValidatableValue> results = new Dictionary<string, ValidatableValue>();

            ImpedanceData data;
            if (serializedData.Deserialize(out data))
            {
                data.AddResultDataToDictionary(ref results);
            }

            return results;
        }
    }
}
