/*
 * Runs a battery discharge step at constant resistance. The current it asks for is a measured
 * voltage divided by the set resistance. The step ends when the set time passes or when the loaded
 * voltage falls to an end voltage. Every method reads one settings object, which the constructor
 * resets to defaults and which XML parsing or the settings dialog can replace. For XML, the
 * settings class stores its duration as whole milliseconds under the element name Duration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;

using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.ConstantResistanceMeasurement
{
	public class ConstantResistanceMeasurement : IMeasurementPlugin, IDictifyableOutput
	{
		public string Name { get { return ("Constant Resistance");} }
		public string SettingsGUID { get { return ( Utils.GetAssemblyGuid());} }
		public string Description { get { return ( "Constant Resistance measurement");} }
		public string Author { get { return ( "DalteVo");} }
		public string Version { get { return ( Utils.GetAssemblyVersion());} }

		private ConstantResistanceSettings _mySettings;

		private event MeasurementPlugin.SaveMeaurementData DataStoreCallBack;

		string IDictifyableOutput.GeneratorName { get { return Name; }}

		public ConstantResistanceMeasurement()
		{
			DebugLogging = false;

			ResetSettings();
		}

		#region IPlugin Members

		public override string ToString()
		{
			return (Name);
		}

		public bool DebugLogging { get; set; }

		public string GetSettingsXML()
		{
			return _mySettings.Serialize<ConstantResistanceSettings>();
		}

		public bool ParseSettingsXML(string settings)
		{
			return settings.Deserialize<ConstantResistanceSettings>(out _mySettings);
		}

		public void ResetSettings()
		{
			_mySettings = new ConstantResistanceSettings();
		}

		public void Dispose()
		{
		}

		#endregion

		#region IMeasurementPlugin Members

		public string GetEndConditionDescription()
		{
			// An end voltage within 0.0001 V of zero counts as unset, so only the duration is
			// shown; 10.5 V and one minute give "10.5 V / 00:01:00".
			if (!(Math.Abs(_mySettings.EndVoltage) < 0.0001))
			{
				return (Utils.Format("{0:0.0} V / {1}", _mySettings.EndVoltage, _mySettings.Duration.ToString()));
			}
			return (_mySettings.Duration.ToString());
		}

		public string GetMeasurementDescription()
		{
			// Invariant culture keeps the resistance free of locale separators; the default gives
			// "Constant Resistance 3Ω".
			return Utils.Format("{0} {1}Ω", Name, _mySettings.dSetValue.ToString(CultureInfo.InvariantCulture));
		}

		public bool ShowSettingsForm(IWin32Window owner, DeviceRatings ratings, IBatteryParameters battery)
		{
			SettingsForm settingsForm = new SettingsForm(this, ratings, battery)
			{
				Settings = _mySettings
			};
			// _mySettings is only reassigned from the form when the dialog closes with OK.
			if (settingsForm.ShowDialog() != DialogResult.OK)
			{
				return (false);
			}
			else
			{
				_mySettings = settingsForm.Settings;
				return (true);
			}
		}

		public double GetRequiredCurrent(double msRunTime, IDischargerData measuredData)
		{
			// When the unloaded voltage is more than 5 V above the loaded one, the unloaded
			// voltage sets the current. Otherwise the loaded voltage does. With 12 V and the
			// default 3 Ω the step asks for 4 A. Before any reading it starts at 5 A.
			if (measuredData == null)
			{
				return (5.0);
			}
			if (measuredData.VBatUnLoad - measuredData.VBatLoad > 5.0)
			{
				return (measuredData.VBatUnLoad / _mySettings.dSetValue);
			}
			else
			{
				return (measuredData.VBatLoad / _mySettings.dSetValue);
			}
		}

		public void InitializeMeasurementStep(MeasurementPlugin.SaveMeaurementData callBack, MeasurementPlugin.LogLine logCallback)
		{
			// Only the data callback is kept; the log callback is not stored.
			DataStoreCallBack = callBack;
		}

		public void SetVariableStore(IVariableStore store)
		{
			//not used
		}

		public int GetRemainingRunTime(double msRunTime)
		{
			// Returns the whole step duration in milliseconds, cast to int, whatever msRunTime is.
			return (int)(_mySettings.DurationTicks);
		}

		public MeasurementAction GetMeasurementAction(double msRunTime, IDischargerData measuredData)
		{
			if (measuredData == null)
			{
				return (MeasurementAction.ContinueMeasurement);
			}

			// The end-voltage check runs only for end voltages above 0.1 V, and it runs before the
			// time check; with default settings the step ends once msRunTime reaches 60000.
			if ((_mySettings.EndVoltage > 0.1) &&
				(measuredData.VBatLoad <= _mySettings.EndVoltage))
			{
				return (MeasurementAction.EndOfMeasurement);
			}
			if (_mySettings.Duration.TotalMilliseconds <= msRunTime)
			{
				return (MeasurementAction.EndOfMeasurement);
			}

			return (MeasurementAction.ContinueMeasurement);
		}

		public void GetAverageCurrent(IBatteryParameters parameters, out double averageCurrent,
			out double maximumCurrent, out double stepDuration)
		{
			stepDuration = _mySettings.Duration.TotalSeconds;
			// Plans with the nominal voltage, so the average and maximum currents are equal: 12 V
			// over 3 Ω gives 4 A for 60 s by default.
			maximumCurrent = averageCurrent = parameters.NominalVoltage / _mySettings.dSetValue;
		}

		public void ScaleDown(double factor)
		{
			// Dividing the resistance by factor multiplies the current by it: factor 2 turns 3 Ω
			// into 1.5 Ω.
			_mySettings.dSetValue *= 1 / factor;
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

	public class ConstantResistanceSettings
	{
		/// <summary>
		/// Defaults are one minute, 3 Ω and an end voltage of zero, which both end-condition
		/// methods treat as none.
		/// </summary>
		public ConstantResistanceSettings()
		{
			Duration = new TimeSpan(0, 1, 0);
			dSetValue = 3.0;
			EndVoltage = 0.0;
		}

		[XmlIgnore]
		public TimeSpan Duration { get; set; }

		/// <summary>
		/// XML carries the duration as this whole number of milliseconds, while the TimeSpan itself
		/// is ignored; the cast drops fractions, so 1.5 ms reads back as 1 ms.
		/// </summary>
		[XmlElement("Duration")]
		public long DurationTicks
		{
			get { return (long)Duration.TotalMilliseconds; }
			set { Duration = TimeSpan.FromMilliseconds(value); }
		}

		public double EndVoltage { get; set; }
		public double dSetValue { get; set; }
	}
}
