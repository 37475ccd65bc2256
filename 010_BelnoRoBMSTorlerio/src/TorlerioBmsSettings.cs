namespace BelnoRo.BMS.Torlerio
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using Core.GUI.Extensions;
    using Text.Localization;

    /// <summary>
    /// Which values of the Torlerio BMS the report prints; each Print flag belongs to the register
    /// field of the same name. Stored as XML.
    /// </summary>
    [Serializable]
    public class TorlerioBmsSettings
    {
        private const string ResourcePath = "BelnoRo.BMS.Torlerio.Resource";

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintVoltage", ResourcePath)]
        [LocalizedDescription("descPrintVoltage", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage { get; set; } = true;

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintCurrent", ResourcePath)]
        [LocalizedDescription("descPrintCurrent", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent { get; set; }

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintAverageCurrent", ResourcePath)]
        [LocalizedDescription("descPrintAverageCurrent", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageCurrent { get; set; }

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintTemperature", ResourcePath)]
        [LocalizedDescription("descPrintTemperature", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature { get; set; } = true;

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintAbsoluteStateOfCharge", ResourcePath)]
        [LocalizedDescription("descPrintAbsoluteStateOfCharge", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAbsoluteStateOfCharge { get; set; } = true;

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintRemainingCapacity", ResourcePath)]
        [LocalizedDescription("descPrintRemainingCapacity", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRemainingCapacity { get; set; } = true;

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintFullChargedCapacity", ResourcePath)]
        [LocalizedDescription("descPrintFullChargedCapacity", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFullChargedCapacity { get; set; } = true;

        [LocalizedCategory("catPrintSettings", ResourcePath)]
        [LocalizedDisplayName("namePrintCycleCount", ResourcePath)]
        [LocalizedDescription("descPrintCycleCount", ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount { get; set; } = true;

        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Null when the text is no TorlerioBmsSettings XML.
        /// </summary>
        public static TorlerioBmsSettings ParseXML(string xml)
        {
            return xml.Deserialize(out TorlerioBmsSettings result) ? result : null;
        }
    }
}
