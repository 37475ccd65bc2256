/*
 * Holds five yes/no switches, all on by default, that decide which register values
 * BQ2013HRegisterSet.AddResultDataToDictionary writes into its result dictionary. It shows them in
 * a property grid with a localized category, name and description. GetXML and ParseXML move the
 * whole object to and from an XML string through serialization extension methods, and SettingsUI
 * reads GetXML when the current settings are requested. ResourceStrings supplies the constant keys
 * that the attributes look up.
 */
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.TI_BQ2031H
{
    /// <summary>
    /// Settings element that is serialized into and out of xml.
    /// </summary>
    [System.Serializable()]
    public class BQ2031H_Settings
    {
        /// <summary>
        /// Settings implementation
        /// </summary>
        private bool _printBatteryID = true;
        /// <summary>
        /// Each flag starts true, so a freshly constructed instance requests every register.
        /// </summary>
        private bool _printFlagsRegister1 = true;
        private bool _printFlagsRegister2 = true;
        private bool _printNAC = true;
        private bool _printLMD = true;
        
        /// <summary>
        /// Returns a new instance with standard settings.
        /// </summary>
        public BQ2031H_Settings() { }

        /// <summary>
        /// Attribute keys come from ResourceStrings, and the Editor and TypeConverter attributes
        /// change how the boolean is edited and shown in the property grid.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintBatteryID, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintBatteryID, ResourceStrings.ResourcePath)]
        [System.ComponentModel.Editor(typeof(Text.Localization.BooleanCheckBox), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintBatteryID
        {
            // The battery ID is still printed when this is false if the read mode is
            // identification-only or All.
            get { return _printBatteryID; }
            set { _printBatteryID = value; }
        }

        /// <summary>
        /// This flag is only consulted outside identification-only mode, and in All mode FLGS1 is
        /// printed regardless, as a two-digit hex string such as 0x0A for the value 10.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintFlagsRegister1, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintFlagsRegister1, ResourceStrings.ResourcePath)]
        [System.ComponentModel.Editor(typeof(Text.Localization.BooleanCheckBox), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFlagsRegister1
        {
            get { return _printFlagsRegister1; }
            set { _printFlagsRegister1 = value; }
        }

        /// <summary>
        /// FLGS2 is gated the same way as PrintFlagsRegister1.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintFlagsRegister2, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintFlagsRegister2, ResourceStrings.ResourcePath)]
        [System.ComponentModel.Editor(typeof(Text.Localization.BooleanCheckBox), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFlagsRegister2
        {
            get { return _printFlagsRegister2; }
            set { _printFlagsRegister2 = value; }
        }

        /// <summary>
        /// Controls the NAC entry, which is printed as NAC divided by 3400 with two decimals, so a
        /// raw 6800 becomes 2.00.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintNAC, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintNAC, ResourceStrings.ResourcePath)]
        [System.ComponentModel.Editor(typeof(Text.Localization.BooleanCheckBox), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintNAC
        {
            get { return _printNAC; }
            set { _printNAC = value; }
        }

        /// <summary>
        /// Controls the LMD entry, which is printed as the raw byte in decimal.
        /// </summary>
        [LocalizedCategory(ResourceStrings.CategoryPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintLMD, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescriptionPrintLMD, ResourceStrings.ResourcePath)]
        [System.ComponentModel.Editor(typeof(Text.Localization.BooleanCheckBox), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintLMD
        {
            get { return _printLMD; }
            set { _printLMD = value; }
        }

        #region Interface to the outside
        /// <summary>
        /// Serializes the current flag values, and SettingsUI.GetCurrentXML returns this string
        /// unchanged.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }
        /// <summary>
        /// Returns a new set of the plugin's settings initialized from xml.
        /// </summary>
        /// <param name="xml">The xml string containing the settings.</param>
        /// <returns>Returns a new BQ2031H_Settings object, or null in case of a deserialization failure.</returns>
        public static BQ2031H_Settings ParseXML(string xml)
        {
            BQ2031H_Settings result;
            // Deserialize reports success through its return value, and on failure the out value
            // is discarded and null is returned, so callers must check for null before use.
            if (xml.Deserialize(out result))
                return result;
            return null;
        }
        #endregion
    }


    /// <summary>
    /// String constants that are used for identifying resource values.
    /// </summary>
    static class ResourceStrings
    {
        /// <summary>
        /// Attribute arguments must be compile-time constants, which is why these keys are const
        /// strings rather than looked up at run time.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.TI_BQ2031H.Resource";
        //categories
        public const string CategoryPrintSettings = "catPrintSettings";
        /// <summary>
        /// Each property uses one name key and one description key from the pairs below, all under
        /// CategoryPrintSettings.
        /// </summary>
        public const string NamePrintBatteryID = "namePrintBatteryID";
        public const string DescriptionPrintBatteryID = "descPrintBatteryID";
        public const string NamePrintFlagsRegister1 = "namePrintFlagsRegister1";
        public const string DescriptionPrintFlagsRegister1 = "descPrintFlagsRegister1";
        public const string NamePrintFlagsRegister2 = "namePrintFlagsRegister2";
        public const string DescriptionPrintFlagsRegister2 = "descPrintFlagsRegister2";
        public const string NamePrintNAC = "namePrintNAC";
        public const string DescriptionPrintNAC = "descPrintNAC";
        public const string NamePrintLMD = "namePrintLMD";
        public const string DescriptionPrintLMD = "descPrintLMD";
    }
}
