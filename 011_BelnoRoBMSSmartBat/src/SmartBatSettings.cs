/*
 * Holds fifteen yes/no options, each backed by a private field with a default value and a public
 * property. Each property is labelled for an editor with a localized category, name and
 * description. The attribute keys are looked up under ResourceStrings.ResourcePath, each value is
 * edited with a check box, and it is shown as yes or no. GetXML turns the whole object into XML
 * text, and ParseXML rebuilds an object from such text, returning null when that fails. SettingsUI
 * uses GetXML to hand the host the current state.
 */
using BelnoRo.Text.Localization;
using BelnoRo.Core.GUI.Extensions;
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace BelnoRo.BMS.SmartBat
{
    [Serializable]
    public class SmartBatSettings
    {
        /// <summary>
        /// Starts false. Every option gets its default from a field initializer, so new
        /// SmartBatSettings() already holds all fifteen defaults without further setup.
        /// </summary>
        private bool _printBatteryMode = false;
        /// <summary>
        /// Each localized attribute takes a literal key plus ResourceStrings.ResourcePath. The
        /// literal must match a key in that resource, not the name of a constant in
        /// ResourceStrings.
        /// </summary>
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintBatteryMode", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintBatteryMode", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintBatteryMode
        {
            get { return _printBatteryMode; }
            set { _printBatteryMode = value; }
        }

        /// <summary>
        /// Starts false, like the other time-till-full and time-till-empty options.
        /// </summary>
        private bool _printMinutesTillFull = false;
        /// <summary>
        /// The Editor attribute replaces the default bool editor with BooleanCheckBox, so this
        /// value is toggled with a check box.
        /// </summary>
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintMinutesTillFull", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintMinutesTillFull", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintMinutesTillFull
        {
            get { return _printMinutesTillFull; }
            set { _printMinutesTillFull = value; }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _printMinutesTillEmpty = false;
        /// <summary>
        /// This option's description attribute passes a literal key of its own, so it does not
        /// follow from the constants in ResourceStrings.
        /// </summary>
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintMinutesTillEmpty", ResourceStrings.ResourcePath)]
        [LocalizedDescription("namePrintMinutesTillEmpty", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintMinutesTillEmpty
        {
            get { return _printMinutesTillEmpty; }
            set { _printMinutesTillEmpty = value; }
        }

        /// <summary>
        /// Starts true. It is one of six options that start on: temperature, voltage, absolute
        /// state of charge, remaining capacity, full charged capacity and cycle count.
        /// </summary>
        private bool _printTemperature = true;
        /// <summary>
        /// YesNoBooleanTypeConverter changes only how the value is shown and parsed as text; the
        /// stored value stays a plain bool.
        /// </summary>
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintTemperature", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintTemperature", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature
        {
            get { return _printTemperature; }
            set { _printTemperature = value; }
        }

        /// <summary>
        /// Starts false, so status is off in a new settings object.
        /// </summary>
        private bool _printStatus = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintStatus", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintStatus", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintStatus
        {
            get { return _printStatus; }
            set { _printStatus = value; }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _printVoltage = true;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintVoltage", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintVoltage", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage
        {
            get { return _printVoltage; }
            set { _printVoltage = value; }
        }

        /// <summary>
        /// Starts false; the average current option below starts false as well.
        /// </summary>
        private bool _printCurrent = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintCurrent", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintCurrent", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent
        {
            get { return _printCurrent; }
            set { _printCurrent = value; }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _printAverageCurrent = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintAverageCurrent", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintAverageCurrent", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageCurrent
        {
            get { return _printAverageCurrent; }
            set { _printAverageCurrent = value; }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _printAbsoluteStateOfCharge = true;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintAbsoluteStateOfCharge", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintAbsoluteStateOfCharge", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAbsoluteStateOfCharge
        {
            get { return _printAbsoluteStateOfCharge; }
            set { _printAbsoluteStateOfCharge = value; }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _printRemainingCapacity = true;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintRemainingCapacity", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintRemainingCapacity", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRemainingCapacity
        {
            get { return _printRemainingCapacity; }
            set { _printRemainingCapacity = value; }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _printFullChargedCapacity = true;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintFullChargedCapacity", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintFullChargedCapacity", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFullChargedCapacity
        {
            get { return _printFullChargedCapacity; }
            set { _printFullChargedCapacity = value; }
        }

        /// <summary>
        /// Starts false, as do the two average-time options after it.
        /// </summary>
        private bool _printRuntimeTillEmpty = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintRuntimeTillEmpty", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintRuntimeTillEmpty", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRuntimeTillEmpty
        {
            get { return _printRuntimeTillEmpty; }
            set { _printRuntimeTillEmpty = value; }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _printAverageRuntimeTillEmpty = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintAverageRuntimeTillEmpty", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintAverageRuntimeTillEmpty", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageRuntimeTillEmpty
        {
            get { return _printAverageRuntimeTillEmpty; }
            set { _printAverageRuntimeTillEmpty = value; }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _printAverageTimeToFull = false;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintAverageTimeToFull", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintAverageTimeToFull", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageTimeToFull
        {
            get { return _printAverageTimeToFull; }
            set { _printAverageTimeToFull = value; }
        }

        /// <summary>
        /// Starts true, the last of the six options that start on.
        /// </summary>
        private bool _printCycleCount = true;
        [LocalizedCategory("catPrintSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("namePrintCycleCount", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descPrintCycleCount", ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount
        {
            get { return _printCycleCount; }
            set { _printCycleCount = value; }
        }


        /// <summary>
        /// Returns the XML text of all current option values. SettingsUI.GetCurrentXML calls this
        /// on the same object the editor changes, so the text reflects every edit made so far.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Returns an instance filled from xml, or null when Deserialize reports failure, so
        /// callers must check for null before using the result.
        /// </summary>
        public static SmartBatSettings ParseXML(string xml)
        {
            // The out argument replaces this instance on every path that returns normally, so its
            // defaults are never what ParseXML hands back.
            SmartBatSettings s = new SmartBatSettings();
            if (xml.Deserialize(out s))
                return s;
            // A failed parse yields null rather than a default object, even though s was assigned
            // by the Deserialize call.
            return null;
        }
    }
}
