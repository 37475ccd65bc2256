/*
 * Records one over-temperature episode. Construction stamps the UTC start, and each Update sample
 * raises the peak temperature and adds to the current sum and count. Store stamps the stop time
 * and passes this object, serialized, to a callback under a fixed settings GUID. GetResultData
 * turns such stored text back into one display entry keyed by a warning header.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text;

namespace BelnoRo.Logic.Data
{
	[Serializable]
	public class OverTemperatureData : IDictifyableOutput
	{
		public static string SettingsGUID => "4F77D0A4-6FB7-40D9-922E-9E81BFD7091F";

		public OverTemperatureData()
		{
			StartTime = DateTime.UtcNow;
		}

		public OverTemperatureData(GuiBatteryState state) : this()
		{
			State = state;
		}

		public GuiBatteryState State { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime StopTime { get; set; }
		public double AverageCurrentSum { get; set; }

		public uint AverageCurrentCount { get; set; }

		public double MaximumTemperature
		{
			get; set;
		}

		string IDictifyableOutput.GeneratorName => "Over Temperature";

		/// <summary>
		/// Before any Update both values are zero, giving NaN; three samples summing 6.0 give 2.0.
		/// </summary>
		public double AverageChargeCurrent => AverageCurrentSum / AverageCurrentCount;
		public TimeSpan Duration => StopTime - StartTime;

		public void Update(double temperature, double current)
		{
			// MaximumTemperature starts at 0, so readings below zero never raise it.
			MaximumTemperature = Math.Max(MaximumTemperature, temperature);
			AverageCurrentSum += current;
			AverageCurrentCount++;
		}

		public void Store(Action<string, string> callback)
		{
			if (callback == null)
				return;
			StopTime = DateTime.UtcNow;
			callback(SettingsGUID, StringExtensions.Serialize(this));
		}

		public Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
		{
			StringExtensions.Deserialize(serializedData, out OverTemperatureData result);
			var dic = new Dictionary<string, ValidatableValue>();
			// If deserialization yields null, the charge warning is chosen and the duration shows
			// as zero.
			string header = Utils.Format(result?.State == GuiBatteryState.Discharging ? Strings.DischargeTemperatureWarning : Strings.ChargeTemperatureWarning, result?.MaximumTemperature);
			dic.Add(header, new ValidatableValue(DynamicDataTypes.String, Utils.GetDurationString(result?.Duration ?? TimeSpan.Zero)));
			return dic;
		}
	}
}
