/*
 * Holds the plugin's print options as boolean flags and exposes them for editing in a settings UI.
 * Settings keeps one private field per flag behind a public property. Each property's attributes
 * supply a localized category, display name and description from the BelnoRo.BMS.EvvaVex.Resource
 * resources, plus a check-box editor and a yes/no type converter. Settings turns itself into a
 * string with GetXML and is rebuilt with ParseXML, which yields null when the string cannot be
 * deserialized. SettingsUI wraps one Settings instance, shows it as its selected object under a
 * fixed node name, and returns that instance's serialized form on request.
 */
using System.ComponentModel;
using System.Drawing.Design;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.EvvaVex
{
	/// <summary>
	/// A new instance has six of its fifteen flags on (temperature, voltage, absolute state of
	/// charge, remaining capacity, full charged capacity and cycle count) and the other nine off.
	/// </summary>
	[System.Serializable]
	public class Settings
	{
		#region Fields
		/// <summary>
		/// Fields without an initializer take the bool default of false; only the ones given true
		/// below start enabled.
		/// </summary>
		private bool _printBatteryMode;
		private bool _printMinutesTillFull;
		private bool _printMinutesTillEmpty;
		/// <summary>
		/// Enabled by default, as are voltage, absolute state of charge, remaining capacity, full
		/// charged capacity and cycle count.
		/// </summary>
		private bool _printTemperature = true;
		private bool _printStatus;
		private bool _printVoltage = true;
		private bool _printCurrent;
		private bool _printAverageCurrent;
		private bool _printAbsoluteStateOfCharge = true;
		private bool _printRemainingCapacity = true;
		private bool _printFullChargedCapacity = true;
		private bool _printRuntimeTillEmpty;
		private bool _printAverageRuntimeTillEmpty;
		private bool _printAverageTimeToFull;
		private bool _printCycleCount = true;

		#endregion


		#region Print Settings


		/// <summary>
		/// Every print property carries this same five-attribute set and differs only in its
		/// resource keys. The keys are looked up in the BelnoRo.BMS.EvvaVex.Resource resources, the
		/// value is edited with the check-box editor, and the yes/no converter turns the value into
		/// text.
		/// </summary>
		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintBatteryMode", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintBatteryMode", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintBatteryMode
		{
			// Plain get and set with no validation or change notification, so any bool is accepted
			// as is; the same holds for every print property below.
			get { return _printBatteryMode; }
			set { _printBatteryMode = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintMinutesTillFull", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintMinutesTillFull", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintMinutesTillFull
		{
			get { return _printMinutesTillFull; }
			set { _printMinutesTillFull = value; }
		}
		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintMinutesTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("namePrintMinutesTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintMinutesTillEmpty
		{
			get { return _printMinutesTillEmpty; }
			set { _printMinutesTillEmpty = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintTemperature", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintTemperature", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintTemperature
		{
			get { return _printTemperature; }
			set { _printTemperature = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintStatus", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintStatus", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintStatus
		{
			get { return _printStatus; }
			set { _printStatus = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintVoltage", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintVoltage", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintVoltage
		{
			get { return _printVoltage; }
			set { _printVoltage = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintCurrent", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintCurrent", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintCurrent
		{
			get { return _printCurrent; }
			set { _printCurrent = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintAverageCurrent", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintAverageCurrent", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintAverageCurrent
		{
			get { return _printAverageCurrent; }
			set { _printAverageCurrent = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintAbsoluteStateOfCharge", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintAbsoluteStateOfCharge", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintAbsoluteStateOfCharge
		{
			get { return _printAbsoluteStateOfCharge; }
			set { _printAbsoluteStateOfCharge = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintRemainingCapacity", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintRemainingCapacity", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintRemainingCapacity
		{
			get { return _printRemainingCapacity; }
			set { _printRemainingCapacity = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintFullChargedCapacity", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintFullChargedCapacity", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintFullChargedCapacity
		{
			get { return _printFullChargedCapacity; }
			set { _printFullChargedCapacity = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintRuntimeTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintRuntimeTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintRuntimeTillEmpty
		{
			get { return _printRuntimeTillEmpty; }
			set { _printRuntimeTillEmpty = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintAverageRuntimeTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintAverageRuntimeTillEmpty", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintAverageRuntimeTillEmpty
		{
			get { return _printAverageRuntimeTillEmpty; }
			set { _printAverageRuntimeTillEmpty = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintAverageTimeToFull", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintAverageTimeToFull", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintAverageTimeToFull
		{
			get { return _printAverageTimeToFull; }
			set { _printAverageTimeToFull = value; }
		}

		[LocalizedCategory("catPrintSettings", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDisplayName("namePrintCycleCount", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[LocalizedDescription("descPrintCycleCount", "BelnoRo.BMS.EvvaVex.Resource", false)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintCycleCount
		{
			get { return _printCycleCount; }
			set { _printCycleCount = value; }
		}
		#endregion Print Settings

		#region Serialization
		/// <summary>
		/// Returns the string that StringExtensions.Serialize produces for this instance in its
		/// current state; the flags are read at call time, not cached.
		/// </summary>
		public string GetXML()
		{
			return StringExtensions.Serialize(this);
		}
		/// <summary>
		/// Inverse of GetXML. Callers must be ready for null, which is returned whenever
		/// StringExtensions.Deserialize returns false.
		/// </summary>
		public static Settings ParseXML(string xml)
		{
			// Filled through the out parameter; its value is only used when Deserialize reports
			// success.
			Settings ret;
			if (StringExtensions.Deserialize<Settings>(xml, out ret))
				return ret;
			else
				return null;
		}
		#endregion
	}
	/// <summary>
	/// Settings page that presents a single Settings object. Its lifecycle hooks do nothing, so it
	/// only displays that object and reports it as a string.
	/// </summary>
	public class SettingsUI : ISettingsUI
	{
		private readonly string _nodeName;
		private readonly Settings _settings;

		/// <summary>
		/// The settings argument is not checked. A null here is stored as is and makes
		/// GetCurrentXML throw a NullReferenceException, which matters when a ParseXML result is
		/// passed straight in.
		/// </summary>
		public SettingsUI(string nodeName, Settings settings)
		{
			_nodeName = nodeName;
			_settings = settings;
			// The same instance is stored in _settings and assigned to SelectedObject, so
			// GetCurrentXML serializes that object as it stands when called, not a copy made here.
			SelectedObject = settings;
		}

		/// <summary>
		/// Selection, deselection and completion need no action; no state is saved or reset on any
		/// of these calls.
		/// </summary>
		public override void Selected()
		{
		}

		public override void UnSelected()
		{
		}

		public override void Finished()
		{
		}

		/// <summary>
		/// Set once in the constructor; the readonly field keeps the name fixed for the life of
		/// this object.
		/// </summary>
		public override string NodeName
		{
			get { return _nodeName; }
		}

		/// <summary>
		/// Calls Settings.GetXML on the wrapped instance each time, so repeated calls reflect any
		/// flag changes made in between.
		/// </summary>
		public override string GetCurrentXML()
		{
			return _settings.GetXML();
		}
	}
}
