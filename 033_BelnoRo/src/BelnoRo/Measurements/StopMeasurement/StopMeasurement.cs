/*
 * Implements a measurement plugin that stops a discharge after a configured number of cycles.
 * InitializeMeasurementStep raises a cycle count kept as text in the store from SetVariableStore,
 * so SetVariableStore has to be called first. GetMeasurementAction ends the discharge once that
 * count, or a per-instance call counter, reaches StopSettings.StopCount, and otherwise requests
 * the next cycle. One StopSettings object holds the limit and is swapped on reset, XML parsing or
 * an accepted dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.StopMeasurement
{
    public class StopMeasurement : IMeasurementPlugin, IDictifyableOutput
    {
        #region Implementation of IPlugin
        public string Name => "Stop If ..";

        public string SettingsGUID => Utils.GetAssemblyGuid();

        public string Description => "StopIf measurement";

        public string Author => "Fabrikam Labs";

        public string Version => Utils.GetAssemblyVersion();

        /// <summary>
        /// Get a unique name for each configured (using settings) generator
        /// </summary>
        string IDictifyableOutput.GeneratorName => Name;
        #endregion

        public override string ToString()
        {
            return Name;
        }

        public bool DebugLogging { get; set; }

        public StopMeasurement()
        {
            DebugLogging = false;
            // Runs in the constructor so _mySettings exists before any description or action reads
            // StopCount.
            ResetSettings();
        }

        #region Settings

        public string GetSettingsXML()
        {
            return _mySettings.Serialize();
        }

        public bool ParseSettingsXML(string settings)
        {
            // _mySettings is the out target, so it takes whatever Deserialize assigns; the
            // returned bool only goes back to the caller.
            return settings.Deserialize(out _mySettings);
        }

        public void ResetSettings()
        {
            _mySettings = new StopSettings();
        }
        #endregion

        #region Cycle count
        /// <summary>
        /// Store key for the cycle count, saved as decimal text.
        /// </summary>
        private static readonly string KeyCycleCount = "CycleCount";

        protected IVariableStore PersistentStore;

        protected short GetCycleCount()
        {
            string value;
            // A missing key counts as zero cycles; PersistentStore has to be set through
            // SetVariableStore before this runs.
            if (!PersistentStore.TryGetValue(KeyCycleCount, out value))
                return 0;

            return short.Parse(value);
        }

        protected void NextCycleCount()
        {
            short value = GetCycleCount();
            PersistentStore.SetValue(KeyCycleCount, (++value).ToString());
        }
        #endregion

        #region Descriptions

        public string GetEndConditionDescription()
        {
            return _mySettings.StopCount.ToString();
        }

        public string GetMeasurementDescription()
        {
            return Name;
        }
        #endregion

        #region Settings form

        /// <summary>
        /// Shows the settings <see cref="Form"/>.
        /// </summary>
        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
        {
            // The dialog starts with the current settings object; only an OK result adopts the
            // form's Settings, while any other result leaves them as they were and returns false.
            SettingsForm frm = new SettingsForm(this, ratings, battery)
                                   {
                                       Settings = _mySettings
                                   };
            if (frm.ShowDialog() != DialogResult.OK)
                return false;

            _mySettings = frm.Settings;
            return true;
        }
        #endregion

        public int GetRemainingRunTime(double msRunTime)
        {
            return 0;
        }

        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
            return 0.0;
        }

        public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack,
                                              MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;

            // Each step initialization adds one cycle before any action query. With the default
            // StopCount of 1, the first initialization stores 1, so the next GetMeasurementAction
            // call with data returns EndDischarge.
            NextCycleCount();
        }

        public void SetVariableStore(IVariableStore store)
        {
            PersistentStore = store;
        }

        /// <summary>
        /// Counts the GetMeasurementAction calls that get past the persisted check; it is held in
        /// memory only, unlike the cycle count.
        /// </summary>
        private int _loopCount;

        /// <summary>
        /// Checks the persisted cycle count first, so a run restored at or past StopCount ends at
        /// once; the in-memory _loopCount check only applies below that.
        /// </summary>
        public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
        {
            if (measuredData == null)
                return MeasurementAction.ContinueMeasurement;

            // Read cycle count from previous run (restore)
            if (GetCycleCount() >= _mySettings.StopCount)
            {
                // Send stop command
                return MeasurementAction.EndDischarge;
            }

            // Post-increment compares the old value, so with StopCount 2 the calls return
            // EndOfMeasurement twice, then EndDischarge. _loopCount is never reset, not even by ResetSettings.
            if ((_loopCount++) >= _mySettings.StopCount)
                return MeasurementAction.EndDischarge;

            // Next cycle
            return MeasurementAction.EndOfMeasurement;
        }

        #region Undocumented past version functions
        public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent,
                                      out double stepDuration)
        {
            stepDuration = 0.0;
            maximumCurrent = averageCurrent = 0.0;
        }

        public void ScaleDown(double factor)
        {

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

        #region Event Forwarding

        /// <summary>
        /// Assigned rather than added in InitializeMeasurementStep, so each step replaces the
        /// previous handler.
        /// </summary>
        private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

        #endregion

        #region ToBeCreated
        /// <summary>
        /// Replaced by ResetSettings, ParseSettingsXML and an accepted settings dialog.
        /// </summary>
        private StopSettings _mySettings;
        #endregion

    }
}
