/*
 * Holds six on/off choices for which battery values are printed, shows each in a property editor
 * with localized category, name and description, and converts the whole object to and from XML
 * text. GetXML produces the text and ParseXML builds a new instance from it, so the six fields
 * below are the state that is saved and restored.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.CAN_Bat
{
    /// <summary>
    /// The runtime serialization attribute; the XML round trip itself goes through the Serialize
    /// and Deserialize extension methods called below.
    /// </summary>
    [Serializable()]
    public class CANBat_Settings
    {
        /// <summary>
        /// Defaults: average current and status start off, while temperature, voltage, current and
        /// cycle count start on, so a fresh instance prints those four until they are changed.
        /// </summary>
        private bool _printAverageCurrent = false;
        private bool _printTemperature = true;
        private bool _printStatus = false;
        private bool _printVoltage = true;
        private bool _printCurrent = true;
        private bool _printCycleCount = true;

        #region Public Settings

        /// <summary>
        /// Average Current
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintAverageCurrent, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintAverageCurrent, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageCurrent
        {
            // Each print property passes straight through to its field with no validation. The
            // attributes above take category, name and description text from the ResourceStrings
            // keys, edit the value with a BooleanCheckBox and convert it with
            // YesNoBooleanTypeConverter.
            get { return _printAverageCurrent; }
            set { _printAverageCurrent = value; }
        }

        /// <summary>
        /// Temperature
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintTemperature, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintTemperature, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature
        {
            get { return _printTemperature; }
            set { _printTemperature = value; }
        }

        /// <summary>
        /// Status
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintStatus, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintStatus, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintStatus
        {
            get { return _printStatus; }
            set { _printStatus = value; }
        }
        /// <summary>
        /// Voltage
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintVoltage, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintVoltage, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage
        {
            get { return _printVoltage; }
            set { _printVoltage = value; }
        }

        /// <summary>
        /// Current
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintCurrent, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintCurrent, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent
        {
            get { return _printCurrent; }
            set { _printCurrent = value; }
        }

        /// <summary>
        /// CycleCount
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintCycleCount, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintCycleCount, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount
        {
            get { return _printCycleCount; }
            set { _printCycleCount = value; }
        }
        #endregion //Public Settings

        /// <summary>
        /// Returns whatever the Serialize extension produces for this instance.
        /// SettingsUI.GetCurrentXML calls this to report the current settings.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// A failed Deserialize gives null instead of an exception, and the out value is then
        /// ignored, so callers must check for null before using the result.
        /// </summary>
        public static CANBat_Settings ParseXML(string xml)
        {
            CANBat_Settings tmp;
            if (xml.Deserialize(out tmp))
                return tmp;
            return null;
        }

    }
}
