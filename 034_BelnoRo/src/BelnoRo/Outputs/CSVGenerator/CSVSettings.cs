/*
 * Serializable settings object holding the output file name, which defaults to "measurements.csv",
 * with localized attributes for display in a settings grid. GetXML and ParseXML turn it into XML
 * and back.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport;
using BelnoRo.Text.Localization;

namespace BelnoRo.Outputs.CSVGenerator
{
    [Serializable]
    public class CSVSettings
    {
        private string _fileName = "measurements.csv";

        [LocalizedCategory("catFileSettings", ResourceStrings.ResourcePath)]
        [LocalizedDisplayName("nameFileName", ResourceStrings.ResourcePath)]
        [LocalizedDescription("descFileName", ResourceStrings.ResourcePath)]
        public String FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public String GetXML()
        {
            return StringExtensions.Serialize(this);
        }

        public static CSVSettings ParseXML(String xml)
        {
            CSVSettings settings;
            // A failed deserialization yields null, which the plugin takes as a signal to keep its
            // current settings.
            return xml.Deserialize<CSVSettings>(out settings) ? settings : null;
        }
    }
}
