using System;
using System.ComponentModel;
using System.Drawing.Design;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.PrilaLix
{
	/// <summary>
	/// Print options of the PrilaLix read-out, kept as XML through GetXML and ParseXML; every value
	/// is printed until the operator clears it in the grid.
	/// </summary>
	[Serializable]
	public class PrilaLix_Settings
	{
		private bool _printVoltage = true;
		private bool _printNAC = true;
		private bool _printRSOC = true;
		private bool _printAI = true;
		private bool _printCYCT = true;
		private bool _printTEMP = true;

		#region Print Settings

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintVoltage, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintVoltage, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintVoltage
		{
			get { return _printVoltage; }
			set { _printVoltage = value; }
		}

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintNAC, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintNAC, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintNAC
		{
			get { return _printNAC; }
			set { _printNAC = value; }
		}

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintRSOC, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintRSOC, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintRSOC
		{
			get { return _printRSOC; }
			set { _printRSOC = value; }
		}

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintAI, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintAI, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintAI
		{
			get { return _printAI; }
			set { _printAI = value; }
		}

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintCYCT, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintCYCT, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintCYCT
		{
			get { return _printCYCT; }
			set { _printCYCT = value; }
		}

		[LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NamePrintTemp, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescriptionPrintTemp, ResourceStrings.ResourcePath)]
		[Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(YesNoBooleanTypeConverter))]
		public bool PrintTEMP
		{
			get { return _printTEMP; }
			set { _printTEMP = value; }
		}

		#endregion

		public string GetXML()
		{
			return this.Serialize();
		}

		/// <summary>
		/// Null when the XML cannot be deserialized, so the plugin keeps its current settings.
		/// </summary>
		public static PrilaLix_Settings ParseXML(string xml)
		{
			PrilaLix_Settings settings;
			if (xml.Deserialize(out settings))
				return settings;
			return null;
		}
	}
}
