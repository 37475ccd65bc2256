/*
 * Defines a set of print settings and the page that edits them. CANBat_Settings keeps six yes/no
 * flags, each behind a property whose category, label and description come from ResourceStrings
 * keys, with a checkbox editor and a yes/no converter. The settings are turned into XML by GetXML
 * and back by ParseXML. SettingsUI holds one settings object, hands that same instance to
 * SelectedObject and serializes it again in GetCurrentXML.
 */
using System;
using System.ComponentModel;
using BelnoRo.Text.Localization;
using System.Drawing.Design;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.CANBus_Bat
{
    [Serializable]
    public class CANBat_Settings
    {
        /// <summary>
        /// Defaults: temperature, voltage, current and cycle count are printed, while average
        /// current and status are not, until a setting is changed.
        /// </summary>
        bool    _printAverageCurrent    = false;
        bool    _printTemperature       = true;
        bool    _printStatus            = false;
        bool    _printVoltage           = true;
        bool    _printCurrent           = true;
        bool    _printCycleCount        = true;

        #region Filter Optiones

        /// <summary>
        /// Every filter property carries the same set of attributes; only the name and description
        /// keys differ, and each key pair must exist under ResourcePath.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintAverageCurrent, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintAverageCurrent, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox),typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageCurrent
        {
            get { return _printAverageCurrent; }
            set { _printAverageCurrent = value; }
        }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintTemperature, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintTemperature, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature
        {
            get { return _printTemperature; }
            set { _printTemperature = value; }
        }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintStatus, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintStatus, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintStatus
        {
            get { return _printStatus; }
            set { _printStatus = value; }
        }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintVoltage, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintVoltage, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage
        {
            get { return _printVoltage; }
            set { _printVoltage = value; }
        }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintCurrent, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintCurrent, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent
        {
            get { return _printCurrent; }
            set { _printCurrent = value; }
        }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath),
        LocalizedDisplayName(ResourceStrings.NamePrintCycleCount, ResourceStrings.ResourcePath),
        LocalizedDescription(ResourceStrings.DescPrintCycleCount, ResourceStrings.ResourcePath),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount
        {
            get { return _printCycleCount; }
            set { _printCycleCount = value; }
        }
        
        #endregion

        /// <summary>
        /// Serializes the current flag values through the Serialize extension;
        /// SettingsUI.GetCurrentXML returns this result.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// The inverse of GetXML: it rebuilds a settings object from text that GetXML produced.
        /// </summary>
        public static CANBat_Settings ParseXML(string xml)
        {
            return xml.Deserialize<CANBat_Settings>();
        }

    }

    /// <summary>
    /// Settings page for one node: it shows the given CANBat_Settings object and reports its state
    /// as XML.
    /// </summary>
    public class SettingsUI : ISettingsUI
    {
        string _nodeName;
        CANBat_Settings _settings;

        /// <summary>
        /// The settings argument is stored as a reference, not copied, so the caller's object and
        /// the page's object are the same.
        /// </summary>
        public SettingsUI(string nodeName, CANBat_Settings settings)
        {
            _nodeName = nodeName;
            _settings = settings;
            // The same instance goes to SelectedObject, so any change it receives there is exactly
            // what GetCurrentXML later serializes.
            this.SelectedObject = (object)settings;
        }

        /// <summary>
        /// Selected, UnSelected and Finished have empty bodies, so GetCurrentXML is the only member
        /// here that reads the settings back out.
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
        /// Returns the name given to the constructor, unchanged.
        /// </summary>
        public override string NodeName
        {
            get
            {
                return _nodeName;
            }
        }

        /// <summary>
        /// Builds fresh XML on every call, so the result reflects the flag values at that moment.
        /// </summary>
        public override string GetCurrentXML()
        {
            return _settings.GetXML();
        }

    }
}
