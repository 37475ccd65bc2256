/*
 * Holds five switches that choose which battery values AddResultDataToDictionary writes when the
 * read mode is not battery identification; the All mode ignores them. The attributes let a
 * property grid show each switch under a localized category, with a check box and yes/no text.
 * GetXML and ParseXML carry the settings to and from XML, and SettingsUI uses GetXML to hand over
 * the current state.
 */
using System;
using System.ComponentModel;
using static BelnoRo.Core.Plugins.BMSPlugin;
using BelnoRo.Core.UISupport;
using BelnoRo.Text.Localization;
using System.Drawing.Design;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.Galmetra
{
    [Serializable]
    public class Galmetra_Settings
    {
        /// <summary>
        /// Every switch starts as true, so a new instance prints all five values.
        /// </summary>
        private bool _printSNR = true;
        private bool _printFW_Version = true;
        private bool _printFCC = true;
        private bool _printSOH = true;
        private bool _printCYCT = true;

        #region Eigenschaften

        /// <summary>
        /// The category, name and description keys resolve through the
        /// BelnoRo.BMS.Galmetra.Resource table, which is the same base name that
        /// Resource.ResourceManager loads.
        /// </summary>
        [LocalizedCategory("catPrintSettings", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDisplayName("NamePrintSNR", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDescription("DescriptionPrintSNR", "BelnoRo.BMS.Galmetra.Resource", false),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintSNR
        {
            get
            {
                return _printSNR;
            }
            set
            {
                _printSNR = value;
            }
        }

        /// <summary>
        /// Controls the FCC entry, which the result formats with the pattern 0.00.
        /// </summary>
        [LocalizedCategory("catPrintSettings", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDisplayName("NamePrintFCC", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDescription("DescriptionPrintFCC", "BelnoRo.BMS.Galmetra.Resource", false),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFCC
        {
            get
            {
                return _printFCC;
            }
            set
            {
                _printFCC = value;
            }
        }

        /// <summary>
        /// Controls the firmware text, whose shape depends on the model: two numbers for
        /// BxC.906.061 and three for A1C.906.006.
        /// </summary>
        [LocalizedCategory("catPrintSettings", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDisplayName("NamePrintFW_Version", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDescription("DescriptionPrintFW_Version", "BelnoRo.BMS.Galmetra.Resource", false),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFW_Version
        {
            get
            {
                return _printFW_Version;
            }
            set
            {
                _printFW_Version = value;
            }
        }

        /// <summary>
        /// Controls the SOH entry, which is written as a plain whole number.
        /// </summary>
        [LocalizedCategory("catPrintSettings", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDisplayName("NamePrintSOH", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDescription("DescriptionPrintSOH", "BelnoRo.BMS.Galmetra.Resource", false),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintSOH
        {
            get
            {
                return _printSOH;
            }
            set
            {
                _printSOH = value;
            }
        }

        /// <summary>
        /// Controls the entry under the CYCT key, which is filled from CycleCount.
        /// </summary>
        [LocalizedCategory("catPrintSettings", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDisplayName("NamePrintCYCT", "BelnoRo.BMS.Galmetra.Resource", false),
        LocalizedDescription("DescriptionPrintCYCT", "BelnoRo.BMS.Galmetra.Resource", false),
        Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)),
        TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCYCT
        {
            get
            {
                return _printCYCT;
            }
            set
            {
                _printCYCT = value;
            }
        }
        #endregion

        #region Serialisierungscode

        /// <summary>
        /// Produces the text that SettingsUI.GetCurrentXML returns and that ParseXML reads back.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Parses the specified XML and returns the content as
        /// Galmetra_Settings type instance. Will return null if the XML
        /// supplied is invalid or cannot be read.
        /// </summary>
        /// <param name="xml">The XML text</param>
        /// <returns>The Galmetra_Settings class or NULL</returns>
        public static Galmetra_Settings ParseXML(string xml)
        {
            Galmetra_Settings t;
            if (xml.Deserialize(out t))
                return t;
            else
                return null;
        }
        #endregion
    }
}
