using System;
using System.ComponentModel;
using System.Drawing.Design;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.Briletec
{
    /// <summary>
    /// Settings of the plugin, kept as XML through GetXML and ParseXML. Each print flag is named
    /// "Print" plus the register field it selects (see PrintSettingsPropertyAttribute).
    /// </summary>
    [Serializable]
    public class Briletec_Settings
    {
        /// <summary>
        /// Polynomial of the CRC-8 checksum; the standard 0x07 until set.
        /// </summary>
        public byte ChecksumPolynomial { get; set; } = ChecksumCRC8.PolynominalStandard;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintTemperature, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintTemperature, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature { get; set; } = true;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintVoltage, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintVoltage, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage { get; set; } = true;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintCurrent, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintCurrent, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent { get; set; } = true;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintRemainingCapacity, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintRemainingCapacity, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRemainingCapacity { get; set; } = true;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintCycleCount, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintCycleCount, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount { get; set; } = true;

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintLastCutOffReason, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintLastCutOffReason, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintLastCutOffReason { get; set; }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintNumberOfChargeEvents, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintNumberOfChargeEvents, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintNumberOfChargeEvent { get; set; }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintLast10CutOffReasons, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintLast10CutOffReasons, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintLast10CutOffReasons { get; set; }

        [LocalizedCategory(ResourceStrings.CatPrintSettings, ResourceStrings.ResourcePath)]
        [LocalizedDisplayName(ResourceStrings.NamePrintReadInput, ResourceStrings.ResourcePath)]
        [LocalizedDescription(ResourceStrings.DescPrintReadInput, ResourceStrings.ResourcePath)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintReadInput { get; set; }

        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Null when the XML is empty or not of these settings.
        /// </summary>
        public static Briletec_Settings ParseXML(string xml)
        {
            Briletec_Settings tmp;
            if (xml.Deserialize(out tmp))
                return tmp;
            return null;
        }
    }
}
