/*
 * Drives a discharge step at one fixed current read from a settings object. The settings come from
 * GenerateSettings, the settings dialog, XML parsing or a reset, and each of these replaces the
 * whole object. Every current query reads the same _settings.ConstantCurrent, and ScaleDown
 * multiplies that value in place, so later queries see the scaled value. InitializeMeasurementStep
 * stores the data and log callbacks for the step. Each run query returns ContinueMeasurement and a
 * remaining time of 5000 ms, so the plugin itself never asks to stop. Result and invalid-data
 * queries return empty or null values.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelnoRo.Measurements.SingleWarrantyEvaluation
{
    public class SingleWarrantyEvaluation : ISingleMeasurementPlugin
    {
        #region IPlugin
        public int Priority
        {
            get
            {
                return 10;
            }
        }
        public bool DefaultVisible
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region IMeasurementPlugin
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
        public System.Drawing.Image ExampleImage
        {
            get
            {
                return Resource.Constant_Power;
            }
        }

        /// <summary>
        /// Replaces all settings with a new object that keeps only the given constant as its
        /// current. batteryParameters and peakFactor are not read; UsesPeakFactor reports false to
        /// match.
        /// </summary>
        public void GenerateSettings(IBatteryParameters batteryParameters, float constant, float peakFactor)
        {
            _settings = new SingleWarrantyEvaluationSettings
            {
                ConstantCurrent = constant,
            };
        }
        public void CalculateDischargeParameters(IBatteryParameters parameters)
        {
        }
        #endregion

        #region IDictifyableOutput
        public string Name
        {
            get
            {
                return "Warranty Evaluation";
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
                return "This constant power measurement will perform a constant power on during the discharge but at the start and the end of the discharge procedure, it will measure the internal resistance.";
            }
        }
        public string Author
        {
            get
            {
                return "Contoso Labs";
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
        #endregion

        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;
        private event MeasurementPlugin.LogLine LogLineCallback;

        /// <summary>
        /// Holds the single current value that every current query reads. Assignments replace the
        /// object, and ScaleDown is the only method that edits it in place.
        /// </summary>
        SingleWarrantyEvaluationSettings _settings = new SingleWarrantyEvaluationSettings();

        /// <summary>
        /// ResetSettings leaves the settings class default of 6.0 A in place.
        /// </summary>
        public SingleWarrantyEvaluation()
        {
            DebugLogging = false;
            ResetSettings();
        }

        public override string ToString()
        {
            return Name;
        }
        public bool DebugLogging
        {
            get;
            set;
        }

        public string GetSettingsXML()
        {
            return _settings.Serialize();
        }

        public bool ParseSettingsXML(string settings)
        {
            SingleWarrantyEvaluationSettings parsed;
            // Whatever Deserialize places in parsed becomes the active settings, and its success
            // flag is handed back to the caller.
            bool result = settings.Deserialize(out parsed);
            _settings = parsed;
            return result;
        }

        public void ResetSettings()
        {
            _settings = new SingleWarrantyEvaluationSettings();
        }

        public string GetEndConditionDescription()
        {
            return "00:00:00";
        }

        public string GetMeasurementDescription()
        {
            // With the default settings this gives "Constant Current: 6.00 [A]".
            return string.Format("Constant Current: {0:0.00} [A]", _settings.ConstantCurrent);
        }

        public DynamicDataTypes ConfigurationUnitType
        {
            get
            {
                return DynamicDataTypes.Current;
            }
        }

        public bool UsesPeakFactor
        {
            get
            {
                return false;
            }
        }

        public bool ValidateParameters
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The dialog starts from the current settings object. Any result other than OK returns
        /// false and keeps _settings as it was.
        /// </summary>
        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            var ownedForm = new SettingsForm(this, ratings, battery)
            {
                Settings = _settings
            };

            if (ownedForm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            this._settings = ownedForm.Settings;
            return true;
        }

        /// <summary>
        /// The current does not depend on time or measured data; with the defaults, 6.0 A is
        /// returned at every call.
        /// </summary>
        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {

            return this._settings.ConstantCurrent;
        }
        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
        {
            this.DataStoreCallBack = callBack;
            this.LogLineCallback = logCallback;
        }
        public void SetVariableStore(IVariableStore store)
        {
        }

        /// <summary>
        /// Always reports 5000 ms, whatever time has already run.
        /// </summary>
        public int GetRemainingRunTime(double msRunTime)
        {
            return 5 * 1000; // at least 5 seconds
        }

        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            return MeasurementAction.ContinueMeasurement;
        }

        /// <summary>
        /// Reports a one-second step whose average and maximum current both equal the set current.
        /// </summary>
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
        {
            stepDuration = 1.0;
            maximumCurrent = averageCurrent = this._settings.ConstantCurrent;
        }

        /// <summary>
        /// For example, a factor of 0.5 on 6.0 A leaves 3.0 A, and repeated calls compound.
        /// </summary>
        public void ScaleDown(double factor)
        {
            this._settings.ConstantCurrent *= factor;
        }

        public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
        {
            result = null;
            return null;
        }
        public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            return new Dictionary<string, ValidatableValue>();
        }
    }
}
