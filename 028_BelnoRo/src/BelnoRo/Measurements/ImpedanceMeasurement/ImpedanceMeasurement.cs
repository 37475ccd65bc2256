/*
 * Measures a battery's internal resistance as a two-phase discharge plugin: the host polls
 * GetRequiredCurrent for the load to apply and GetMeasurementAction for whether to go on. In the
 * first half of the step the full set current is drawn and the loaded voltage and current are
 * recorded; in the second half the current is halved and the resistance is the voltage rise
 * divided by the current drop. At the end, the result is serialized once through the callback
 * given to InitializeMeasurementStep, and GetResultData turns stored data back into a validated
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.ImpedanceMeasurement
{
    public class ImpedanceMeasurement : IMeasurementPlugin, IPlugin, IDictifyableOutput
    {
        #region private fields

        /// <summary>
        /// Replaced as a whole by ResetSettings, ParseSettingsXML and the settings form; ScaleDown
        /// edits it in place.
        /// </summary>
        private ImpedanceSettings _mySettings;
        private double _lowloadVoltage = double.MinValue;
        /// <summary>
        /// Second-phase current as a fraction of dSetValue.
        /// </summary>
        const double DLOWLOADFACTOR= 0.5;
        /// <summary>
        /// Overwritten on every first-phase call, so these hold the last high-load sample when the
        /// second phase begins.
        /// </summary>
        private double _highloadVoltage;
        /// <summary>
        /// NaN throughout the first phase; GetMeasurementAction stores a result only when this is
        /// not NaN.
        /// </summary>
        private double _impedance;
        private double _highloadCurrent;
        /// <summary>
        /// Cleared after the single store so later polls cannot save the result again.
        /// </summary>
        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

        #endregion


        #region public members
        public ImpedanceMeasurement()
        {
            DebugLogging = false;
            ResetSettings();
        }

        public override string ToString()
        {
            return Name;
        }

        public bool DebugLogging { get; set; }

        public string Name => "Measure Resistance";

        public string GetSettingsXML()
        {
            return _mySettings.Serialize();
        }

        public bool ParseSettingsXML(string settings)
        {
            return settings.Deserialize(out _mySettings);
        }

        public string SettingsGUID => Utils.GetAssemblyGuid();

        public void ResetSettings()
        {
            _mySettings = new ImpedanceSettings();
        }

        #endregion

        #region implementation of IMeasurementPlugin

        public string GetEndConditionDescription()
        {
            return _mySettings.Duration.ToString();
        }

        public string GetMeasurementDescription()
        {
            return Utils.Format("{0} {1:0.0}A", Name, _mySettings.dSetValue);
        }

        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            SettingsForm settingsForm = new SettingsForm(this, ratings, battery)
                                            {
                                                Settings = _mySettings
                                            };
            if (settingsForm.ShowDialog() != DialogResult.OK)
                return false;
            _mySettings = settingsForm.Settings;
            return true;
        }

        public int GetRemainingRunTime(double msRunTime)
        {
            // Duration is a long, so the halving is integer division: 10 s gives 5000 ms, and 11 s
            // also gives 5000 ms; msRunTime is not used.
            return (int)(_mySettings.Duration / 2) * 1000;
        }

        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
         {
             // Before any data exists, a fixed 5 A load is requested.
             if (measuredData == null) return 5.0;
             //get both voltages, subtract and divide by difference in current (low load-high load)

             double current;
             // Same integer halving as above: with a Duration of 11 the switch to the second phase
             // happens at 5000 ms, not 5500 ms.
             if (msRunTime < _mySettings.Duration / 2 * 1000)
             {
                 current = _mySettings.dSetValue;
                 _highloadVoltage= measuredData.VBatLoad;
                 _highloadCurrent= measuredData.DischargeCurrent;
                 _impedance= double.NaN;
             }
             else
             {
                 current = _mySettings.dSetValue * DLOWLOADFACTOR;
                 _lowloadVoltage = measuredData.VBatLoad;
                 var dVoltageDifference = _lowloadVoltage - _highloadVoltage;
                 var dCurrentDifference = _highloadCurrent - measuredData.DischargeCurrent;
                 // Example: 3.90 V at 5.0 A, then 3.95 V at 2.5 A, gives 0.05 / 2.5 = 0.02 ohm;
                 // equal currents make this a double division by zero, giving Infinity or NaN.
                 _impedance= dVoltageDifference/dCurrentDifference;
             }
             return current;
         }

        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
        }

        public void SetVariableStore(IVariableStore store)
        {
        }

        #region device dependant Calls

        /// <summary>
        /// Return wether the measurement is finished, or that we want freshly measured data
        /// </summary>
        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            if (measuredData == null) return MeasurementAction.ContinueMeasurement;
            // Duration is in seconds and msRunTime in milliseconds, so the step runs its full
            // duration before any result is considered.
            if (_mySettings.Duration * 1000 > msRunTime)
                return MeasurementAction.ContinueMeasurement;
            if (DataStoreCallBack == null)
                return MeasurementAction.EndOfMeasurement;
            // NaN means no second-phase sample ever reached GetRequiredCurrent, so nothing is
            // saved.
            if (double.IsNaN(_impedance))
                return MeasurementAction.EndOfMeasurement;
            var pluginData= new ImpedanceData
            {
                Impedance = _impedance,
                Settings = _mySettings
            };
            DataStoreCallBack(SettingsGUID, pluginData.Serialize());
            // Ensure that the data is stored only once
            DataStoreCallBack = null;
            return MeasurementAction.EndOfMeasurement;
        }

        #endregion

        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            stepDuration = _mySettings.Duration;
            maximumCurrent = _mySettings.dSetValue;
            // Half the time at full current and half at half current averages to 0.75 of it: 5 A
            // gives 3.75 A.
            averageCurrent = _mySettings.dSetValue * 0.75;
        }

        public void ScaleDown(double factor)
        {
            // Scales both phases, because the second-phase current is derived from dSetValue.
            _mySettings.dSetValue *= factor;
        }

        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            // Positive infinity fails the Impedance <= MaximumImpedance check, so the returned
            // values are marked as not passing.
            var pluginData = new ImpedanceData()
            {
                Impedance = double.PositiveInfinity,
                Settings = _mySettings,
            };
            var data = ObjectPool.New<MeasurementData>();
            data.PluginGuid = this.SettingsGUID;
            data.PluginData = pluginData.Serialize();
            // Goes through the serialized form, so invalid data and real data produce their
            // results the same way.
            result = this.GetResultData(data.PluginData, ReadMode.None).Values.ToArray();
            return data;
        }

        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var results = new Dictionary<string, ValidatableValue>();
            // Data that fails to deserialize yields an empty dictionary; displayMode is not
            // consulted.
            if (serializedData.Deserialize(out ImpedanceData measurement))
            {
                measurement.AddResultDataToDictionary(ref results);
            }
            return results;
        }
        #endregion

        #region IDictifyableOutput implementation

        string IDictifyableOutput.GeneratorName => Name;

        public string Description
        {
            get { return "Impedance Measurement"; }
        }

        public string Author
        {
            get { return "Northwind Instruments"; }
        }

        public string Version
        {
            get { return Utils.GetAssemblyVersion(); }
        }

        #endregion
    }
}
