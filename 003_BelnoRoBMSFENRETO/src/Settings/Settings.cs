/*
 * Holds the plugin's print flags and its per-vendor master passwords, with localized names,
 * categories, editors and converters for display in a property grid. Exporter's
 * FixedAddToDictionary passes an instance to PrintSettingsPropertyAttribute.MustPrint when it
 * decides which registers go into the dictionary. The ten print flags in the first block start
 * false, and the seven in the second block start true. GetVidPasswordSettings looks up
 * MasterPasswords by vendor ID. GetXML and ParseXML turn the whole object into an XML string and
 * back through Serialize and Deserialize extension methods.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using BelnoRo.BMS.FENRETO.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.GUI.PropertyGrid;
using BelnoRo.Text.Localization;

namespace BelnoRo.BMS.FENRETO.Settings
{
    /// <summary>
    /// Print and manufacturing settings of this plugin
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        #region --- print ---

        /// <summary>
        /// Has no initializer, so it starts false, as do the nine flags after it up to
        /// PrintAverageTimeToFull; each stays off until the user ticks it in the grid.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintBatteryMode", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintBatteryMode", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintBatteryMode { get; set; } 

        /// <summary>
        /// Starts false. Its attributes follow the same pattern as every print flag: category
        /// catPrintSettings, and name and description keys made of namePrint or descPrint plus the
        /// flag's own name.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintMinutesTillFull", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintMinutesTillFull", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintMinutesTillFull { get; set; } 

        /// <summary>
        /// Starts false, like PrintMinutesTillFull just above it.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintMinutesTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintMinutesTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintMinutesTillEmpty { get; set; } 

        /// <summary>
        /// Starts false; it uses the same BooleanCheckBox editor and YesNoBooleanTypeConverter as
        /// every other print flag.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintStatus", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintStatus", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintStatus { get; set; } 

        /// <summary>
        /// Starts false.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintCellDischargeAh", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintCellDischargeAh", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCellDischargeAh { get; set; } 

        /// <summary>
        /// Starts false, as does PrintAverageCurrent below it.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintCurrent", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintCurrent", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCurrent { get; set; } 

        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintAverageCurrent", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintAverageCurrent", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageCurrent { get; set; } 

        /// <summary>
        /// Starts false, as does PrintAverageRuntimeTillEmpty below it.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintRuntimeTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintRuntimeTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRuntimeTillEmpty { get; set; } 

        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintAverageRuntimeTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintAverageRuntimeTillEmpty", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageRuntimeTillEmpty { get; set; } 

        /// <summary>
        /// Last flag of the first print block that starts false; the second print block, after the
        /// manufacturing region, starts its flags true.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintAverageTimeToFull", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintAverageTimeToFull", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAverageTimeToFull { get; set; } 

        #endregion

        #region --- manufacturing ---

        /// <summary>
        /// Empty unless it is assigned or deserialized; the plugin fills in one entry per known
        /// vendor.
        /// </summary>
        [LocalizedCategory(@"catManufacturingSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"nameManufacturingPasswords", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descManufacturingPasswords", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(
            typeof(FixedSetLargeCollectionEditor),
            typeof(UITypeEditor))]
        [TypeConverter(
            typeof(MasterPasswordTypeConverter))]
        public List<MasterPasswordSettings> MasterPasswords { get; set; } = new List<MasterPasswordSettings>();

        /// <summary>
        /// Returns true along with the first entry whose VendorID equals vid, or returns false with
        /// settings set to null when no entry matches. For example, with entries for IDs 0x0001 and
        /// 0x0002, vid 0x0002 yields the second entry and true, while vid 0x0003 yields null and
        /// false. If two entries share an ID, only the first one is ever found.
        /// </summary>
        internal bool GetVidPasswordSettings(ushort vid, out MasterPasswordSettings settings)
        {
            // FirstOrDefault gives null for an empty list; if MasterPasswords has been set to
            // null, the call throws ArgumentNullException instead.
            settings = MasterPasswords.FirstOrDefault(
                mp => mp.VendorID == vid);

            // The bool tells whether the out value is usable, so callers can test it before using
            // settings.
            return settings != null;
        }

        #endregion

        #region --- print ---

        /// <summary>
        /// Starts true, unlike the ten flags in the first print block; the six flags after it start
        /// true as well.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintTemperature", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintTemperature", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintTemperature { get; set; } = true;

        /// <summary>
        /// Starts true.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintVoltage", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintVoltage", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintVoltage {  get; set; } = true;

        /// <summary>
        /// Starts true.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintCellVoltages", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintCellVoltages", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCellVoltages {  get; set; } = true;

        /// <summary>
        /// Starts true.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintAbsoluteStateOfCharge", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintAbsoluteStateOfCharge", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAbsoluteStateOfCharge {  get; set; } = true;

        /// <summary>
        /// Starts true, like PrintFullChargedCapacity below it.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintRemainingCapacity", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintRemainingCapacity", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintRemainingCapacity {  get; set; } = true;

        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintFullChargedCapacity", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintFullChargedCapacity", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintFullChargedCapacity {  get; set; } = true;

        /// <summary>
        /// Last flag that starts true.
        /// </summary>
        [LocalizedCategory(@"catPrintSettings", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDisplayName(@"namePrintCycleCount", "BelnoRo.BMS.FENRETO.Resource", false)]
        [LocalizedDescription(@"descPrintCycleCount", "BelnoRo.BMS.FENRETO.Resource", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor))]
        [TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintCycleCount {  get; set; } = true;

        #endregion

        /// <summary>
        /// Calls a Serialize extension method on this instance, since the class defines no
        /// Serialize method of its own; ParseXML performs the reverse step.
        /// </summary>
        public string GetXML()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Returns null instead of throwing when Deserialize reports failure, so callers must check
        /// the result before they use it.
        /// </summary>
        public static Settings ParseXML(string xml)
        {
            // The out variable holds the parsed object; it is returned only when Deserialize
            // returns true.
            if (xml.Deserialize<Settings>(out Settings ret))
                return ret;

            // A false result from Deserialize ends here with null.
            return null;
        }
    }
}
