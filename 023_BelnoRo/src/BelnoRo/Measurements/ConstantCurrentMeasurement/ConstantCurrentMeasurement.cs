using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Plugins;

using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;

using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;

namespace BelnoRo.Measurements.ConstantCurrentMeasurement
{
    /// <summary>
    /// Constant-current discharge step that runs for a set duration and ends early once the loaded
    /// voltage reaches the end voltage.
    /// </summary>
    public class ConstantCurrentMeasurement : IMeasurementPlugin, IDictifyableOutput
    {
        ConstantCurrentSettings _mySettings = new ConstantCurrentSettings();

        public ConstantCurrentMeasurement()
        {
            this.DebugLogging = false;

            ResetSettings();
        }

        /// <summary>
        /// Name of plugin for menu items and reporting
        /// </summary>
        public string Name
        {
            get { return "Constant Current"; }
        }

        /// <summary>
        /// GUID
        /// </summary>
        public string SettingsGUID
        {
            get
            {
                return Core.Utils.GetAssemblyGuid();
            }
        }

        /// <summary>
        /// Description of our plugin
        /// </summary>
        public string Description
        {
            get { return "Constant current measurement"; }
        }

        /// <summary>
        /// Author of the plugin
        /// </summary>
        public string Author
        {
            get { return "Example Works"; }
        }

        /// <summary>
        /// Version string.
        /// </summary>
        public string Version
        {
            get
            {
                return Core.Utils.GetAssemblyVersion();
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Enables or disables debug logging
        /// </summary>
        public bool DebugLogging { get; set; }

        /// <summary>
        /// Gets the XML settings serialized from the options
        /// </summary>
        /// <returns>String containing serialized XML</returns>
        public string GetSettingsXML()
        {
            return _mySettings.Serialize();
        }

        /// <summary>
        /// Parses settings from XML
        /// </summary>
        /// <param name="settings">String containing serialized XML</param>
        /// <returns>true when settings are valid, false when not</returns>
        public bool ParseSettingsXML(string settings)
        {
            // On failure the out parameter may still replace the current settings, so callers
            // should check the return value.
            return settings.Deserialize(out _mySettings);
        }

        public void ResetSettings()
        {
            _mySettings = new ConstantCurrentSettings();
        }

        /// <summary>
        /// Description of the end condition of this measurement
        /// </summary>
        /// <returns>End voltage and duration, or duration only</returns>
        public string GetEndConditionDescription()
        {
            // An end voltage below 0.0001 V in magnitude counts as unset, and only the duration is
            // shown.
            if (Math.Abs(_mySettings.EndVoltage) >= 0.0001)
            {
                return Core.Utils.Format("{0:0.0} V / {1}", _mySettings.EndVoltage, _mySettings.Duration);
            } else {
                return _mySettings.Duration.ToString();
            }

        }

        public string GetMeasurementDescription()
        {
            return Core.Utils.Format("{0} {1:0.0}A", Name, _mySettings.dSetCurrent);
        }

        public bool ShowSettingsForm(System.Windows.Forms.IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            // The dialog receives the live settings object, but the result is adopted only when
            // the dialog returns OK.
            SettingsForm f = new SettingsForm(this, ratings, battery);
            f.Settings = _mySettings;

            if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;

            _mySettings = f.Settings;

            return true;
        }

        

        /// <summary>
        /// SetCurrent in A
        /// </summary>
        /// <returns>SetCurrent in A</returns>
        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
            return _mySettings.dSetCurrent;
        }


        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;
        /// <summary>
        /// New discharge step initialize
        /// </summary>
        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
        }

        public void SetVariableStore(IVariableStore store)
        {
            
        }


        /// <summary>
        /// Gets the run time of this measurement
        /// </summary>
        /// <param name="msRunTime">Runtime</param>
        /// <returns>Configured duration in milliseconds</returns>
        public int GetRemainingRunTime(double msRunTime)
        {
            // The value does not depend on msRunTime; it is always the full configured duration in
            // milliseconds, cut to int.
            return (int)_mySettings.DurationTicks;
        }


        /// <summary>
        /// Calculates discharge action
        /// </summary>
        /// <param name="measuredData">Actual measured data, might or might not be available</param>
        /// <param name="msRunTime">Current run time</param>
        /// <returns>MeasurementAction the discharger has to take.</returns>
        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            // Without measured data nothing can be checked, including the duration limit, so the
            // step continues.
            if (measuredData == null)
                return MeasurementAction.ContinueMeasurement;

            // An end voltage of 0.1 V or less turns off the voltage check, which keeps the default
            // of 0 from ending the step at once. Values between 0.0001 and 0.1 are still shown in
            // the description but are not enforced.
            if ((_mySettings.EndVoltage > 0.1) && (measuredData.VBatLoad <= _mySettings.EndVoltage))
            {
                return MeasurementAction.EndOfMeasurement;
            }

            // Both end conditions report EndOfMeasurement, so the caller cannot tell a
            // timeout from reaching the voltage.
            if (_mySettings.Duration.TotalMilliseconds <= msRunTime)
            {
                return MeasurementAction.EndOfMeasurement;
            }


            return MeasurementAction.ContinueMeasurement;
        }

        /// <summary>
        /// Get average load current, maximum current and duration for this step
        /// </summary>
        /// <param name="parameters">Battery to discharge</param>
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            // Constant current makes average and maximum the same. The duration is given in
            // seconds here but in milliseconds elsewhere.
            stepDuration = _mySettings.Duration.TotalSeconds;
            maximumCurrent = averageCurrent = _mySettings.dSetCurrent;
        }

        /// <summary>
        /// Scale down the current by factor provided.
        /// </summary>
        /// <param name="factor"></param>
        public void ScaleDown(double factor)
        {
            // The current is changed in place and is kept in the saved settings. For example, 6 A
            // scaled by 0.5 gives 3 A, and a second call gives 1.5 A.
            _mySettings.dSetCurrent = _mySettings.dSetCurrent * factor;
        }

        /// <summary>
        /// This measurement provides no invalid dataset.
        /// </summary>
        /// <param name="result">Always null</param>
        /// <returns>Always null</returns>
        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            result = null;
            return null;
        }

        string IDictifyableOutput.GeneratorName
        {
            get { return this.Name; }
        }

        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            return null;
        }
    }
}
