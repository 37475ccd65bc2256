/*
 * Defines the settings model and settings page for a battery-monitoring plugin, plus two enums and
 * the resource keys its labels use. SettingsUI is built around an existing BQ27000_Settings
 * instance and hands that same object to its base as SelectedObject. Edits made there change the
 * instance that GetCurrentXML later serialises. BQ27000_Settings holds seven boolean print
 * switches, each tagged with localized category, name and description keys from ResourceStrings,
 * and round-trips itself to and from XML through the Serialize and Deserialize extensions.
 */
using System;
using BelnoRo.Core.UISupport;
using BelnoRo.BMS.TI_BQ27000;
using BelnoRo.Text.Localization;
using BelnoRo.Core.GUI.Extensions;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace BelnoRo.BMS.TI_BQ27000
{
    /// <summary>
    /// Members take the implicit values 0 through 3 in declaration order, so inserting or
    /// reordering them changes the numbers behind any stored value.
    /// </summary>
    internal enum DynamicIdentifier
    {
        Voltage,
        Current,
        Temperature,
        Remaining
    }

    /// <summary>
    /// The configuration UI to be shown for this plug in.
    /// </summary>
    public class SettingsUI : ISettingsUI
    {
        private readonly string _nodeName;
        private readonly BQ27000_Settings _settings;

        /// <summary>
        /// The settings object is not copied, so _settings and SelectedObject refer to one
        /// instance. Passing null would make GetCurrentXML throw a NullReferenceException.
        /// </summary>
        public SettingsUI(string nodeName, BQ27000_Settings settings)
        {
            _nodeName = nodeName;
            _settings = settings;
            SelectedObject = settings;
        }

        /// <summary>
        /// Selected, UnSelected and Finished do nothing, because every edit already lands directly
        /// in the shared settings object and needs no extra step.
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
        /// Returns the name given at construction, unchanged for the life of the object.
        /// </summary>
        public override string NodeName
        {
            get { return _nodeName; }
        }

        /// <summary>
        /// Serialises at call time, so the XML reflects whatever edits were made through
        /// SelectedObject up to this moment.
        /// </summary>
        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }
    }

    /// <summary>
    /// Defines the settings that will be shown in the property grid.
    /// </summary>
    [Serializable()]
    public class BQ27000_Settings
    {
        /// <summary>
        /// Every switch defaults to true, so a newly constructed instance prints every item until a
        /// switch is turned off.
        /// </summary>
        private bool _printFlagsRegister1 = true;
        private bool _printNAC = true;
        private bool _printVoltage = true;
        private bool _printRSOC = true;
        private bool _printAI = true;
        private bool _printCYCT = true;
        private bool _printTEMP = true;

        #region Print Settings

        /// <summary>
        /// All seven properties share this attribute pattern. The category key is common to all of
        /// them, while the name and description keys differ per property and are resolved under
        /// ResourceStrings.ResourcePath. Editing goes through the BooleanCheckBox editor, and
        /// display goes through YesNoBooleanTypeConverter.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintFlagsRegister,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintFlagsRegister,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFlagsRegister1
        {
            get { return _printFlagsRegister1; }
            set { _printFlagsRegister1 = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintNAC,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintNAC,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintNAC
        {
            get { return _printNAC; }
            set { _printNAC = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintVoltage,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintVoltage,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage
        {
            get { return _printVoltage; }
            set { _printVoltage = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintRSOC,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintRSOC,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRSOC
        {
            get { return _printRSOC; }
            set { _printRSOC = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintAI,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintAI,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAI
        {
            get { return _printAI; }
            set { _printAI = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintCYCT,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintCYCT,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCYCT
        {
            get { return _printCYCT; }
            set { _printCYCT = value; }
        }

        [LocalizedCategory(ResourceStrings.CategoryPrintSettings,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDisplayName(ResourceStrings.NamePrintTemp,
            ResourceStrings.ResourcePath, false)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintTemp,
            ResourceStrings.ResourcePath, false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTEMP
        {
            get { return _printTEMP; }
            set { _printTEMP = value; }
        }

        #endregion

        /// <summary>
        /// Delegates to the Serialize extension on this instance, so the XML layout is whatever
        /// that extension produces for the public read-write properties.
        /// </summary>
        public String GetXML()
        {
            return
                this.Serialize();
        }

        /// <summary>
        /// Returns null when Deserialize reports failure rather than throwing, so callers must
        /// check for null before using the result.
        /// </summary>
        public static BQ27000_Settings ParseXML(String xml)
        {
            BQ27000_Settings settings;
            if (xml.Deserialize<BQ27000_Settings>(out settings))
                return settings;
            return null;
        }
    }

    /// <summary>
    /// The REMAINING and INITIAL reporting mode registers
    /// </summary>
    [Flags]
    public enum Flags
    {
        /// <summary>
        /// Each member occupies a single bit, so several can be set at once. For example, Charging
        /// combined with CapacityInaccurate is 0x80 | 0x10 = 0x90. Test a bit with a mask such as
        /// (value &amp; Flags.Charging) != 0.
        /// </summary>
        EndOfDischargeFinal = 1,
        EndOfDischargeVoltage = 2,
        ValidDischargeFlag = 4,
        CalibrationInProgress = 8,
        CapacityInaccurate = 0x10,
        LiIonTaperCurrent = 0x20,
        NoActivity = 0x40,
        Charging = 0x80
    }

    /// <summary>
    /// Represents all of the string resources used by the plugin, but not in the resource file.
    /// </summary>
    static class ResourceStrings
    {
        /// <summary>
        /// Base name under which the localized attributes look up every key below. Each key must
        /// match its resource entry exactly, including the mixed lower- and upper-case first
        /// letters.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.TI_BQ27000.Resource";

        /// <summary>
        /// These are const because attribute arguments must be compile-time constants. Their values
        /// are therefore baked into the attribute metadata wherever they are used.
        /// </summary>
        public const string CategoryPrintSettings = "catPrintSettings";

        public const string NamePrintFlagsRegister = "namePrintFlagsRegister";
        public const string DescriptionPrintFlagsRegister = "descPrintFlagsRegister1";

        public const string NamePrintNAC = "namePrintNAC";
        public const string DescriptionPrintNAC = "descPrintNAC";

        public const string NamePrintVoltage = "NamePrintVoltage";
        public const string DescriptionPrintVoltage = "DescriptionPrintVoltage";

        public const string NamePrintRSOC = "NamePrintRSOC";
        public const string DescriptionPrintRSOC = "DescriptionPrintRSOC";

        public const string NamePrintAI = "NamePrintAI";
        public const string DescriptionPrintAI = "DescriptionPrintAI";

        public const string NamePrintCYCT = "NamePrintCYCT";
        public const string DescriptionPrintCYCT = "DescriptionPrintCYCT";

        public const string NamePrintTemp = "NamePrintTemp";
        public const string DescriptionPrintTemp = "DescriptionPrintTemp";
    }
}
