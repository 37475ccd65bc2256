/*
 * Holds the user-editable application preferences and the fixed file names and extensions used by
 * the rest of the logic. The read/write properties carry attributes for a property grid (localized
 * captions, folder and yes/no editors) and for XML serialization. Constants and derived paths are
 * marked XmlIgnore, so they are not written. The folder properties fall back to per-executable
 * defaults under the shared Documents folder when the stored folder is missing. Plugin settings
 * sit in a dictionary keyed by GUID, are persisted through the GlobalPluginSettings array, and
 * reach plugins through the SettingsHandler that GetNewSettingsHandler wraps around this object.
 */
using BelnoRo.Core;
using BelnoRo.Logic.Preferences.UI;
using BelnoRo.Text;
using BelnoRo.Text.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace BelnoRo.Logic.Preferences
{
    using IO = System.IO;

    [Serializable]
    public class ApplicationSettings
    {
        #region data members

        /// <summary>
        /// Built once, when the type is initialized, from the documents folder, then the
        /// executable's file name without extension, then a fixed subfolder. Example: an executable
        /// named Tool.exe gives &lt;documents&gt;\Tool\AnalysisResults, so renaming the executable
        /// moves the default.
        /// </summary>
        internal static readonly string DefaultAnalysisResults = IO.Path.Combine(SharedDocuments(), IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath), "AnalysisResults");
        /// <summary>
        /// Same layout as the analysis-results default, ending in the BatteryParameters subfolder.
        /// </summary>
        internal static readonly string DefaultBatteryParameters = IO.Path.Combine(SharedDocuments(), IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath), "BatteryParameters");

        /// <summary>
        /// Mono has no shared Documents folder (it gives an empty path); the user's own stands in there.
        /// </summary>
        private static string SharedDocuments()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            return folder.Length > 0 ? folder : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Keyed by PluginSettings.GUID, one entry per GUID, so storing again under a known GUID
        /// replaces that entry instead of adding a second one.
        /// </summary>
        private readonly Dictionary<string, PluginSettings> _globalPluginSettings = new Dictionary<string, PluginSettings>();

        /// <summary>
        /// Fixed values exposed through read-only XmlIgnore properties below; they are neither
        /// persisted nor changeable at run time.
        /// </summary>
        private static readonly int _maxRecentFiles = 5;
        private static readonly int _maxDischargeRetries = 3;
        private static readonly int _longTimerInterval = 10000;

        /// <summary>
        /// Set from the current UI culture in the constructor, so a fresh object matches the
        /// running culture until a stored value is assigned.
        /// </summary>
        private Languages _language;

        private string _analysisResults;
        private string _batteryParameters;

        private bool _administratorMode;
        private bool _betaTester;
        /// <summary>
        /// Flags initialised to true here start enabled on a new object; the remaining flags start
        /// as false.
        /// </summary>
        private bool _collectStatistics = true;
        private bool _defaultDoPreCharge = true;
        private bool _defaultDoReCharge = true;
        private bool _printAfterMeasurement = true;
        private bool _showDischargeEndReasonOnPdf = true;
        private bool _autoFillLastMeasurment = true;
        private bool _enableChargeCurrentMeasurement;
        private bool _singleOutputDirectory;

        /// <summary>
        /// Persisted only through ProfileSelectionTypeIndex, because the enum-typed property is
        /// XmlIgnore.
        /// </summary>
        private ProfileSelectionType _profileSelectionType;

        #endregion data members

        #region public members

        /// <summary>
        /// Field initialisers run first, then the folders get their computed defaults and the
        /// language gets the current UI culture; XmlSerializer uses this constructor and assigns
        /// stored values through the setters afterwards.
        /// </summary>
        public ApplicationSettings()
        {
            _analysisResults = DefaultAnalysisResults;
            _batteryParameters = DefaultBatteryParameters;
            _language = LanguagesExtensions.CurrentUiCultureLanguage;
        }

        /// <summary>
        /// Resets only administrator mode (to off) and the profile selection (to StandardTest); the
        /// folders, language, plugin settings and other flags keep their current values.
        /// </summary>
        public void ResetDefaults()
        {
            _administratorMode = false;
            _profileSelectionType = ProfileSelectionType.StandardTest;
        }

        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [LocalizedCategory("catFolderSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameAnalysisResultsFolder", "BelnoRo.Text.Strings", false), LocalizedDescription("descAnalysisResultsFolder", "BelnoRo.Text.Strings", false)]
        public string AnalysisResultsFolder
        {
            // Returns the default whenever the stored folder does not exist, which includes a null
            // or deleted path; the default folder is not created here, so it may be missing too.
            get
            {
                if (!IO.Directory.Exists(_analysisResults))
                    return DefaultAnalysisResults;

                return _analysisResults;
            }

            set
            {
                // Stores the value without checking it; a folder that does not exist is kept in
                // the field, but reads return the default until that folder appears. XmlSerializer
                // writes the getter's value, so saving in that state persists the default.
                _analysisResults = value;
            }
        }

        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [LocalizedCategory("catFolderSettings", "BelnoRo.Text.Strings", false), LocalizedDescription("descBatteryParametersFolder", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameBatteryParametersFolder", "BelnoRo.Text.Strings", false)]
        public string BatteryParametersFolder
        {
            // Same fallback rule as AnalysisResultsFolder, using the BatteryParameters default.
            get
            {
                if (!IO.Directory.Exists(_batteryParameters))
                    return DefaultBatteryParameters;

                return _batteryParameters;
            }

            set
            {
                _batteryParameters = value;
            }
        }

        [LocalizedCategory("catUISettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameLanguage", "BelnoRo.Text.Strings", false), LocalizedDescription("descLanguage", "BelnoRo.Text.Strings", false)]
        public Languages Language
        {
            get
            {
                return _language;
            }

            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// Persisted under the element name ProfessionalMode rather than the property name, so
        /// changing that name stops existing settings files from restoring this flag.
        /// </summary>
        [XmlElement("ProfessionalMode")]
        [LocalizedCategory("catUISettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameAdministratorMode", "BelnoRo.Text.Strings", false), LocalizedDescription("descAdministratorMode", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool AdministratorMode
        {
            get
            {
                return _administratorMode;
            }

            set
            {
                _administratorMode = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("namePrintAfterMeasurement", "BelnoRo.Text.Strings", false), LocalizedDescription("descPrintAfterMeasurement", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool PrintAfterMeasurement
        {
            get
            {
                return _printAfterMeasurement;
            }

            set
            {
                _printAfterMeasurement = value;
            }
        }


        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameAutoFillLastMeasurmentIdentifiers", "BelnoRo.Text.Strings", false), LocalizedDescription("descAutoFillLastMeasurmentIdentifiers", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool AutoFillLastMeasurementIdentifiers
        {
            get
            {
                return _autoFillLastMeasurment;
            }

            set
            {
                _autoFillLastMeasurment = value;
            }
        }

        [LocalizedCategory("catApplicationSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameBetaTester", "BelnoRo.Text.Strings", false), LocalizedDescription("descBetaTester", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool BetaTester
        {
            get
            {
                return _betaTester;
            }

            set
            {
                _betaTester = value;
            }
        }

        [LocalizedCategory("catApplicationSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameCollectStatistics", "BelnoRo.Text.Strings", false), LocalizedDescription("descCollectStatistics", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool CollectStatistics
        {
            get
            {
                return _collectStatistics;
            }

            set
            {
                _collectStatistics = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameDefaultDoPreCharge", "BelnoRo.Text.Strings", false), LocalizedDescription("descDefaultDoPreCharge", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool DefaultDoPreCharge
        {
            get
            {
                return _defaultDoPreCharge;
            }

            set
            {
                _defaultDoPreCharge = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameDefaultDoReCharge", "BelnoRo.Text.Strings", false), LocalizedDescription("descDefaultDoReCharge", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool DefaultDoReCharge
        {
            get
            {
                return _defaultDoReCharge;
            }

            set
            {
                _defaultDoReCharge = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameDefaultEnableChargeCurrentMeasurement", "BelnoRo.Text.Strings", false), LocalizedDescription("descDefaultEnableChargeCurrentMeasurement", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool EnableChargeCurrentMeasurement
        {
            get
            {
                return _enableChargeCurrentMeasurement;
            }

            set
            {
                _enableChargeCurrentMeasurement = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameShowDischargeEndReason", "BelnoRo.Text.Strings", false), LocalizedDescription("descShowDischargeEndReason", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool ShowDischargeEndReasonOnPdf
        {
            get
            {
                return _showDischargeEndReasonOnPdf;
            }

            set
            {
                _showDischargeEndReasonOnPdf = value;
            }
        }

        [LocalizedCategory("catMeasurementSettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameSingleOutputDirectory", "BelnoRo.Text.Strings", false), LocalizedDescription("descSingleOutputDirectory", "BelnoRo.Text.Strings", false)]
        [Editor(typeof(BooleanCheckBox), typeof(UITypeEditor)), TypeConverter(typeof(YesNoBooleanTypeConverter))]
        public bool SingleOutputDirectory
        {
            get
            {
                return _singleOutputDirectory;
            }

            set
            {
                _singleOutputDirectory = value;
            }
        }

        /// <summary>
        /// Not serialized; the grid shows it as localized text through
        /// ProfileSelectionTypeConverter, while ProfileSelectionTypeIndex carries the persisted
        /// value.
        /// </summary>
        [XmlIgnore]
        [LocalizedCategory("catUISettings", "BelnoRo.Text.Strings", false), LocalizedDisplayName("nameBrowseProfileSelection", "BelnoRo.Text.Strings", false), LocalizedDescription("descBrowseProfileSelection", "BelnoRo.Text.Strings", false)]
        [TypeConverter(typeof(ProfileSelectionTypeConverter))]
        public ProfileSelectionType ProfileSelectionType
        {
            get
            {
                return _profileSelectionType;
            }

            set
            {
                _profileSelectionType = value;
            }
        }

        /// <summary>
        /// Hidden from the grid but serialized as the enum's integer value. The setter casts
        /// without checking, so an integer matching no member is stored as is, and the converter
        /// later throws when it tries to display it. Stored numbers keep their meaning only while
        /// the enum's numeric values stay the same.
        /// </summary>
        [Browsable(false)]
        public int ProfileSelectionTypeIndex
        {
            get
            {
                return (int)_profileSelectionType;
            }

            set
            {
                _profileSelectionType = (ProfileSelectionType)value;
            }
        }

        [Browsable(false)]
        public PluginSettings[] GlobalPluginSettings
        {
            // Returns a new array, so adding or removing elements leaves the dictionary unchanged.
            // The elements are the stored objects themselves, so editing one element's Xml changes
            // the stored settings. Element order follows dictionary enumeration, which is not
            // guaranteed.
            get
            {
                return _globalPluginSettings.Values.ToArray();
            }

            // Replaces every entry: the dictionary is cleared first, then each element is added
            // under its GUID. A null array, a null GUID or two elements sharing a GUID throws
            // partway through, leaving only the entries added before the failure.
            set
            {
                _globalPluginSettings.Clear();
                foreach (PluginSettings ps in value)
                    _globalPluginSettings.Add(ps.GUID, ps);
            }
        }

        /// <summary>
        /// An unknown GUID gives an empty string rather than null, so a caller cannot tell a
        /// missing entry from one stored with empty XML.
        /// </summary>
        public string GetPluginSettings(string guid)
        {
            PluginSettings settings;
            if (!_globalPluginSettings.TryGetValue(guid, out settings))
                return "";

            return settings.Xml;
        }

        /// <summary>
        /// Always stores a new PluginSettings object, replacing any earlier one for the GUID. The
        /// result is true for a new GUID or when the XML differs from the stored XML under an
        /// ordinal, case-sensitive comparison. Example: storing the same XML twice returns true,
        /// then false.
        /// </summary>
        public bool SetPluginSettings(string guid, string xml)
        {
            bool valueChanged = true;
            PluginSettings newSettings = CreateNewPluginSettings(guid, xml);

            PluginSettings oldSettings;
            // Equals is called on the stored Xml, so an existing entry whose Xml is null makes
            // this comparison throw.
            if (_globalPluginSettings.TryGetValue(guid, out oldSettings))
                valueChanged = !oldSettings.Xml.Equals(newSettings.Xml);

            _globalPluginSettings[guid] = newSettings;

            return valueChanged;
        }

        private PluginSettings CreateNewPluginSettings(string guid, string xml)
        {
            return new PluginSettings { GUID = guid, Xml = xml };
        }

        /// <summary>
        /// After this call, GetPluginSettings returns an empty string for every GUID.
        /// </summary>
        public void ClearPluginSettings()
        {
            _globalPluginSettings.Clear();
        }

        #endregion public members

        #region static members

        /// <summary>
        /// The members from here to the end of the region return fixed or derived values and are
        /// XmlIgnore, so the settings file never holds them.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string AnalysisResultExtension
        {
            get
            {
                return "bctdata";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string ResultExtensionFilter
        {
            get
            {
                // Follows the file-dialog filter syntax: display text, a vertical bar, then
                // semicolon-separated patterns.
                return "JALMETEC Result Files (*.bctdata;*.pdf)|*.bctdata;*.pdf";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string BatteryParameterExtension
        {
            get
            {
                return ".bctprof";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string BinFileExtension
        {
            get
            {
                return ".bctbin";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string SlotBackupExtension
        {
            get
            {
                return ".slot";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string BatteryStorageExtension
        {
            get
            {
                return ".bctstore";
            }
        }

        /// <summary>
        /// Static, so it can be read without a settings instance; combines
        /// Settings.ApplicationSettingsPath with a fixed file name.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public static string DeviceBindingsPath
        {
            get
            {
                return IO.Path.Combine(Settings.ApplicationSettingsPath, "DeviceBindings.bind");
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public static string MeasurementDBFile
        {
            get
            {
                return IO.Path.Combine(Settings.ApplicationSettingsPath, "MeasurementDB.xml");
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public static string MeasurementDBFileGzip
        {
            // Appends to the full file name, giving MeasurementDB.xml.gz in the same folder as
            // MeasurementDBFile.
            get
            {
                return MeasurementDBFile + ".gz";
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public int MaximumDischargeRetries
        {
            get
            {
                return _maxDischargeRetries;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public int MaximumRecentFiles
        {
            get
            {
                return _maxRecentFiles;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public int LongTimerInterval
        {
            get
            {
                return _longTimerInterval;
            }
        }

        #endregion static members

        #region functions

        /// <summary>
        /// Each call wraps this same object, so handlers created at different times read and write
        /// one shared plugin dictionary.
        /// </summary>
        public ISettingsHandler GetNewSettingsHandler()
        {
            return new SettingsHandler(this);
        }

        #endregion functions
    }

    /// <summary>
    /// One plugin's settings as raw XML text, identified by GUID; the public parameterless
    /// constructor and settable properties let XmlSerializer recreate it.
    /// </summary>
    [Serializable]
    public class PluginSettings
    {
        public string GUID { get; set; }
        public string Xml { get; set; }

        public PluginSettings() { }
    }

    /// <summary>
    /// Gives plugins access to their own settings by GUID only, without exposing the rest of
    /// ApplicationSettings.
    /// </summary>
    internal class SettingsHandler : ISettingsHandler
    {
        #region data members

        private ApplicationSettings _appSettings = null;

        #endregion data members

        #region functions

        public SettingsHandler(ApplicationSettings apps)
        {
            // Rejecting null here means the later calls need no check.
            if (apps == null)
                throw new NullReferenceException("No null reference allowed for the settings handler");

            _appSettings = apps;
        }

        public string GetSettingsForGUID(string guid)
        {
            return _appSettings.GetPluginSettings(guid);
        }

        public void SetSettingsForGUID(string guid, string xml)
        {
            // The changed flag returned by SetPluginSettings is dropped, so callers of this method
            // cannot learn whether the XML differed.
            _appSettings.SetPluginSettings(guid, xml);
        }

        #endregion functions
    }
}
