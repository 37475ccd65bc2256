/*
 * Drives a constant-current battery discharge that pauses at set fractions of rated capacity to
 * measure internal resistance, and turns the stored results back into report entries.
 * GetRequiredCurrent runs a small state machine in _currentState: 0 discharges until the next
 * capacity threshold, 1 runs a 20 s pulse test, and 2 discharges to the end. The variable store is
 * used directly, so SetVariableStore must come before InitializeMeasurementStep, and
 * CalculateDischargeParameters must run first so the capacity thresholds are not zero. State and
 * trigger index are written to the store so a resumed step continues where it stopped, and each
 * finished test goes out through the save callback as ImpedanceData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using System.Linq;

namespace BelnoRo.Measurements.SingleStaticLoad
{
    public class SingleStaticLoad : ISingleMeasurementPlugin
    {
        /// <summary>
        /// Set only in InitializeMeasurementStep; SaveImpedance skips storing while it is null.
        /// </summary>
        private event BelnoRo.Core.Plugins.MeasurementPlugin.SaveMeaurementData DataStoreCallBack;
        /// <summary>
        /// Invoked through the null-conditional operator, so a missing log callback only drops the
        /// log line.
        /// </summary>
        private event BelnoRo.Core.Plugins.MeasurementPlugin.LogLine LogLineCallback;

        private SingleStaticLoadSettings _settings = new SingleStaticLoadSettings();

        //10 seconds for impedance measurement, repeated x times
        private const int ImpedanceDuration = 10;
        /// <summary>
        /// Store keys that let a resumed step restore its state and trigger index; values are
        /// integer text read back with int.Parse.
        /// </summary>
        private const string CurrentStateKey = "SSL_CurrentState";
        private const string ImpedanceIndexKey = "SSL_ImpedanceIndex";

        /// <summary>
        /// Fractions of battery capacity at which each test starts; with 10 Ah, the tests begin
        /// once Capacity_Ah reaches 1, 6.5, 7.5 and 8.5.
        /// </summary>
        internal static readonly double[] MeasurementTriggerPoints = { 0.1, 0.65, 0.75, 0.85 };

        /// <summary>
        /// Index of the next trigger point; it equals the array length once all four tests are
        /// done.
        /// </summary>
        private int _impedanceIndex;
        /// <summary>
        /// 0 means discharging toward the next trigger, 1 means a test is running and 2 means
        /// discharging after the last test; any other value makes GetRequiredCurrent return 0.
        /// </summary>
        private int _currentState;


        /// <summary>
        /// Overwritten on every call during the peak phase, so these hold the last peak-current
        /// reading when the current drops.
        /// </summary>
        private double _highVoltage = 0;
        private double _highCurrent = 0;

        /// <summary>
        /// Capacity at which state 0 starts the next test: _batteryCapacity times the current
        /// trigger point.
        /// </summary>
        private double _nextImpedanceAt = 0;

        /// <summary>
        /// TimeMS when the current test began; every phase boundary in TestInternalResistance is
        /// measured from it.
        /// </summary>
        private ulong _startTimeStamp = 0;

        /// <summary>
        /// Recomputed on every call in the low-current phase, so the value saved at 20 s comes from
        /// the last sample before then.
        /// </summary>
        private double _internalResistance = 0;
        private IVariableStore _variableStore = null;
        private double _constantCurrent;

        //The extra amount of current that is used during peak for the internal resistance measurement
        private double _impedancePeakCurrent;

        private double _batteryCapacity;

        public int Priority => 15;

        public bool DefaultVisible { get { return true; } }

        public string LocalizedName { get { return Resource.PluginName; } }

        public string LocalizedDescription { get { return Resource.PluginDescription; } }

        public Image ExampleImage { get { return Resource.Constant_Power; } }

        /// <summary>
        /// Builds fresh settings, with rated impedance divided by 1000, so a rating of 40 gives a
        /// limit of 0.04.
        /// </summary>
        public void GenerateSettings(IBatteryParameters batteryParameters, float constant, float peakFactor)
        {
            _settings = new SingleStaticLoadSettings
            {
                ConstantCurrent = constant,
                PeakFactor = peakFactor,
                MaximumImpedance = batteryParameters.RatedImpedance / 1000f
            };
        }

        /// <summary>
        /// Copies settings into the working fields used during discharge, so later setting changes
        /// such as ScaleDown take effect only when this runs again.
        /// </summary>
        public void CalculateDischargeParameters(IBatteryParameters parameters)
        {
            _constantCurrent = _settings.ConstantCurrent;
            _impedancePeakCurrent = _settings.ConstantCurrent * _settings.PeakFactor;
            // For example, 37 Wh at 3.7 V gives 10 Ah; otherwise the rated capacity is used as is.
            _batteryCapacity = parameters.BatteryRatedInEnergy ? parameters.RatedEnergy / parameters.NominalVoltage : parameters.RatedCapicity;
        }

        #region ISingleMeasurementPlugin Members

        public string Name { get { return "Constant Current with Resistance"; } }

        public string SettingsGUID { get { return Utils.GetAssemblyGuid(); } }

        public string Description { get { return "This constant power measurement will perform a constant power on during the discharge but at the start and the end of the discharge procedure, it will measure the internal resistance."; } }

        public string Author { get { return "Sample Works"; } }

        public string Version { get { return Utils.GetAssemblyVersion(); } }

        string IDictifyableOutput.GeneratorName => Name;

        //Removes the level of indirection, so we do not have to expose our internal settings class
        public string GetSettingsXML()
        {
            return BelnoRo.Core.GUI.Extensions.StringExtensions.Serialize(_settings);
        }

        public bool ParseSettingsXML(string settings)
        {
            return BelnoRo.Core.GUI.Extensions.StringExtensions.Deserialize(settings, out _settings);
        }

        public override string ToString()
        {
            return Name;
        }

        public bool DebugLogging { get; set; }

        public void ResetSettings()
        {
            _settings = new SingleStaticLoadSettings();
        }

        public string GetEndConditionDescription()
        {
            //Endcondition is always 00:00:00
            return "00:00:00";
        }

        public string GetMeasurementDescription()
        {
            return string.Format("Constant Load: {0:0.0} [A]", _settings.ConstantCurrent);
        }

        public DynamicDataTypes ConfigurationUnitType
        {
            get { return DynamicDataTypes.Current; }
        }

        public bool UsesPeakFactor
        {
            get { return true; }
        }

        public bool ValidateParameters
        {
            get { return true; }
        }

        /// <summary>
        /// On any dialog result other than OK, the previous settings stay in place and false is
        /// returned.
        /// </summary>
        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            SettingsForm settingsForm = new SettingsForm(this, ratings, battery) {Settings = _settings};

            if(settingsForm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            _settings = settingsForm.Settings;
            return true;
        }

        #endregion

        public SingleStaticLoad()
        {
            ResetSettings();
        }

        // We need more accuracy to track deltaV/T
        private const int DeltaVTUpdateInterval = 10000;
        /// <summary>
        /// TimeMS of the last slope update; UpdateDeltaVT uses it to limit updates to one per
        /// DeltaVTUpdateInterval.
        /// </summary>
        private ulong _lastDeltaVT = 0;

        private double _lastVoltage;
        private double _deltaVT;

        /// <summary>
        /// Tracks the load voltage slope per TimeMS unit, which the resistance calculation uses to
        /// remove drift. Calls less than DeltaVTUpdateInterval after the previous update leave the
        /// slope unchanged; for example, a drop from 3.70 to 3.69 over 10000 gives -0.000001.
        /// </summary>
        private void UpdateDeltaVT(IDischargerData data)
        {
            if (data.TimeMS - _lastDeltaVT < DeltaVTUpdateInterval)
            {
                return;
            }

            _deltaVT = (data.VBatLoad - _lastVoltage) / (data.TimeMS - _lastDeltaVT);

            _lastVoltage = data.VBatLoad;
            _lastDeltaVT = data.TimeMS;
        }

        /// <summary>
        /// Chooses the current for this tick from _currentState; without measured data it asks for
        /// a fixed 5.
        /// </summary>
        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
             if(measuredData == null)
            {
                return 5;
            }

            // The slope is updated only in state 0, so it reflects the constant-current discharge
            // and not the pulse test.
            if(_currentState == 0)
            {
                UpdateDeltaVT(measuredData);
            }

            switch(_currentState)
            {
                case 0:
                    //Discharge until we have to do the measurement
                    if(measuredData.Capacity_Ah >= _nextImpedanceAt)
                    {
                        return StartInternalResistanceTest(msRunTime, measuredData);
                    }
                    return _constantCurrent;
                case 1:
                    return TestInternalResistance(msRunTime, measuredData);
                case 2:
                    //Back to normal discharge parameters
                    return _constantCurrent;
            }

            return 0;
        }

        /// <summary>
        /// Records the test start, moves to state 1 and re-enters GetRequiredCurrent, so this same
        /// tick already returns the pulse current.
        /// </summary>
        private double StartInternalResistanceTest(double msRunTime, IDischargerData data)
        {
            _startTimeStamp = data.TimeMS;
            _currentState++;
            return GetRequiredCurrent(msRunTime, data);
        }     

        /// <summary>
        /// One test has three windows measured from _startTimeStamp: up to ImpedanceDuration
        /// seconds at the pulse current, then up to 20 s at a quarter of it, then saving and
        /// advancing. Resistance is the voltage rise between the last peak sample and the
        /// low-current sample, less deltaVT times elapsed time, over the current drop; for example,
        /// 3.60 V at 12.6 A and 3.70 V at 3.15 A with no drift give 0.10 / 9.45 ≈ 0.0106.
        /// </summary>
        private double TestInternalResistance(double msRunTime, IDischargerData data)
        {
            if(data.TimeMS - _startTimeStamp > (ulong)Utils.MillisecFromSeconds(20))
            {
                SaveImpedance(_internalResistance);
                // The measured resistance is a result, so it is logged for the report.
                LogLineCallback?.Invoke(MessageType.PrintableInfo, Utils.Format(Resource.FinishedInternalResistance, _impedancePeakCurrent, _internalResistance, _settings.MaximumImpedance));
                // After the fourth test the index equals the array length, and the state becomes
                // 2.
                if (++_impedanceIndex < MeasurementTriggerPoints.Length)
                {
                    _currentState = 0;
                    _nextImpedanceAt = _batteryCapacity * MeasurementTriggerPoints[_impedanceIndex];
                }
                else
                {
                    //This is the last impedance measurement, go to the last part of the discharge
                    _currentState++;
                }
                // Persisting at once lets a resumed step skip a test that already finished.
                _variableStore.SetValue(ImpedanceIndexKey, _impedanceIndex.ToString());
                _variableStore.SetValue(CurrentStateKey, _currentState.ToString());
                // Returns the current for the new state on this same tick; if capacity is already
                // past the next trigger, that test starts immediately.
                return GetRequiredCurrent(msRunTime, data);
            }

            //Small period at the end to calculate deltaU because of capacitor, this prevents us from using the high current values
            if(data.TimeMS - _startTimeStamp > (ulong)Utils.MillisecFromSeconds(ImpedanceDuration))
            {
                //Use deltaV from beginning and end to calculate the load w & w/o VDrop over the cable
                _internalResistance = (data.VBatLoad - (_highVoltage + _deltaVT * (data.TimeMS - _startTimeStamp))) / (_highCurrent - data.DischargeCurrent);

                // Dropping to a quarter of the pulse current, 3.15 with a 12.6 pulse, creates the
                // current step the resistance is computed from.
                return _impedancePeakCurrent / 4;
            }

            //Uses the last loadvoltage with high current
            _highVoltage = data.VBatLoad;
            _highCurrent = data.DischargeCurrent;
            return _impedancePeakCurrent;
        }

        /// <summary>
        /// Passes the serialized result, keyed by the assembly GUID, in the form GetResultData
        /// deserializes.
        /// </summary>
        private void SaveImpedance(double impedance)
        {
            if(DataStoreCallBack == null)
            {
                return;
            }

            var data = new ImpedanceData
            {
                Impedance = impedance,
                MaximumImpedance = _settings.MaximumImpedance
            };

            DataStoreCallBack(Utils.GetAssemblyGuid(), data.Serialize());
        }

        /// <summary>
        /// Missing store keys fall back to 0. The next threshold is recomputed only while triggers
        /// remain; otherwise _nextImpedanceAt keeps its current value.
        /// </summary>
        public void InitializeMeasurementStep(BelnoRo.Core.Plugins.MeasurementPlugin.SaveMeaurementData callBack, BelnoRo.Core.Plugins.MeasurementPlugin.LogLine logCallback)
        {
            _currentState = GetLastSavedState();
            _impedanceIndex = GetImpedanceIndex();
            if (_impedanceIndex < MeasurementTriggerPoints.Length)
            {
                _nextImpedanceAt = _batteryCapacity * MeasurementTriggerPoints[_impedanceIndex];
            }
            
            DataStoreCallBack = callBack;
            LogLineCallback = logCallback;
        }

        /// <summary>
        /// A missing key means a fresh start in state 0, and a stored value that is not an integer
        /// makes int.Parse throw.
        /// </summary>
        public int GetLastSavedState()
        {
            string value;
            if(!_variableStore.TryGetValue(CurrentStateKey, out value))
            {
                return 0;
            }

            return int.Parse(value);
        }

        /// <summary>
        /// Same fallback and parsing rules as GetLastSavedState, applied to the trigger index.
        /// </summary>
        public int GetImpedanceIndex()
        {
            string value;
            if (!_variableStore.TryGetValue(ImpedanceIndexKey, out value))
            {
                return 0;
            }

            return int.Parse(value);
        }

        public void SetVariableStore(IVariableStore store)
        {
            _variableStore = store;
        }

        //Time until the next Current/Load setting update
        public int GetRemainingRunTime(double msRunTime)
        {
            // States 1 and 3 poll every 1000 ms and all others every 5000 ms, so a test's 10 s and
            // 20 s boundaries are crossed within a second.
            if(_currentState == 1 || _currentState == 3)
            {
                //Only wait 1 seconds, otherwise the impedance is not correct
                return 1000;
            }

            return 5000;
        }

        /// <summary>
        /// Persists state and index on every poll and never ends the step itself.
        /// </summary>
        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            _variableStore.SetValue(CurrentStateKey, _currentState.ToString());
            _variableStore.SetValue(ImpedanceIndexKey, _impedanceIndex.ToString());
            return MeasurementAction.ContinueMeasurement;
        }

        /// <summary>
        /// Reports the settings rather than the working fields; with the defaults that is 7 average
        /// and 12.6 maximum over a step duration of 1.
        /// </summary>
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            stepDuration = 1;
            //Peak factor but not within spec...
            maximumCurrent = _settings.ConstantCurrent * _settings.PeakFactor;
            averageCurrent = _settings.ConstantCurrent;
        }

        /// <summary>
        /// Scales only the stored setting; the working _constantCurrent follows only after
        /// CalculateDischargeParameters runs again.
        /// </summary>
        public void ScaleDown(double factor)
        {
            _settings.ConstantCurrent *= factor;
        }

        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            result = null;
            return null;
        }

        #region IDictifyableOutput Members

        /// <summary>
        /// Rebuilds the report entries from one serialized ImpedanceData; if deserialization fails,
        /// the dictionary comes back empty.
        /// </summary>
        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var results = new Dictionary<string, ValidatableValue>();

            ImpedanceData deserializedData; 
            if(serializedData.Deserialize(out deserializedData))
            {
                deserializedData.AddResultDataToDictionary(ref results);

            }

            return results;
        }

        #endregion
    }
}
