/*
 * Drives a discharge step that holds the battery's loaded voltage at a set level. On each cycle
 * GetRequiredCurrent estimates the internal resistance from the drop between unloaded and loaded
 * voltage and picks the current that would bring the loaded voltage to the target, capped by a
 * power limit. GetMeasurementAction then decides whether the step ends. The two share _nReqAmps
 * and a stop countdown, which the start-current path rearms when run time is zero. Settings are
 * held in a ConstantVoltageSettings object that is replaced on reset, on XML parse or on an
 * accepted settings dialog.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Logic;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Measurements.ConstantVoltageMeasurement
{
	public class ConstantVoltageMeasurement : IMeasurementPlugin
	{
		private ConstantVoltageSettings _mySettings;
        /// <summary>
        /// Last current chosen by GetRequiredCurrent or GetInititalStartCurrent;
        /// GetMeasurementAction compares this stored value, not a measured one, with the
        /// termination current.
        /// </summary>
        private double _nReqAmps;

        private const int STOP_TIMEOUT = 20;
        private event BelnoRo.Core.Plugins.MeasurementPlugin.SaveMeaurementData DataStoreCallBack;
        private int dStopCountdown = STOP_TIMEOUT;

		#region IPlugin Members

		public string Name { get { return "Constant Voltage"; } }
		public string SettingsGUID { get { return Utils.GetAssemblyGuid(); } }

		public string Description{ get { return "Constant Voltage measurement"; } }
		public string Author { get { return "Example Labs"; } }
		public string Version { get { return Utils.GetAssemblyVersion(); } }

		#endregion

		#region IDictifyableOutput Members

		string IDictifyableOutput.GeneratorName
		{
			get { return Name; }
		}

		#endregion

		/// <summary>
		/// initializes a Constant VoltageMeasurement.
		/// </summary>
		public ConstantVoltageMeasurement()
		{
			DebugLogging = false;
			ResetSettings();
		}

		public override string ToString()
		{
			return Name;
		}

		#region IMeasurementPlugin Members
		#region settings handlers

		public bool DebugLogging{ get; set; }

		public string GetSettingsXML()
		{
            return _mySettings.Serialize();
		}

		public bool ParseSettingsXML(string settings)
		{
            return settings.Deserialize<ConstantVoltageSettings>(out _mySettings);
		}

		public void ResetSettings()
		{
			_mySettings = new ConstantVoltageSettings();
		}

		public string GetEndConditionDescription()
		{
			// An end voltage near zero means no voltage end condition, so only the duration is
			// shown.
			if (Math.Abs(_mySettings.EndVoltage) < 0.0001)
				return _mySettings.Duration.ToString();

			return Utils.Format(
				"{0:0.0} V / {1}",
				_mySettings.EndVoltage,
				_mySettings.Duration.ToString()
				);
		}

		public string GetMeasurementDescription()
		{
			return Utils.Format("{0} {1:0.00}V ({2:0}W)",
				Name,
				_mySettings.ConstantVoltage,
				_mySettings.MaxPower
				);
        }

        public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery )
		{
            // The dialog edits the current settings; they are replaced only when it returns OK.
            var form = new SettingsForm(this, ratings, battery){Settings = _mySettings};
			if (form.ShowDialog() != DialogResult.OK)
				return false;
			_mySettings = form.Settings;
			return true;
        }

        public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
        {
            if (measuredData == null)
                return 5;
            if (msRunTime == 0)
                return GetInititalStartCurrent(measuredData);

            // The power limit divides MaxPower by the unloaded voltage when the load drop exceeds
            // 5 V, else by the loaded voltage; e.g. 5 W at 24 V loaded gives about 0.208 A.
            double nAmps_LimitCurrent = measuredData.VBatUnLoad - measuredData.VBatLoad > 5
                                            ? _mySettings.MaxPower / measuredData.VBatUnLoad
                                            : _mySettings.MaxPower / measuredData.VBatLoad;

            // Example: 25 V unloaded, 24 V loaded, 0.1 A gives 10 ohms; for a 20 V target the
            // request is 0.1 + (24 - 20) / 10 = 0.5 A, which the cap then cuts to about 0.208 A.
            // With zero current but a nonzero drop the resistance is infinite and the correction
            // term is zero.
            double nResistance = (measuredData.VBatUnLoad - measuredData.VBatLoad )/ measuredData.DischargeCurrent;
            _nReqAmps = measuredData.DischargeCurrent + (measuredData.VBatLoad - _mySettings.ConstantVoltage) / nResistance;
            // An undefined resistance (no current and no drop) keeps the present current, as an
            // infinite one does.
            if (double.IsNaN(_nReqAmps))
                _nReqAmps = measuredData.DischargeCurrent;

            if (_nReqAmps > nAmps_LimitCurrent)
                _nReqAmps = nAmps_LimitCurrent;

            return _nReqAmps;
        }

        private double GetInititalStartCurrent(IDischargerData measuredData)
        {
            // A fresh start rearms the stop countdown, so low-current counts from an earlier run
            // do not carry over.
            dStopCountdown = STOP_TIMEOUT;

            if (measuredData.VBatLoad > _mySettings.ConstantVoltage)
            {
                _nReqAmps = _mySettings.MaxPower/measuredData.VBatLoad;
            }
            else
            {
                _nReqAmps = measuredData.DischargeCurrent;
            }
            return _nReqAmps;
        }

        public void InitializeMeasurementStep(BelnoRo.Core.Plugins.MeasurementPlugin.SaveMeaurementData callBack, BelnoRo.Core.Plugins.MeasurementPlugin.LogLine logCallback)
        {
            DataStoreCallBack = callBack;
        }

        public void SetVariableStore(IVariableStore store)
        {}

        public int GetRemainingRunTime(double msRunTime)
		{
			// Returns the whole configured duration in milliseconds, whatever msRunTime is.
			return (int)_mySettings.DurationTicks;
		}

        
	    public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
		{
			// nothing measured yet
            if (measuredData == null)
                return MeasurementAction.ContinueMeasurement;

            // The decrement only runs when the current is at or below the termination current.
            // Starting from 20, the step ends on the 21st such check in a row.
            if (_nReqAmps <= _mySettings.TerminationCurrent && dStopCountdown-- == 0)
            {
                    return MeasurementAction.EndOfMeasurement;
            }

            // End voltages of 0.1 V or less disable this check.
            if (_mySettings.EndVoltage > 0.1 && measuredData.VBatLoad <= _mySettings.EndVoltage)
                return MeasurementAction.EndOfMeasurement;


			if (msRunTime > _mySettings.Duration.TotalMilliseconds)
				return MeasurementAction.EndOfMeasurement;

            // A current above the termination current rearms the countdown, so a low current must
            // persist without a break to end the step.
            if (_nReqAmps > _mySettings.TerminationCurrent)
                dStopCountdown = STOP_TIMEOUT;
			return MeasurementAction.ContinueMeasurement;
		}

		public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent, out double maximumCurrent, out double stepDuration)
		{
			stepDuration = _mySettings.Duration.TotalSeconds;
			// Both outputs are a fixed estimate of nominal voltage over ten; e.g. 12 V gives 1.2
			// A.
			maximumCurrent = averageCurrent = parameters.NominalVoltage / 10.0f;
		}

		public void ScaleDown(double factor)
		{}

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
		#endregion
	}
    public class ConstantVoltageSettings
    {
        /// <summary>
        /// Defaults are one minute, a 20 V target, 5 W maximum power and 0.5 A termination current;
        /// an end voltage of zero turns the voltage end condition off.
        /// </summary>
        public ConstantVoltageSettings()
        {
            Duration = new TimeSpan(0, 1, 0);
            EndVoltage = 0.0f;
            ConstantVoltage = 20.0;
            MaxPower = 5.0;
            TerminationCurrent = 0.5;
        }

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Duration is stored in XML as whole milliseconds under the element name Duration; the
        /// cast drops any fraction of a millisecond.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Duration")]
        public long DurationTicks
        {
            get
            {
                return (long)Duration.TotalMilliseconds;
            }
            set
            {
                Duration = TimeSpan.FromMilliseconds( value );
            }
        }
        public double ConstantVoltage { get; set; }

        public double MaxPower { get; set; }

        public double EndVoltage { get; set; }

        public double TerminationCurrent { get; set; }

    }
}
