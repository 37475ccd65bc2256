/*
 * Runs a discharge step at constant power. GetRequiredCurrent turns the set power in watts into a
 * current setpoint by dividing it by the measured battery voltage. GetMeasurementAction ends the
 * step on an optional end voltage or on the duration. All of them read one ConstantPowerSettings
 * instance, which the constructor resets to defaults and which XML parsing, the settings form and
 * ScaleDown replace or change.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using System.Xml.Serialization;
using System.Windows.Forms;
using BelnoRo.Core.Devices;

namespace BelnoRo.Measurements.ConstantPowerMeasurement
{
    public class ConstantPowerMeasurement : IMeasurementPlugin, IPlugin, IDictifyableOutput    {
        /// <summary>
        /// Current setpoint returned while no measured data is available yet.
        /// </summary>
        private const double STARTUP_CURRENT = 5.0;
        /// <summary>
        /// Volts by which the unloaded voltage must exceed the loaded voltage before the setpoint
        /// is based on the unloaded voltage.
        /// </summary>
        private const double STARTUP_VOLTAGE_MARGIN = 5.0;
        /// <summary>
        /// EndVoltage must be above this many volts to count as set; at or below it the voltage end
        /// check is off.
        /// </summary>
        private const double EPS = 0.1;

        private ConstantPowerSettings _mySettings;

        public string Name { get { return "Constant Power"; } }

        public string SettingsGUID { get { return Utils.GetAssemblyGuid(); } }

        public string Description
        {
            get { return "Constant Power measurement"; }
        }
        public string Author { get { return "DalteVo"; } }
        public string Version { get { return Utils.GetAssemblyVersion(); } }

        string IDictifyableOutput.GeneratorName { get { return Name; } }

        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

        public ConstantPowerMeasurement()
        {
            DebugLogging = false;

            // Gives the plugin default settings before any XML is parsed or the form is shown.
            ResetSettings();
        }

        public override string ToString()
        {
            return Name;
        }

        #region -- IMeasurementPluginInterface --
        public bool DebugLogging { get; set; }
        public string GetSettingsXML()
        {
            return _mySettings.Serialize();
        }

        public bool ParseSettingsXML(string settings)
        {
            return settings.Deserialize(out _mySettings);
        }

        public void ResetSettings()
        {
            _mySettings = new ConstantPowerSettings();
        }

        public string GetEndConditionDescription()
        {
            // An end voltage of practically zero means only the duration ends the step, so only
            // the duration is shown.
            if (Math.Abs(_mySettings.EndVoltage) >= 0.0001)
            {
                return Utils.Format("{0:0.0} V / {1}", _mySettings.EndVoltage, _mySettings.Duration.ToString());
            }
            else
            {
                return _mySettings.Duration.ToString();
            }
        }

        public string GetMeasurementDescription()
        {
            return Utils.Format("{0} {1:0}W", Name, _mySettings.dSetValue);
        }

        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            SettingsForm form = new SettingsForm(this, ratings, battery);

            // The form starts from the current settings; on cancel _mySettings stays as it was and
            // false is returned.
            form.Settings = _mySettings;

            if (form.ShowDialog() != DialogResult.OK)
                return false;

            _mySettings = form.Settings;
            return true;
        }

        public double GetRequiredCurrent(double msRunTime, Core.Data.IDischargerData measuredData)
        {
            if (measuredData == null)
                return STARTUP_CURRENT;

            // this is a compensation for a special situation where the PLC isn't in REMOTE mode.
            // when PLC doesn't listen to our setpoint and we set a very high power.. the measure current will be Vbat_load.
            // this creates a huge startup current after a few seconds when it switched to REMOTE mode.
            // therefor in this special situation we use the Vbat_Unload
            if ((measuredData.VBatUnLoad - measuredData.VBatLoad) > STARTUP_VOLTAGE_MARGIN)
            {
                // Example: 200 W with 48 V unloaded and 40 V loaded differs by 8 V, above the 5 V
                // margin, so the setpoint is 200 / 48 ≈ 4.17 A instead of 200 / 40 = 5 A.
                return _mySettings.dSetValue / measuredData.VBatUnLoad;
            }
            else
            {
                // Normal case: 200 W at 12 V loaded gives about 16.7 A, so current rises as the
                // loaded voltage falls and power stays constant.
                return _mySettings.dSetValue / measuredData.VBatLoad;
            }
        }
        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
        }

        public void SetVariableStore(IVariableStore store)
        {
            // do nothing we dont support variables
        }

        public int GetRemainingRunTime(double msRunTime)
        {
            return (int)_mySettings.DurationTicks;
        }

        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            if (measuredData == null)
                return MeasurementAction.ContinueMeasurement;

            // With the default EndVoltage of 0 this check is skipped and only the duration can end
            // the step.
            if (_mySettings.EndVoltage > EPS)
            {
                if (measuredData.VBatLoad <= _mySettings.EndVoltage)
                {
                    return MeasurementAction.EndOfMeasurement;
                }
            }

            // msRunTime is compared in milliseconds with the configured duration.
            if (_mySettings.Duration.TotalMilliseconds <= msRunTime)
            {
                // Duration Expired, go to next step
                return MeasurementAction.EndOfMeasurement;
            }

            return MeasurementAction.ContinueMeasurement;
        }

        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            // Both values use the nominal voltage only: 200 W at 12 V nominal gives about 16.7 A.
            stepDuration = _mySettings.Duration.TotalSeconds;
            // maximum is just an estimation because the voltage could go lower than nominal
            maximumCurrent = averageCurrent = _mySettings.dSetValue / parameters.NominalVoltage;
        }

        public void ScaleDown(double factor)
        {
            // Changes the set power in place, so factor 0.5 turns 200 W into 100 W for later
            // setpoints and descriptions.
            _mySettings.dSetValue *= factor;
        }
        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            result = null;
            return null;
        }


        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            return null;
        }
        #endregion
    }
}
