/*
 * Drives a repeating battery discharge profile, sample by sample, through GetRequiredCurrent:
 * cruise at motor power, rest at zero current, a short peak during which internal resistance is
 * estimated, then a reduced peak, and back to cruise. Once the remembered unloaded voltage falls
 * below the trip voltage, it switches to a final state that holds motor power. Each state change
 * is persisted to the variable store, so InitializeMeasurementStep can resume mid-cycle.
 * Resistance readings leave through the save callback as serialized ImpedanceData, and
 * GetResultData rebuilds results from them. SetVariableStore must run before
 * InitializeMeasurementStep and before any state change.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.GUI.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace BelnoRo.Measurements.SingleUsabilityLoad
{
    public class SingleUsabilityLoad : ISingleMeasurementPlugin, IDictifyableOutput
    {
        /// <summary>
        /// Persistence keys: NextState writes these values as strings and the Get* helpers read
        /// them back in InitializeMeasurementStep.
        /// </summary>
        private const string CurrentStateKey = "SUL_CurrentState";
        private const string StateStartTimeKey = "SUL_CurrentTimeIntoState";
        private const string LastImpedanceKey = "SUL_LastImpedance";
        private const string LowVoltageKey = "SUL_LowVoltage";
        private const string LowCurrentKey = "SUL_LowCurrent";
        private const string LastAvgVoltageKey = "SUL_LastAvgVoltage";
        private const string LastAvgImpedanceKey = "SUL_LastImpedance";

        /// <summary>
        /// State durations are compared with stateRunTime, a difference of TimeMS values;
        /// GetAverageCurrent also uses them as weights.
        /// </summary>
        private const int CruiseStateDuration = 100000;
        private const int PeakPowerStateDuration = 3 * 1000;
        private const int RestAccelerationPowerDuration = 7 * 1000;
        private const int WaitTrafficLightDuration = 10 * 1000;
        /// <summary>
        /// 0 cruise, 1 zero-current rest, 2 peak with resistance measurement, 3 reduced peak, 4
        /// final motor-power state.
        /// </summary>
        private int _currentState = 0;
        /// <summary>
        /// The TimeMS at which the current state was entered; stateRunTime is measured from it.
        /// </summary>
        private ulong _stateStartTime = 0;

        private IVariableStore _variableStore;

        /// <summary>
        /// State 2 only computes resistance from samples whose discharge current reaches this
        /// level.
        /// </summary>
        private double _minImpedanceCalcCurrent;
        /// <summary>
        /// When this exceeds _lastAvgVoltage, NextState moves to state 4.
        /// </summary>
        private double _constantPowerTripVoltage;
        /// <summary>
        /// NaN while cruising, set by state 2 samples, and zeroed on every transition.
        /// </summary>
        private double _impedance;
        private double _lastImpedance;
        private double _lowVoltage;
        private double _lowCurrent;
        private double _lastAvgVoltage;

        public int Priority
        {
            get
            {
                return 4;
            }
        }

        public bool DefaultVisible
        {
            get
            {
                return true;
            }
        }

        public string LocalizedName
        {
            get
            {
                return Resource.PluginName;
            }
        }

        public string LocalizedDescription
        {
            get
            {
                return Resource.PluginDescription;
            }
        }

        public Image ExampleImage
        {
            get
            {
                return Resource.Road_Test;
            }
        }

        /// <summary>
        /// The rated impedance is divided by 1000, so a rating of 40 gives a maximum of 0.04.
        /// </summary>
        public void GenerateSettings(IBatteryParameters batteryParameters, float constant, float peakFactor)
        {
            _settings = new SingleUsabilityLoadSettings
            {
                EnginePower = constant,
                PeakFactor = peakFactor,
                MaximumImpedance = batteryParameters.RatedImpedance / 1000
            };
        }

        /// <summary>
        /// Reads _settings, so it must follow any settings change; with 250 W and 12 V nominal, the
        /// trip voltage is 11.33 V and the minimum calculation current is 250/12/2 ≈ 10.42 A.
        /// </summary>
        public void CalculateDischargeParameters(IBatteryParameters parameters)
        {
            _constantPowerTripVoltage = parameters.NominalVoltage * 0.9444;
            _minImpedanceCalcCurrent = _settings.EnginePower / parameters.NominalVoltage / 2;
        }

        #region Public functions

        #region Properties

        public string Name
        {
            get
            {
                return "Usability Test";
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
                return "This usability test will perform a " +
                       "constant current on during the discharge " +
                       "but at the start and the end of the discharge procedure, it will measure the internal resistance.";
            }
        }

        public string Author
        {
            get
            {
                return "Northwind Instruments";
            }
        }

        public string Version
        {
            get
            {
                return Utils.GetAssemblyVersion();
            }
        }

        /// <summary>
        /// The output generator name is the same fixed text as Name.
        /// </summary>
        string IDictifyableOutput.GeneratorName => Name;

        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;
        private event MeasurementPlugin.LogLine LogLineCallback;

        #endregion

        #region Constructor

        /// <summary>
        /// Replaced whole by ResetSettings, ParseSettingsXML, ShowSettingsForm and
        /// GenerateSettings.
        /// </summary>
        SingleUsabilityLoadSettings _settings = new SingleUsabilityLoadSettings();

        public SingleUsabilityLoad()
        {
            DebugLogging = false;
            ResetSettings();
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        #region Public attributes

        public bool DebugLogging { get; set; }

        #endregion

        /// <summary>
        /// Retrieves xml version of current settings
        /// </summary>
        /// <returns>XML Settings Version</returns>
        public string GetSettingsXML()
        {
            return _settings.Serialize();
        }

        public bool ParseSettingsXML(string settings)
        {
            return settings.Deserialize(out _settings);
        }

        public void ResetSettings()
        {
            _settings = new SingleUsabilityLoadSettings();
        }

        public string GetEndConditionDescription()
        {
            return "00:00:00";
        }

        public string GetMeasurementDescription()
        {
            return string.Format("Motor Power: {0:0.0} [W]", _settings.EnginePower);
        }

        public DynamicDataTypes ConfigurationUnitType => DynamicDataTypes.Power;

        public bool UsesPeakFactor => true;

        public bool ValidateParameters => false;

        /// <summary>
        /// On anything but OK the current settings are left unchanged.
        /// </summary>
        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            var formSettings = new SettingsForm(this, ratings, battery) {Settings = _settings};
            if (formSettings.ShowDialog() != DialogResult.OK)
                return false;
            _settings = formSettings.Settings;
            return true;
        }

        #endregion

        #region Implements ISingleMeasurementStep

        #region Public functions

        /// <summary>
        /// Every 10000 TimeMS units, this stores the slope of the loaded voltage since the last
        /// update in volts per TimeMS unit; between updates the previous slope is kept.
        /// </summary>
        private void UpdateDeltaVT(IDischargerData data)
        {
            if (data.TimeMS - _lastDeltaVT < DeltaVTUpdateInterval)
                return;
            _deltaVT = (data.VBatLoad - _lastVoltage) / (data.TimeMS - _lastDeltaVT);
            _lastVoltage = data.VBatLoad;
            _lastDeltaVT = data.TimeMS;
        }

        /// <summary>
        /// Returns the current for this sample according to the state; when a state's time is up,
        /// NextState picks the next state and returns that state's current instead.
        /// </summary>
        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
            // Without data, a fixed 5 is returned and no state changes.
            if (measuredData == null)
                return 5;

            if (_currentState == 0)
                UpdateDeltaVT(measuredData);

            ulong stateRunTime = measuredData.TimeMS - _stateStartTime;

            // A remembered voltage below 3 in magnitude counts as unset, so the live unloaded
            // voltage is used.
            double averageVoltage = Math.Abs(_lastAvgVoltage) < 3 ? measuredData.VBatUnLoad : _lastAvgVoltage;
            // Above 3 A the live unloaded voltage is used; outside state 2, after its first
            // sample, it also becomes the remembered voltage and impedance that later samples and
            // NextState rely on.
            if (measuredData.DischargeCurrent > 3)
            {
                averageVoltage = measuredData.VBatUnLoad;
                if (_currentState != 2 && stateRunTime > 0)
                {
                    _lastAvgVoltage = measuredData.VBatUnLoad;
                    _lastAvgImpedance = measuredData.Impedance;
                }
            }

            switch (_currentState)
            {
                // Entering: _currentState = 0; means we are discharging for 100 seconds
                case 0:
                    // With the default 250 W, corrected power is 248.75 W, so 12.5 V gives 19.9 A.
                    double current = _settings.CorrectedEnginePower / averageVoltage;

                    if (stateRunTime < CruiseStateDuration)
                    {
                        // Overwritten on every cruise sample, so state 2 compares against the last
                        // sample under cruise load.
                        _lowVoltage = measuredData.VBatLoad;
                        _lowCurrent = measuredData.DischargeCurrent;

                        // NaN marks that no resistance has been computed in this cycle yet.
                        _impedance = double.NaN;                // Reset calculation

                        return current;
                    }

                    return NextState(msRunTime, measuredData, current);

                // Entering: _currentState = 1; means we leave it to 0 amps for 10 seconds to let the traffic lights change;
                case 1:
                    if (stateRunTime < WaitTrafficLightDuration)
                        return 0;

                    return NextState(msRunTime, measuredData, 0);

                // Entering: _currentState = 2; means we are discharging with the measurement current for 3 seconds
                case 2:
                    // The first peak sample divides by the live unloaded voltage; later samples
                    // use averageVoltage, which the peak state does not update.
                    double current2 = stateRunTime == 0 ? _settings.CorrectedPeakPower / measuredData.VBatUnLoad : _settings.CorrectedPeakPower / averageVoltage;
                    if (stateRunTime < PeakPowerStateDuration)
                    {
                        // Resistance is (projected loaded voltage minus measured loaded voltage)
                        // divided by (current minus cruise current).
                        if (measuredData.DischargeCurrent >= _minImpedanceCalcCurrent)
                        {                                       
                            double currentDelta = measuredData.DischargeCurrent - _lowCurrent;     // Impedance <--> Large current delta wanted!
                            // The projection carries the voltage slope measured during cruise
                            // forward over the peak's run time, so steady drift is not counted as
                            // resistance.
                            double projectedLoadVoltage = _lowVoltage + _deltaVT * stateRunTime; // E.g. 3.6[V] + 0.1 * 1 = 3.7 [V]; (ms | V/ms) ==> [V]
                            double voltageDelta = projectedLoadVoltage - measuredData.VBatLoad;
                            // For example, a 0.29 V drop over 33 − 21 = 12 A gives 0.0242.
                            _impedance = voltageDelta / currentDelta;
                        }
                        else if (double.IsNaN(_impedance))
                        {
                            _impedance = 0;                     // No meaningful measurement data obtained yet, set to zero instead of NaN
                        }
                            
                            return current2;
                    }

                    return NextState(msRunTime, measuredData, current2);

                // Entering: _currentState = 3; means we are discharging at the reseting power for 7 seconds
                case 3:
                    // Default reduced peak is 250 × 1.6 × 0.75 = 300 W.
                    double current3 = _settings.CorrectedResetPeakPower / averageVoltage;

                    if (stateRunTime < RestAccelerationPowerDuration)
                        return current3;
                    return NextState(msRunTime, measuredData, current3);

                // Entering: Bulk sequence: motor power for traffic light measurements
                case 4:
                    // State 4 never calls NextState, so it holds motor power for the rest of the
                    // run.
                    return _settings.CorrectedEnginePower / averageVoltage;
            }
            // A state outside 0–4 requests zero current.
            return 0;
        }

        /// <summary>
        /// Stores a new resistance reading, chooses and persists the next state, then returns that
        /// state's first current, corrected by the remembered impedance.
        /// </summary>
        private double NextState(double msRunTime, IDischargerData data, double thisCurrent)
        {
            // A reading is saved only if it is positive and differs from the last saved value by
            // more than 0.002, so repeated near-equal readings are not stored.
            if (double.IsNaN(_impedance) == false && _impedance > 0 && Math.Abs(_impedance - _lastImpedance) > 0.002)
                SaveImpedance(_impedance);
            _impedance = 0;

            // A remembered voltage still at 0 also sends the run to state 4; otherwise states go
            // 0→1→2→3 and wrap to 0.
            if (_constantPowerTripVoltage > _lastAvgVoltage)
                _currentState = 4;
            else if (++_currentState >= 4)
                _currentState = 0;
            // Setting the start to the sample's time makes the recursive call below see
            // stateRunTime 0, and the flag makes GetRemainingRunTime answer 1000 once.
            _stateStartTime = data.TimeMS;
            _changedState = true;

            _variableStore.SetValue(CurrentStateKey, _currentState.ToString());
            _variableStore.SetValue(StateStartTimeKey, _stateStartTime.ToString());
            _variableStore.SetValue(LastImpedanceKey, _lastImpedance.ToString(CultureInfo.InvariantCulture));
            _variableStore.SetValue(LowVoltageKey, _lowVoltage.ToString(CultureInfo.InvariantCulture));
            _variableStore.SetValue(LowCurrentKey, _lowCurrent.ToString(CultureInfo.InvariantCulture));
            _variableStore.SetValue(LastAvgVoltageKey, _lastAvgVoltage.ToString(CultureInfo.InvariantCulture));
            double avgImpedance = _lastAvgImpedance;
            // Recursion stops after one level, because every state returns directly when
            // stateRunTime is 0.
            double calcCurrent = GetRequiredCurrent(msRunTime, data);
            // For a positive new current, the correction is the old current minus the new one;
            // otherwise it is that zero or negative current itself.
            double correctionCurrent = calcCurrent > 0 ? thisCurrent - calcCurrent : calcCurrent;
            double savedImpedance = avgImpedance / 1000;
            // Leaving rest (0 A) for a 32 A peak with remembered impedance 25: correction −32 ×
            // 0.025 = −0.8, giving 31.2 A.
            calcCurrent += correctionCurrent * savedImpedance;
            return calcCurrent;
        }

        /// <summary>
        /// Logs the reading and, when a save callback exists, stores it under the assembly GUID as
        /// serialized ImpedanceData with the current maximum impedance.
        /// </summary>
        private void SaveImpedance(double impedance)
        {
            _lastImpedance = impedance;

            LogLineCallback?.Invoke(MessageType.PrintableInfo, $"Measured internal resistance of: {impedance:0.000}");

            if (DataStoreCallBack == null)
                return;

            ImpedanceData resistanceTestData = new ImpedanceData
            {
                Impedance = impedance,
                MaximumImpedance = _settings.MaximumImpedance,
            };
            DataStoreCallBack.Invoke(Utils.GetAssemblyGuid(), resistanceTestData.Serialize());
        }

        /// <summary>
        /// Restores state, start time and measurement values from the variable store, so a resumed
        /// run continues in the same state.
        /// </summary>
        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack,
            MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
            LogLineCallback = logCallback;
            _currentState = GetLastSavedState();
            _stateStartTime = GetStateStartTime();
            _lastImpedance = GetLastImpedance();
            _lowVoltage = GetLowVoltage();
            _lowCurrent = GetLowCurrent();
            _lastAvgVoltage = GetLastAvgVoltage();

        }

        /// <summary>
        /// Each of these readers returns 0 when its key is missing; stored text that fails to parse
        /// makes the Parse call throw.
        /// </summary>
        private int GetLastSavedState()
        {
            string data;
            if (_variableStore.TryGetValue(CurrentStateKey, out data) == false)
                return 0;
            return int.Parse(data);
        }

        private ulong GetStateStartTime()
        {
            string data;
            if (_variableStore.TryGetValue(StateStartTimeKey, out data) == false)
                return 0;
            return ulong.Parse(data);
        }

        private double GetLastImpedance()
        {
            string data;
            if (_variableStore.TryGetValue(LastImpedanceKey, out data) == false)
                return 0;
            return double.Parse(data, CultureInfo.InvariantCulture);
        }

        private double GetLowVoltage()
        {
            string data;
            if (_variableStore.TryGetValue(LowVoltageKey, out data) == false)
                return 0;
            return double.Parse(data, CultureInfo.InvariantCulture);
        }

        private double GetLowCurrent()
        {
            string data;
            if (_variableStore.TryGetValue(LowCurrentKey, out data) == false)
                return 0;
            return double.Parse(data, CultureInfo.InvariantCulture);
        }

        private double GetLastAvgVoltage()
        {
            string data;
            if (_variableStore.TryGetValue(LastAvgVoltageKey, out data) == false)
                return 0;

            return double.Parse(data, CultureInfo.InvariantCulture);
        }

        public void SetVariableStore(IVariableStore store)
        {
            _variableStore = store;
        }

        /// <summary>
        /// Reading the flag clears it, so 1000 is returned once after each state change and 5000
        /// otherwise.
        /// </summary>
        public int GetRemainingRunTime(double msRunTime)
        {
            bool isChanged = _changedState;
            _changedState = false;
            if (isChanged)
                return 1000;
            return 5000;
        }

        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            return MeasurementAction.ContinueMeasurement;
        }

        /// <summary>
        /// This is a time-weighted mean over one cycle at nominal voltage: for 12 V and defaults,
        /// (20.73×100000 + 33.33×3000 + 25×7000 + 0×10000) / 120000 ≈ 19.57 A; the peak, 33.33 A,
        /// is the maximum.
        /// </summary>
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent,
            out double maximumCurrent, out double stepDuration)
        {
            stepDuration = 1;
            maximumCurrent = _settings.CorrectedPeakPower / parameters.NominalVoltage;
            averageCurrent = (_settings.CorrectedEnginePower / parameters.NominalVoltage) * CruiseStateDuration +
                             (_settings.CorrectedPeakPower / parameters.NominalVoltage) * PeakPowerStateDuration +
                             (_settings.CorrectedResetPeakPower / parameters.NominalVoltage) *
                             RestAccelerationPowerDuration + 0 * WaitTrafficLightDuration;
            averageCurrent = averageCurrent / (CruiseStateDuration + PeakPowerStateDuration +
                                              RestAccelerationPowerDuration + WaitTrafficLightDuration);
        }

        /// <summary>
        /// Peak and reduced-peak powers derive from EnginePower, so they scale with it.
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
        /// Data that fails to deserialize yields an empty dictionary.
        /// </summary>
        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var data = new Dictionary<string, ValidatableValue>();
            if (serializedData.Deserialize(out ImpedanceData resistanceTestData))
                resistanceTestData.AddResultDataToDictionary(ref data);
            return data;
        }

        #endregion

        #endregion

        #region temp save

        /// <summary>
        /// Spacing, in TimeMS units, between slope updates in UpdateDeltaVT.
        /// </summary>
        private const int DeltaVTUpdateInterval = 10000;
        /// <summary>
        /// Loaded-voltage slope in volts per TimeMS unit, used to project voltage during the peak.
        /// </summary>
        private double _deltaVT;
        private bool _changedState;
        double _lastVoltage;
        ulong _lastDeltaVT;
        double _lastAvgImpedance;
        #endregion
    }

    /// <summary>
    /// Load settings: motor power and peak factor, from which the three state powers are derived,
    /// plus the resistance limit used to judge readings.
    /// </summary>
    [Serializable]
    public class SingleUsabilityLoadSettings
    {
        public SingleUsabilityLoadSettings()
        {
            PeakFactor = 1.6d;
            EnginePower = 250;
            MaximumImpedance = 0.4;
        }

        public double PeakFactor { get; set; }

        public double EnginePower { get; set; }

        public double MaximumImpedance { get; set; }

        /// <summary>
        /// With defaults, these give 248.75 W, 400 W and 300 W.
        /// </summary>
        public double CorrectedEnginePower => EnginePower * 0.995;

        public double CorrectedPeakPower => EnginePower * PeakFactor;

        public double CorrectedResetPeakPower => EnginePower * (PeakFactor * 0.75);
    }
}
