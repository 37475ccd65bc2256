/*
 * A measurement plugin for a pure delay step: it draws no current and ends once the configured
 * duration has passed. The host sets up the step with InitializeMeasurementStep and then polls
 * GetMeasurementAction with the elapsed run time and each reading. The _sendFinish flag is shared
 * between these calls. It turns "duration reached" into an end on the following non-null reading.
 * The settings live in one DelaySettings object, which is replaced by XML parsing, reset, or the
 * settings dialog.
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

namespace BelnoRo.Measurements.DelayMeasurement
{
	#region IMeasurement plugin type

	public class DelayMeasurement : IMeasurementPlugin, IDictifyableOutput
	{
		#region Constructor

		/// <summary>
		/// A new instance starts from DelaySettings defaults, which is a one-minute duration.
		/// </summary>
		public DelayMeasurement()
		{
			DebugLogging = false;
			ResetSettings();
		}

		#endregion

		#region Plugin properties

		public string Name
		{
			get { return "Delay"; }
		}

		public string SettingsGUID
		{
			get { return Utils.GetAssemblyGuid(); }
		}

		public string Description
		{
			get { return "Delay measurement"; }
		}

		public string Author
		{
			get { return "Northwind Devices"; }
		}

		public string Version
		{
			get { return Utils.GetAssemblyVersion(); }
		}

        string IDictifyableOutput.GeneratorName
        {
            get { return Name; }
        }

		#endregion

		// event for the Battery Conditioning framework to store measurement data
		private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

		// set once the duration has elapsed, so the next call finishes the step
		private bool _sendFinish = false;

		public override string ToString()
		{
			return Name;
		}

		public bool DebugLogging { get; set; }

		public string GetSettingsXML()
		{
			return _mySettings.Serialize();
		}

		/// <summary>
		/// The parsed result overwrites _mySettings through the out argument, and the return value
		/// reports whether deserialization succeeded.
		/// </summary>
		public bool ParseSettingsXML(string settings)
		{
			return settings.Deserialize(out _mySettings);
		}

		public void ResetSettings()
		{
			_mySettings = new DelaySettings();
		}

		/// <summary>
		/// Return the end description
		/// </summary>
		/// <returns>the duration</returns>
		public string GetEndConditionDescription()
		{
			return _mySettings.Duration.ToString();
		}

		public string GetMeasurementDescription()
		{
			return Name;
		}

		public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
		{
			SettingsForm delaySettingsForm = new SettingsForm(this, ratings, battery);
			delaySettingsForm.Settings = _mySettings;
			// Only an OK dialog result takes the form's Settings back and returns true.
			if (delaySettingsForm.ShowDialog() != DialogResult.OK)
				return false;
			_mySettings = delaySettingsForm.Settings;
			return true;
		}

		/// <summary>
		/// This always reports the full configured duration in milliseconds, whatever msRunTime is,
		/// so the value does not count down.
		/// </summary>
		public int GetRemainingRunTime(double msRunTime)
		{
			return (int)_mySettings.DurationTicks;
		}

		public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
		{
			// 00-mA (no current flow)
			return 0;
		}

		public void InitializeMeasurementStep(
			MeasurementPlugin.SaveMeaurementData callBack, 
			MeasurementPlugin.LogLine logCallback)
		{
			// Clearing the flag lets a reused instance run a new step from the start; the log
			// callback is not kept.
			DataStoreCallBack = callBack;
			_sendFinish = false;
		}

        public void SetVariableStore(IVariableStore store)
        {
            // NOP
        }

		public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
		{
			// A null reading keeps the step running without checking the timer or the flag.
			if (measuredData == null)
				return MeasurementAction.ContinueMeasurement;

			// Once the duration has been reached, the next call ends the step, so one more reading
			// comes in before the step ends.
			if (_sendFinish)
				return MeasurementAction.EndOfMeasurement;

			// ends when timer ticks
			if (_mySettings.Duration.TotalMilliseconds <= msRunTime)
			{
				_sendFinish = true;
				return MeasurementAction.ContinueMeasurement;
			}
			return MeasurementAction.ContinueMeasurement;
		}

		public void GetAverageCurrent(
			IBatteryParameters parameters,
			out double averageCurrent,
			out double maximumCurrent,
			out double stepDuration)
		{
			// The step lasts the configured duration, reported in seconds, and both currents are
			// zero because no load is applied.
			stepDuration = _mySettings.Duration.TotalSeconds;
			maximumCurrent = averageCurrent = 0;
		}

		public void ScaleDown(double factor)
		{
			// nothing to scale for a delay step
		}

		public IMeasurementData CreateInvalidData(out ValidatableValue[] result)
		{
			result = null;
			return null;
		}

		public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
		{
            return null; // no data to merge
		}

        #region Private fields

        private DelaySettings _mySettings;

        #endregion

    }

	#endregion
}
