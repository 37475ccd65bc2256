/*
 * Holds the PDF report options: flags for report values and graphs, background image paths for the
 * first and later pages, footer text, a logo flag and a page cap. Each public property only reads
 * or writes its backing field. Its attributes give a property grid a localized category, name and
 * description, plus an editor and a text converter. GetXML turns the current state into text
 * through the Serialize extension. ParseXML goes the other way, falls back to a fresh default
 * object, and fills empty background paths with default files, so an empty path never survives
 * parsing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Text.Localization;

namespace BelnoRo.Outputs.PDFGenerator
{
    [Serializable]
    public class PDFSettings
    {
        /// <summary>
        /// Every report-value flag starts true, so a new or defaulted object shows all of them
        /// until a user clears one.
        /// </summary>
        private bool _showDischargeStartVoltage = true;
        private bool _showBatteryEnergy = true;
        private bool _showBatteryCapacity = true;
        private bool _showBatteryImpedance = true;
        private bool _showBatteryCutOffVoltage = true;
        private bool _showChargeEndVoltage = true;
        private bool _showChargeDuration = true;

        /// <summary>
        /// The three graph flags also start true, so every graph is printed unless switched off.
        /// </summary>
        private bool _printChargeGraph = true;
        private bool _printTimedDischargeGraph = true;
        private bool _printCapacitedDischargeGraph = true;

        /// <summary>
        /// Empty here means no image was chosen; a freshly constructed object keeps the empty
        /// value, and only ParseXML replaces it with a default path.
        /// </summary>
        private string _backgroundImagePg1 = "";
        private string _backgroundImagePgOther = "";
        /// <summary>
        /// Default footer text, kept until replaced; the setter stores any string given, empty or
        /// null included.
        /// </summary>
        private string _footerText = "Powered by: www.reportvendor.example";
        private bool _footerShowJalmetecLogo = true;
        /// <summary>
        /// Defaults to 24; being unsigned it cannot hold a negative count, and nothing in this
        /// class rejects zero or caps a large value.
        /// </summary>
        private uint _maximumNumberOfAutoPages = 24;

        /// <summary>
        /// The three Localized attributes each take a resource key and the resource base name;
        /// Editor picks the UITypeEditor a property grid uses, and the Yes/No converter sets how
        /// the bool is shown as text. The same pattern repeats on the other flag properties.
        /// </summary>
        [LocalizedCategory("catGraphSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("namePrintChargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descPrintChargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintChargeGraph
        {
            get { return _printChargeGraph; }
            set { _printChargeGraph = value; }
        }

        [LocalizedCategory("catGraphSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("namePrintTimedDischargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descPrintTimedDischargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTimedDischargeGraph
        {
            get { return _printTimedDischargeGraph; }
            set { _printTimedDischargeGraph = value; }
        }

        [LocalizedCategory("catGraphSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("namePrintCapacitatedDischargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descPrintCapacitatedDischargeGraph", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCapacitatedDischargeGraph
        {
            get { return _printCapacitedDischargeGraph; }
            set { _printCapacitedDischargeGraph = value; }
        }

        /// <summary>
        /// Holds a file path as plain text; the setter accepts any string without checking that the
        /// file exists, and ParseXML fills in an empty value.
        /// </summary>
        [LocalizedCategory("catPageSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameDocBackgroundPg1", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descDocBackgroundPg1", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string BackgroundImagePg1
        {
            get { return _backgroundImagePg1; }
            set { _backgroundImagePg1 = value; }
        }

        [LocalizedCategory("catPageSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameDocBackgroundPgOther", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descDocBackgroundPgOther", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string BackgroundImagePgOther
        {
            get { return _backgroundImagePgOther; }
            set { _backgroundImagePgOther = value; }
        }

        /// <summary>
        /// Free text with no length or content check in this class.
        /// </summary>
        [LocalizedCategory("catPageSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameDocFooterText", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descDocFooterText", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(string))]
        public string FooterText
        {
            get { return _footerText; }
            set { _footerText = value; }
        }

        [LocalizedCategory("catPageSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameDocFooterShowJalmetecLogo", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descDocFooterShowJalmetecLogo", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool FooterShowJalmetecLogo
        {
            get { return _footerShowJalmetecLogo; }
            set { _footerShowJalmetecLogo = value; }
        }

        /// <summary>
        /// Unlike its neighbours this property has no custom editor or converter, so a property
        /// grid edits it with the default handling for uint.
        /// </summary>
        [LocalizedCategory("catPageSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameDocMaxAutoprintPages", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descDocMaxAutoprintPages", "BelnoRo.Outputs.PDFGenerator.Resource")]
        public uint MaximumNumberOfAutoPages
        {
            get { return _maximumNumberOfAutoPages; }
            set { _maximumNumberOfAutoPages = value; }
        }

        /// <summary>
        /// The report-value flags share one category, and each setter only stores the bool given.
        /// </summary>
        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowDischargeStartVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowDischargeStartVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowDischargeStartVoltage
        {
            get { return _showDischargeStartVoltage; }
            set { _showDischargeStartVoltage = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowBatteryEnergy", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowBatteryEnergy", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowBatteryEnergy
        {
            get { return _showBatteryEnergy; }
            set { _showBatteryEnergy = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowBatteryCapacity", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowBatteryCapacity", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowBatteryCapacity
        {
            get { return _showBatteryCapacity; }
            set { _showBatteryCapacity = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowBatteryImpedance", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowBatteryImpedance", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowBatteryImpedance
        {
            get { return _showBatteryImpedance; }
            set { _showBatteryImpedance = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowBatteryCutOffVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowBatteryCutOffVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowBatteryCutOffVoltage
        {
            get { return _showBatteryCutOffVoltage; }
            set { _showBatteryCutOffVoltage = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowChargeEndVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowChargeEndVoltage", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowChargeEndVoltage
        {
            get { return _showChargeEndVoltage; }
            set { _showChargeEndVoltage = value; }
        }

        [LocalizedCategory("catReportSettings", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDisplayName("nameShowChargeDuration", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [LocalizedDescription("descShowChargeDuration", "BelnoRo.Outputs.PDFGenerator.Resource")]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowChargeDuration
        {
            get { return _showChargeDuration; }
            set { _showChargeDuration = value; }
        }

        /// <summary>
        /// Serializes this instance through the Serialize extension; SettingsUI.GetCurrentXML calls
        /// it, and ParseXML reads such text back.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Turns stored text back into settings and never returns null.
        /// </summary>
        public static PDFSettings ParseXML(string xml)
        {
            // Deserialize hands its result back through the out variable; when that result is
            // null, a new object with the field-initializer defaults stands in, so callers get
            // defaults rather than nothing.
            xml.Deserialize(out PDFSettings rv);
            if (rv == null)
                rv = new PDFSettings();

            // An empty path means none was chosen, so the default image under the shared public
            // documents folder is used. For example, with that folder at
            // C:\Users\Public\Documents, the result is
            // C:\Users\Public\Documents\BatteryAnalyser\JALMETEC_TestReport_backgroundPg1.jpg.
            if (rv.BackgroundImagePg1 == "")
                rv.BackgroundImagePg1 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"BatteryAnalyser\JALMETEC_TestReport_backgroundPg1.jpg");

            // Only an exact empty string triggers the default, so a null or whitespace-only path
            // is kept as it is; this default file differs from the first-page one by name only.
            if (rv.BackgroundImagePgOther == "")
                rv.BackgroundImagePgOther = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"BatteryAnalyser\JALMETEC_TestReport_backgroundPgOther.jpg");

            return rv;
        }
    }

}
