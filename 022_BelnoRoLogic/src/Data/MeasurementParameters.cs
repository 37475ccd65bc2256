using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;

// ReSharper disable LocalizableElement

namespace BelnoRo.Logic.Data
{
    /// <summary>
    /// Holds the parameters which determine how the measurement is performed
    /// in the analysis. The battery analysis uses an instance of this class and
    /// a BatteryParameters object to control the measurement.
    /// 
    /// When converting/deserializing batteryparameters to/from XMl (or JSON), please be advised the serialisation library has a hard time with
    /// reporting errors when using enum arrays, i.e. the enums in the analysis mode
    /// </summary>
    [Serializable]
    public class MeasurementParameters : IMeasurementParameters
    {
        /// <summary> Gets the name which identifies the plugin. </summary>
        public const string BmsReadoutName = "BMS Readout";

        /// <summary>
        /// Holds the data version. This can be used to asses compatibility among analysis
        /// files from different versions.
        /// </summary>
        private volatile int dataVersion = 3;

        /// <summary> Name which identifies a set of measurement parameters. </summary>
        private volatile string name;

        /// <summary> If this measurement uses the external load. </summary>
        private volatile bool useExternalLoad;

        /// <summary> Defines if the analysis is a state-of-charge analysis or a capacity analysis. </summary>
        private volatile AnalysisMode analysisMode;

        /// <summary> Allow or prevent the measurement of the charge current </summary>
        private volatile bool bMeasureChargeCurrent;

        /// <summary>
        /// Determines how many times the analysis must be carried repeatedly.
        /// This is used in determining the average values.
        /// </summary>
        private volatile int timesRepeatAnalysis;

        /// <summary>The percentage of capacity after the pre-charge analysis.</summary>
        private volatile float nPreChargePercentage;

        /// <summary>The percentage of capacity after the post-charge analysis.</summary>
        private volatile float nPostChargePercentage;

        /// <summary>
        /// Determines how long it has to wait between the discharge and the measurement (ms)
        /// </summary>
        private volatile int nPauseBetweenDischargeAndCharge;

        /// <summary>
        /// Determines if the measurement steps must be looped.
        /// </summary>
        private volatile bool bLoopMeasurmentSteps;

        /// <summary>
        /// Determines if the report must be printed automatically when the
        /// measurements have stopped.
        /// </summary>
        private volatile bool bPrintReportAutomatically;

        /// <summary>
        /// Flag to indicate that the BMS property changes have to tracked. This requires the firmware to
        /// support the read-out commands. The setting is only relevant when the MustReadBmsLog is false.
        /// </summary>
        private volatile bool bTrackBatteryBMS;

        /// <summary>
        /// Flag to indicate the BMS read-out has to take place.
        /// </summary>
        private volatile bool bReadBMSLog;

        /// <summary>
        /// Holds the interval in milli-seconds between storing properties
        /// </summary>
        private volatile int nBMSCheckIntervalMS;

        /// <summary> Holds the discharge steps that will be used to execute measurements. </summary>
        private BindingList<DischargePluginPoint> dischargeSteps;

        /// <summary>
        /// Gets or sets a value indicating that the validation step of DisChargeProfile is enabled
        /// When this is disabled the parameters and settings are saved as such.
        /// </summary>
        private volatile bool bAllowImpedanceValidation = true;

        /// <summary> Initializes a new instance of the <see cref="MeasurementParameters" /> class. </summary>
        public MeasurementParameters()
        {
            // The list must exist before Reset runs, because Reset clears it and would otherwise
            // throw a NullReferenceException.
            DischargePluginProfile = new BindingList<DischargePluginPoint>();

            Reset();

            // Set after Reset so the default name is not left unset; Reset itself never touches
            // the name.
            name = Strings.strDefault; // This name is not overwriteable as this is the only parameters object that can't be changed.
        }

        /// <summary> Initializes a new instance of the <see cref="MeasurementParameters" /> class. </summary>
        /// <param name="Name"> Gets or set a custom name for the analysis parameters. </param>
        public MeasurementParameters(string Name)
        {
            // Created before Reset for the same reason as in the parameterless constructor: Reset
            // clears this list.
            DischargePluginProfile = new BindingList<DischargePluginPoint>();

            Reset();
            // Assigned after Reset; a null or empty name is stored as given, and Validate does not
            // reject it.
            name = Name;
        }

        #region Serializable properties

        /// <summary> Gets or sets the data version. </summary>
        /// <value> The data version. </value>
        public int DataVersion
        {
            get => dataVersion;
            set => dataVersion = value;
        }

        /// <summary> Gets or sets the name identifier. </summary>
        /// <value> The name. </value>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary> Indicates that the measurement must run without external load. </summary>
        public bool UseExternalLoad
        {
            get => useExternalLoad;
            set => useExternalLoad = value;
        }

        /// <summary> Indicates that the battery pack BMS must be read on a timed basis. </summary>
        public bool TrackBatteryBMS
        {
            get => bTrackBatteryBMS;
            set => bTrackBatteryBMS = value;
        }

        /// <summary>
        /// Gets or sets the BMS check interval. The minimum interval is 20000,
        /// 20 seconds based on boot time
        /// </summary>
        /// <value>The BMS check interval.</value>
        public int BMSCheckInterval
        {
            get => nBMSCheckIntervalMS;
            set => nBMSCheckIntervalMS = value;
        }

        /// <summary>
        /// Indicates that the battery pack BMS Log must be read.
        /// This is usefull when a FW update is performed as the new FW prevents the client programs from accessing the
        /// e-meter data and the standard parameters.
        /// </summary>
        public bool MustReadBMSLog
        {
            get => bReadBMSLog;
            set => bReadBMSLog = value;
        }

        /// <summary>
        /// Gets or sets a value indicating the analysis mode. This determines if the analysis
        /// only evaluates State-of-Charge battery properties (default) or also evaluates
        /// capacity related battery properties.
        /// </summary>
        public AnalysisMode AnalysisMode
        {
            get => analysisMode;
            set => analysisMode = value;
        }

        /// <summary> Gets or sets a value indicating whether the battery analysis must include a pre discharge analysis step. </summary>
        /// <value> True to enable must pre charge, false to disable it. </value>
        [System.Xml.Serialization.XmlIgnore]
        public bool MustPreCharge
        {
            // This reads the same DO_PRE_CHARGE flag that MustCharge tests, so pre-charge and the
            // charge test share one bit of the analysis mode.
            get => analysisMode.HasFlag(AnalysisMode.DO_PRE_CHARGE);
            set
            {
                // Setting or clearing a single flag leaves the discharge and recharge flags of the
                // analysis mode as they are.
                if (value) //add flag to analysis mode
                    analysisMode |= AnalysisMode.DO_PRE_CHARGE;
                else //remove flag from analysis mode
                    analysisMode &= ~AnalysisMode.DO_PRE_CHARGE;
            }
        }

        /// <summary> Gets a value indicating whether this charge measurement must be performed. </summary>
        /// <value> True if must charge, false if not. </value>
        public bool MustCharge => analysisMode.HasFlag(AnalysisMode.DO_PRE_CHARGE) ||
                                  analysisMode.HasFlag(AnalysisMode.DO_POST_CHARGE);

        /// <summary> Gets or sets the capacity percentage to which the battery must be charged in the pre-charge step. </summary>
        public float PreChargePercentage
        {
            get => nPreChargePercentage;
            set => nPreChargePercentage = value;
        }

        /// <summary> Gets or sets a value indicating whether the battery analysis must include a discharge step. </summary>
        /// <value> True to enable must discharge, false to disable it. </value>
        [System.Xml.Serialization.XmlIgnore]
        public bool MustDischarge
        {
            get => analysisMode.HasFlag(AnalysisMode.DO_DISCHARGE);
            set
            {
                // Only the DO_DISCHARGE bit changes; the other step flags keep their values.
                if (value) //add flag to analysis mode
                    analysisMode |= AnalysisMode.DO_DISCHARGE;
                else //remove flag from analysis mode
                    analysisMode &= ~AnalysisMode.DO_DISCHARGE;
            }
        }

        /// <summary> Gets or sets a value indicating whether the battery analysis must include a post discharge analysis step. </summary>
        /// <value> True to enable must re charge, false to disable it. </value>
        [System.Xml.Serialization.XmlIgnore]
        public bool MustReCharge
        {
            get => analysisMode.HasFlag(AnalysisMode.DO_POST_CHARGE);
            set
            {
                // Only the DO_POST_CHARGE bit changes; the other step flags keep their values.
                if (value) //add flag to analysis mode
                    analysisMode |= AnalysisMode.DO_POST_CHARGE;
                else //remove flag from analysis mode
                    analysisMode &= ~AnalysisMode.DO_POST_CHARGE;
            }
        }

        /// <summary> Gets or sets the capacity percentage to which the battery must be charged in the post-charge step. </summary>
        [System.Xml.Serialization.XmlElement("PostChargePercentage")]
        public float ReChargePercentage
        {
            get => nPostChargePercentage;
            set => nPostChargePercentage = value;
        }

        /// <summary> Gets or sets a value indicating if the analysis must measure the charge current </summary>
        public bool MeasureChargeCurrent
        {
            get => bMeasureChargeCurrent;
            set => bMeasureChargeCurrent = value;
        }

        /// <summary>
        /// Gets or sets the time it has to wait between discharging and measureing
        /// the battery again (ms).
        /// </summary>
        public int PauseBetweenDischargeAndCharge
        {
            get => nPauseBetweenDischargeAndCharge;
            set => nPauseBetweenDischargeAndCharge = value;
        }

        /// <summary>
        /// Gets or sets the times the same analysis will be performed. This will
        /// be used to determine an average value.
        /// </summary>
        public int TimesRepeatAnalysis
        {
            get => timesRepeatAnalysis;
            set => timesRepeatAnalysis = value;
        }

        /// <summary>
        /// Not used anymore. Moved to the discharge profile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Obsolete("This parameter is not used, this is included in the DischargePluginProfile")]
        public bool FinishDischarge
        {
            // The setter does nothing, so a value read from an older file is accepted and then
            // dropped.
            set { }
        }

        /// <summary>
        /// Not used anymore. Moved to the discharge profile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Obsolete("This parameter is not used")]
        public float FinishDischargeCurrent
        {
            set {}
        }

        /// <summary>
        /// Not used anymore. Moved to the discharge profile.
        /// </summary>
        [Obsolete("Moved to the ChargerParameters class")]
        public long SaveMaxiumChargeDuration
        {
            set {}
        }
        
        /// <summary>
        /// Not used anymore. We now select the charger explicit
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Obsolete("This parameter is not used anymore because we select the charger explicit")]
        public string DefaultCharger
        {
            set { }            
        }

        /// <summary>
        /// Gets or sets whether the measurement profile must be looped.
        /// This only happends if another loop of measurements indicates more
        /// time remaining.
        /// </summary>
        public bool LoopMeasurmentSteps
        {
            get => bLoopMeasurmentSteps;
            set => bLoopMeasurmentSteps = value;
        }

        /// <summary>Gets or sets whether the report must be printed automatically.</summary>
        public bool PrintReportAutomatically
        {
            get => bPrintReportAutomatically;
            set => bPrintReportAutomatically = value;
        }
        /// <summary>
        /// Gets or sets a value indicating that the analysis must be calculated along with the impedance
        /// percentage.
        /// </summary>
        public bool CalculateImpedancePercentage
        {
            // This property stores the flag that Generate sets through its
            // calculateImpedancePercentage argument.
            get => bAllowImpedanceValidation;
            set => bAllowImpedanceValidation = value;
        }
        /// <summary>
        /// Gets or sets the discharge steps. This is the actual profile which is tested on the battery.
        /// Further settings in the measurement parameters now only define the pre/post charge step.
        /// </summary>
        public BindingList<DischargePluginPoint> DischargePluginProfile
        {
            get => dischargeSteps;
            set => dischargeSteps = value;
        }
        /// <summary>
        /// Gets a value indicating whether [uses advanced plugin] which states that the battery needs to be connected
        /// throughout the analysis which means that the battery can't be switched off as a power source for the analyser
        /// </summary>
        public bool UsesAdvancedPlugin => dischargeSteps.Any(p => p.AdvancedPlugin);

        /// <summary>
        /// Gets a value indicating whether this parameters can imply a larger load on the battery then originally anticipated. This results in a validation step to validate the capacity of the battery when assuming the
        /// limits of the battery are unknown.
        /// </summary>
        public bool ValidateParameters => dischargeSteps.Count > 0 && dischargeSteps[0].ValidateParameters;

        #endregion

        /// <summary> Gets the measurement steps by parsing the textual profile property into actual instances. </summary>
        /// <param name="battery"> The battery which holds the nominal voltage and "atwork" values. </param>
        /// <returns> An array of measurement plugins instances that are the result of parsing the text plugin profile. </returns>
        public IMeasurementPlugin[] GetDischargeSteps(IBatteryParameters battery)
        {
            // A plugin instance is built for each step on every call, in profile order, so the
            // last element is the last discharge step.
            return DischargePluginProfile.Select(p => p.GetPlugin(battery)).ToArray();
        }

        /// <summary> Resets all item default parameters. </summary>
        public void Reset()
        {
            // The list must already exist; the constructors create it before calling Reset.
            dischargeSteps.Clear();
            analysisMode = AnalysisMode.MODE_FULL;
            useExternalLoad = false;
            timesRepeatAnalysis = 1;
            nPauseBetweenDischargeAndCharge = 100; // 100ms pause
            bLoopMeasurmentSteps = false;
            // This default comes from the global settings when Reset runs, so two resets can give
            // different values if the settings change in between.
            bMeasureChargeCurrent = Settings.Current.EnableChargeCurrentMeasurement;
            bPrintReportAutomatically = true;
            nPreChargePercentage = nPostChargePercentage = 100;
            bTrackBatteryBMS = false;
            bReadBMSLog = false;
            // Sixty seconds, which is above the 20 second minimum named on BMSCheckInterval.
            nBMSCheckIntervalMS = 60000;
            bAllowImpedanceValidation = true;
        }

        /// <summary>
        /// Saves the parameters to the default battery directory.
        /// </summary>
        /// <param name="name"> Name of the file, the extensions are appended automagically. </param>
        /// <param name="overwrite"></param>
        public void Save(string name, bool overwrite)
        {
            String fileName = System.IO.Path.Combine(Settings.Current.BatteryParametersFolder,
                name + Settings.Current.BatteryParameterExtension);

            // With overwrite set, an existing file is replaced without asking.
            if (!overwrite && System.IO.File.Exists(fileName))
            {
                var result = false;
                // Nothing is saved when the question cannot be asked or the user answers no; the
                // caller is not told either way.
                if (UserInteractions.TryAskQuestion(MessageType.Warning,  Strings.SaveFileExistsHeader,
                        Strings.SaveFileExistsText, out result))
                {
                    if (result)
                        InternalSave(fileName);
                }
            }
            else
            {
                InternalSave(fileName);
            }
        }

        /// <summary>
        /// Loads the specified file name.
        /// </summary>
        /// <param name="name">The name.</param>
        public static MeasurementParameters Load(string name)
        {
            String fileName = System.IO.Path.Combine(Settings.Current.BatteryParametersFolder,
                name + Settings.Current.BatteryParameterExtension);

            return InternalLoad(fileName);
        }

        /// <summary>
        /// Gets the XML.
        /// </summary>
        /// <returns></returns>
        public string GetXml()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Froms the XML.
        /// </summary>
        /// <param name="parXml">The par XML.</param>
        /// <returns></returns>
        public static MeasurementParameters FromXml(string parXml)
        {
            return parXml.Deserialize<MeasurementParameters>();
        }

        /// <summary>
        /// Validates the specified battery capabilities.
        /// </summary>
        /// <param name="ratings">The battery capabilities.</param>
        /// <exception cref="System.ArgumentException">Name not valid. The name BMS Readout is reserved. ;name</exception>
        /// <exception cref="ArgumentException">Name not valid. Name can't be undefined. ;name
        /// Name not valid. Name can't be undefined. ;name</exception>
        public void Validate(DeviceRatings ratings)
        {
            // A profile with no steps is allowed only when the run does nothing but read the BMS,
            // either by tracking it or by reading its log.
            if ( dischargeSteps.Count < 1 && !TrackBatteryBMS && !MustReadBMSLog)
                throw new ArgumentException(Strings.ParametersSanityRows);

            // The reserved name is refused only when ratings is null.
            if (ratings == null && String.Equals(Name, BmsReadoutName, StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("The name BMS Readout is reserved.");
        }

        /// <summary>
        /// Validates the specified battery capabilities.
        /// </summary>
        /// <param name="ratings">The battery capabilities.</param>
        /// <param name="battery">The battery whose estimated DC capacity will be compared to the last discharge step.
        /// </param>
        /// <exception cref="System.ArgumentException">Name not valid. The name BMS Readout is reserved.
        /// Name not valid. The last discharge step uses a current above the maximum current for the battery. ;name
        /// </exception>
        /// <exception cref="ArgumentException">Name not valid. Name can't be undefined. ;name
        /// Name not valid. Name can't be undefined. ;name
        /// Name not valid. The last discharge step uses a current above the maximum current for the battery. ;name
        ///</exception>
        public void Validate(DeviceRatings ratings, BatteryParameters battery)
        {
            Validate(ratings);
            // averageCurrent starts at 0, so an empty profile passes the checks below and returns
            // without error.
            double averageCurrent = 0, maximumCurrent, stepDuration;
            var lastDischargeStep = GetDischargeSteps(battery).LastOrDefault();
            lastDischargeStep?.GetAverageCurrent(battery, out averageCurrent, out maximumCurrent, out stepDuration);

            // The method returns without error when the last step's value is below 70% of the
            // rated capacity, when value times nominal voltage is at most 250, or when the steps
            // are looped. Example: rated 10 and nominal 36 V gives a threshold of 7; a value of 8
            // gives 288, so it throws.
            if (averageCurrent < battery.RatedCapicity * 0.7 || averageCurrent * battery.NominalVoltage <= 250 ||
                bLoopMeasurmentSteps)
                return;

            var ratedCapacity = battery.RatedCapicity;
            var ratedEnergy = battery.RatedEnergy;
            // This equals the threshold above, 70% of rated capacity, and the message reports it
            // as a current.
            var maxCurrent = battery.RatedCapicity * 0.7; // in A
            var maxPower = maxCurrent * battery.NominalVoltage; // in W

            throw new ArgumentException(Utils.Format(Strings.LastDischargeCurrentAboveNominalBattery, ratedCapacity,
                ratedEnergy, maxCurrent, maxPower));
        }

        /// <summary>
        /// Validates the equality  of the parameters.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns></returns>
        public bool Equals(MeasurementParameters p)
        {
            // With p null, the right side is null and never equals the count, so the method
            // returns false.
            if (DischargePluginProfile.Count != p?.DischargePluginProfile.Count) 
                return false; 
            // Steps are compared pairwise in order, so the same steps in a different order are not
            // equal.
            if (DischargePluginProfile.Where((t, i) => !t.Equals(p.DischargePluginProfile[i])).Any())
                return false;

            // The percentages are compared with a tolerance of 0.0001 to absorb float rounding.
            // name must not be null here. The impedance flag and the repeat count are not
            // compared.
            return dataVersion == p.dataVersion && name.Equals(p.name) && useExternalLoad == p.useExternalLoad &&
                   analysisMode == p.analysisMode && Math.Abs(nPostChargePercentage - p.nPostChargePercentage) < 0.0001 &&
                   Math.Abs(nPreChargePercentage - p.nPreChargePercentage) < 0.0001 &&
                   bTrackBatteryBMS == p.bTrackBatteryBMS && bReadBMSLog == p.bReadBMSLog &&
                   nBMSCheckIntervalMS == p.nBMSCheckIntervalMS && bLoopMeasurmentSteps == p.bLoopMeasurmentSteps &&
                   bPrintReportAutomatically == p.bPrintReportAutomatically &&
                   nPauseBetweenDischargeAndCharge == p.nPauseBetweenDischargeAndCharge &&
                   bMeasureChargeCurrent == p.bMeasureChargeCurrent;
        }

        /// <summary> Override ToString() to also show versioned string. </summary>
        /// <returns> Versioned string. </returns>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Loads the file to InternalLoad.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private static MeasurementParameters InternalLoad(string fileName)
        {
            return fileName.DeserializesFromFile<MeasurementParameters>(System.IO.FileMode.Open);
        }

        /// <summary>
        /// Saves the file to InternalSave.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void InternalSave(string fileName)
        {
            this.SerializeToFile(fileName, System.IO.FileMode.Create);
        }

        /// <summary> Generates a parameters object from a plugin. </summary>
        /// <param name="plugin"> The plugin used to make this set of parameters. </param>
        /// <param name="reChargePercentage"> The re-charge percentage. </param>
        /// <param name="modification">Modification to the standard Battery Parameters</param>
        /// <param name="calculateImpedancePercentage">set to false to force storing the parameters and profile</param>
        /// <returns> A set of battery measurement parameters tailored to the given plugin. </returns>
        public static MeasurementParameters Generate(ISingleMeasurementPlugin plugin,
          float reChargePercentage, IToleranceModification modification, bool calculateImpedancePercentage)
        {
            // The constructor already runs Reset, so these initialisers override only the listed
            // defaults.
            var measurementParams =
 new MeasurementParameters(plugin.Name)
 {
     AnalysisMode = AnalysisMode.MODE_FULL, ReChargePercentage = reChargePercentage, PrintReportAutomatically = true, TimesRepeatAnalysis = 1, TrackBatteryBMS = false, MustReadBMSLog = false, UseExternalLoad = false, MeasureChargeCurrent = Settings.Current.EnableChargeCurrentMeasurement
 };
            measurementParams.DischargePluginProfile.Add(new DischargePluginPoint(plugin));

            if (modification != null)
                measurementParams.PauseBetweenDischargeAndCharge = modification.BatteryCooldownPeriod;

            // The backing field is set directly; it is the same value that the
            // CalculateImpedancePercentage property exposes.
            measurementParams.bAllowImpedanceValidation = calculateImpedancePercentage;
            return measurementParams;
        }

        /// <summary>
        /// Builds a readout with no charge or discharge steps and an empty profile. Validate
        /// accepts it only because both BMS flags are set.
        /// </summary>
        public static MeasurementParameters GenerateBMSReadout()
        {
            // Its name is the reserved BmsReadoutName, which Validate refuses when ratings is
            // null.
            var measurementParams = new MeasurementParameters(BmsReadoutName) { AnalysisMode = AnalysisMode.NONE, ReChargePercentage = 100, PrintReportAutomatically = true, TimesRepeatAnalysis = 1, TrackBatteryBMS = true, MustReadBMSLog = true, UseExternalLoad = false, MeasureChargeCurrent = Settings.Current.EnableChargeCurrentMeasurement };

            return measurementParams;
        }
    }
    /// <summary>
    /// A list of error and solution items that skips duplicates as they are added.
    /// </summary>
    [Serializable]
    public class ErrorSolutionCollection : IEnumerable<ErrorSolutionItem>
    {
        private readonly List<ErrorSolutionItem> _errors = new List<ErrorSolutionItem>();

        public void Add(ErrorSolutionItem item)
        {
            // Duplicates are found with the item's Equals, so adding the same value again is
            // ignored. Assigning through the indexer does not check for duplicates.
            if (!_errors.Contains(item))
                _errors.Add(item);
        }

        public void Add(string error, params string[] solutions)
        {
            Add(new ErrorSolutionItem(error, solutions));
        }

        public ErrorSolutionItem this[int index]
        {
            get => _errors[index];
            set => _errors[index] = value;
        }
        public IEnumerator<ErrorSolutionItem> GetEnumerator()
        {
            return _errors.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    /// <summary>
    /// Holds the actual battery analysis data. An analysis consists of
    /// battery parameters which describe the properties of the analyzed battery,
    /// measurement parameters which describe how the measurement is completed and
    /// charger parameters which describe how the battery is charged before and
    /// after the measurement.
    /// </summary>
    [Serializable]
    public class AnalysisParameters : IAnalysisParameters
    {
        #region Fields

        private string _batterySerial;
        private string _chargerSerial;

        private string _dealerName;
        private string _customerName;
        private string _bikeName;

        private DateTime _manufacteringDate;

        private bool _basicMeasurement;
        private bool _isQuickTest;

        // Device information
        private string _softwareVersion;
        private string _testerType;
        private string _testerLicense;
        private string _testerFirmwareVersion;
        private string _testerIdentification; // This should be the analyzer's serial number.
        private string _testerChannel;

        private string _additionalText;
        private byte[] _additionalImage;

        private bool _userModified;
        private bool _clippedToDeviceRatings;

        private double _originalCurrent;
        private double _originalPower;

        private volatile BatteryParameters _batteryParameters;
        private volatile ChargerParameters _chargerParameters;
        private volatile MeasurementParameters _measurementParameters;
        
        /// <summary>
        /// Holds the data version. This can be used to asses compatibility among analysis
        /// files from different versions.
        /// </summary>
        private volatile int _dataVersion = 1;

        #endregion

        /// <summary>
        /// Flag to indicate if the analyse has been scaled down to meet the limitations
        /// </summary>
        bool _validateProfile = true;

        #region Properties

        /// <summary> Gets the list of custom analysis validators used in the results page. </summary>
        /// <value> List of custom validations. </value>
        [System.Xml.Serialization.XmlIgnore]
        public List<ICustomValidator> CustomAnalysisValidators { get; set; }

        public string[] CustomValidators
        {
            // Throws if the validator list is null. Only names are written, so a validator must be
            // found again by its name when loading.
            get => CustomAnalysisValidators.Select(s => s.Name).ToArray();
            set
                                                //serialization restores the validators as a closed set
                                                //the string value needs to be converted back to a valid item from the known bin
            {
                // Each name goes back through CustomValidator.Get, so only validators known to
                // that lookup can be restored.
                var validators = value.Select(CustomValidator.Get).ToArray();
                // Clearing and then adding back keeps the same list instance, which the
                // constructor has already created by the time deserialisation sets this.
                CustomAnalysisValidators.Clear();
                CustomAnalysisValidators.AddRange(validators);
            }
        }
        
        /// <summary>
        /// Gets or sets the data version.
        /// </summary>
        /// <value>
        /// The data version.
        /// </value>
        /// <remarks>
        /// This replaces the constant in the save-function to allow modifying the version
        /// to simulate loading different (corrupt) save files.
        /// </remarks>
        public int DataVersion { get => _dataVersion; set => _dataVersion = value; }

        /// <summary>
        /// Not serialised; it is rebuilt by UpdateAnalysisName whenever Battery, Measurement,
        /// UserModified or ClippedToDeviceRatings is set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name { get; private set; }

        /// <summary> Gets or sets the battery serial on which th.e analysis is executed. </summary>
        public string BatterySerial { get => _batterySerial; set => _batterySerial = value?.Trim(); }

        /// <summary> Gets or sets the serial of the charger used in this analysis. </summary>
        /// <value> The charger serial. </value>
        /// <remarks> This was the serialnumber of the charger. Is now also used to identify the profile selected </remarks>
        public string ChargerSerial { get => _chargerSerial; set => _chargerSerial = value?.Trim(); }

        /// <summary>
        /// Gets or sets the name of the Dealer that buys and resells the battery
        /// </summary>
        /// <Value>The Dealer name</Value>
        public string DealerName { get => _dealerName; set => _dealerName = value?.Trim(); }

        /// <summary>
        /// Gets or sets the name of the Customer that uses the battery
        /// </summary>
        /// <Value>The Customer name</Value>
        public string CustomerName { get => _customerName; set => _customerName = value?.Trim(); }

        /// <summary>
        /// Gets or sets the name of the Bike that the Battery is used for
        /// </summary>
        /// <Value>The Bike name</Value>
        public string BikeName { get => _bikeName; set => _bikeName = value?.Trim(); }

        /// <summary>
        /// Gets or sets manufacturing date of the battery
        /// </summary>
        /// <Value>manufacturing date of the battery</Value>
        public DateTime BatteryManufacturingDate  { get => _manufacteringDate; set => _manufacteringDate = value; }

        /// <summary>
        /// Instructs the analyser to validate the requested profile or to simply run it as it is
        /// </summary>
        /// <returns>True if the profile is allowed to be scaled</returns>
        public bool ValidateProfile
        {
            get => _validateProfile;
            set => _validateProfile = value;
        }
        /// <summary>
        /// Basic measurement has no SoC or impedance calulation but usage that Physical condtion and Health is more eloborate 
        /// </summary>
        /// <Value>Basic measurement</Value>
        public bool BasicMeasurment  { get => _basicMeasurement; set => _basicMeasurement = value; }

        /// <summary> Gets the name of the Software </summary>
        /// <Value> Software version </Value>
        public string SoftwareVersion  { get => _softwareVersion; set => _softwareVersion = value; }

        /// <summary> Gets the Type of system that ran the battery </summary>
        /// <value> The system </value>
        public string TesterType  { get => _testerType; set => _testerType = value; }

        /// <summary> Gets the License of system that ran the battery </summary>
        /// <value> The System license </value>
        public string TesterLicense  { get => _testerLicense; set => _testerLicense = value; }

        /// <summary> Gets the Firmware Version of the battery analyser as returned by the driver </summary>
        /// <value> Tester Firmware Version </value>
        public string TesterFirmwareVersion  { get => _testerFirmwareVersion; set => _testerFirmwareVersion = value; }

        /// <summary> Gets the ID of the battery analyser */ </summary>
        /// <value> The Tester identification </value>
        public string TesterIdentification  { get => _testerIdentification; set => _testerIdentification = value; }

        /// <summary> Gets the channel used on the machine to analyse the battery </summary>
        /// <value> Tester Channel </value>
        public string TesterChannel  { get => _testerChannel; set => _testerChannel = value; }

        /// <summary> Gets the Additional Report Text </summary>
        /// <value> Additional Text </value>
        public string AdditionalText { get => _additionalText; set => _additionalText = value?.Trim(); }

        /// <summary> Gets the Additional Report Image </summary>
        /// <value> Additional Image </value>
        public byte[] AdditionalImage { get => _additionalImage; set => _additionalImage = value; }

        /// <summary> Gets a value indicating whether this batteryanalysis has an additional image. </summary>
        /// <value> True if this battery analysis has an additional image, false if not. </value>
        [System.Xml.Serialization.XmlIgnore]
        public bool HasAdditionalImage => _additionalImage != null && _additionalImage.Length > 0;

        /// <summary> Gets a value indicating whether this analysis is a quick test. </summary>
        /// <value> True if this battery analysis was produced by a quick test, false if not. </value>
        public bool IsQuickTest { get => _isQuickTest; set => _isQuickTest = value; }

        /// <summary>
        /// Gets or sets a value indicating whether the analysis was modified by the user (e.g. through
        /// modification of the capacity condition).
        /// </summary>
        public bool UserModified { get => _userModified; set { _userModified = value; UpdateAnalysisName(); }}

        /// <summary> Gets or sets a value indicating whether the analysis was clipped to properties of device. </summary>
        /// <value> True if clipped to device ratings, false if not. </value>
        public bool ClippedToDeviceRatings { get => _clippedToDeviceRatings; set { _clippedToDeviceRatings = value; UpdateAnalysisName(); }}

        /// <summary> Gets a value indicating whether this battery analysis has customer information. </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool HasCustomerInformation => _dealerName.IsSet() || _customerName.IsSet() || _bikeName.IsSet();

        /// <summary> Gets or sets the original average current. </summary>
        /// <value> The original average current. </value>
        public double OriginalCurrent { get => _originalCurrent; set => _originalCurrent = value; }

        /// <summary> Gets or sets the original average power. </summary>
        /// <value> The original average power. </value>
        public double OriginalPower { get => _originalPower; set => _originalPower = value; }

        #endregion

        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="AnalysisParameters" /> class. </summary>
        public AnalysisParameters()
        {
            Reset();
        }

        #endregion

        #region Public Methods

        /// <summary> Resets all item default parameters. </summary>
        public void Reset()
        {
            Name = "";
            _batterySerial = "";
            _chargerSerial = "";
            _dealerName = "";
            _customerName = "";
            _bikeName = "";
            // The current time is used as the default, so a freshly reset object never compares
            // equal on this field across calls.
            _manufacteringDate = DateTime.Now;
            _validateProfile = true;
            _basicMeasurement = false;
            _userModified = false;
            _isQuickTest = false;
            _softwareVersion = "";
            _testerType = "";
            _testerLicense = "";
            _testerFirmwareVersion = "";
            _testerIdentification = ""; 
            _testerChannel = "";
            _additionalText = "";
            // An empty array rather than null, so HasAdditionalImage reports false.
            _additionalImage = new byte[0];
            _batteryParameters = new BatteryParameters();
            _chargerParameters = new ChargerParameters(Strings.strDefault);
            _measurementParameters = new MeasurementParameters(Strings.strDefault);

            // The list is replaced after being cleared, so anyone holding the old list sees it
            // emptied.
            CustomAnalysisValidators?.Clear();
            CustomAnalysisValidators = new List<ICustomValidator>();
        }

        /// <summary> Sets device variables in the average parameters. </summary>
        /// <param name="device"> The device. </param>
        /// <param name="channel"> The channel. </param>
        public void SetDeviceVariables(Logic.Devices.IMeasurementDevice device,
          Core.Devices.Channels.ICombinedChannel channel)
        {
            SoftwareVersion = LogicRelease.CompleteVersion;
            TesterType = device.DeviceInfo.DriverInfo.ProductName;
            TesterLicense = device.License.Name;
            TesterFirmwareVersion = device.DeviceVersion.FirmwareString;
            TesterIdentification = device.FullName;
            // The channel ID is turned into a letter: ID 0 gives "A", ID 2 gives "C".
            TesterChannel = $"{(char) ('A' + (int) channel.ID)}";
        }

        /// <summary>
        /// Only copies the battery parameters in the analysis.
        /// </summary>
        /// <param name="bp"> The battery parameters. </param>
        /// <remarks>
        /// This is required to ensure the manager knows about existing
        /// battery types.
        /// </remarks>
        public void SetBattery_NoChrgNoMeas(BatteryParameters bp)
        {
            // A clone is stored, and its chargers and measurements are then removed, so the
            // caller's object is left unchanged.
            _batteryParameters = (BatteryParameters) bp.Clone();
            _batteryParameters.ClearChargers();
            _batteryParameters.ClearMeasurements();
        }


        /// <summary> Validates the device ratings and clips the analysis mode if required. </summary>
        /// <param name="ratings"> The rating parameters. </param>
        public void Validate(DeviceRatings ratings)
        {
            // Without ratings nothing is checked, so the reserved-name check in
            // MeasurementParameters never runs from here.
            if (ratings == null)
                return;

            _batteryParameters?.Validate(ratings);
            _chargerParameters?.Validate(ratings);
            _measurementParameters?.Validate(ratings);
        }

        /// <summary> Scale down battery measurement to meet the device ratings. </summary>
        /// <param name="factor"> The factor to use when scaling down. </param>
        /// <param name="originalAverageCurrent"> The original average current. </param>
        /// <param name="originalAveragePower"> The original average power. </param>
        public void ScaleDown(double factor, double originalAverageCurrent, double originalAveragePower)
        {
            // ToList copies the profile, so updating a point inside the loop does not disturb the
            // iteration.
            _measurementParameters.DischargePluginProfile
                                  .ToList()
                                  .ForEach(dpp =>
                                           {
                                               var plugin = dpp.GetPlugin(_batteryParameters);
                                               plugin.ScaleDown(factor);
                                               // The scaled plugin is written back into its point;
                                               // without this step the scaling would be lost.
                                               dpp.Update(plugin);
                                           });

            // Setting this through the property also adds the clipped note to the analysis name.
            ClippedToDeviceRatings = true;
            OriginalCurrent = originalAverageCurrent;
            OriginalPower = originalAveragePower;
        }

        #endregion

        #region Invisble Serializable Properties

        /// <summary> Gets or set the battery parameters. </summary>
        /// <value> The current battery parameters. </value>
        public BatteryParameters Battery
        {
            get => _batteryParameters;
            set
            {
                _batteryParameters = value;
                UpdateAnalysisName();
            }
        }

        ///<summary> Gets or set the battery parameters. </summary>
        ///<value> The current battery parameters. </value>
        [System.Xml.Serialization.XmlIgnore]
        public IBatteryParameters BatteryParams => _batteryParameters;

        ///<summary> Gets or set the charger parameters. </summary>
        ///<value> The current charger parameters. </value>
        public ChargerParameters Charger
        {
            get => _chargerParameters;
            // Throws on null. A clone is stored, so later changes to the caller's object do not
            // reach this analysis. This setter does not refresh the analysis name.
            set => _chargerParameters = (ChargerParameters) value.Clone();
        }

        /// <summary> Gets or set the charger parameters. </summary>
        /// <value> The current charger parameters. </value>
        [System.Xml.Serialization.XmlIgnore]
        public IChargerParameters ChargerParams => _chargerParameters;

        /// <summary> Gets or sets the measurement parameters. </summary>
        /// <value> The current measurement parameters. </value>
        public MeasurementParameters Measurement
        {
            get => _measurementParameters;
            set
            {
                // A clone is stored and the name is rebuilt from the clone's name.
                _measurementParameters = (MeasurementParameters) value.Clone();
                UpdateAnalysisName();
            }
        }

        /// <summary> Gets or sets the measurement parameters. </summary>
        /// <value> The current measurement parameters. </value>
        [System.Xml.Serialization.XmlIgnore]
        public IMeasurementParameters MeasurementParams => _measurementParameters;

        /// <summary> Gets the average current. </summary>
        /// <value> The average current. </value>
        /// <exception cref="ArgumentNullException"> Thrown when No discharge steps provided. </exception>
        [System.Xml.Serialization.XmlIgnore]
        public double AverageCurrent
        {
            get
            {
                var dischargingSteps = _measurementParameters.GetDischargeSteps(_batteryParameters);
                if (dischargingSteps == null)
                    throw new ArgumentNullException(@"No discharge steps provided");

                double totalDuration = 0, avgCurr = 0;
                foreach (var step in dischargingSteps)
                {
                    // Each step's average is weighted by its duration. Example: averages of 2 and 4
                    // with weights 1 and 3 give (2+12)/4 = 3.5.
                    step.GetAverageCurrent(_batteryParameters, out var avg, out var maximumCurrent, out var stepDuration);
                    avgCurr += avg*stepDuration;
                    totalDuration += stepDuration;
                }

                // With no steps, or with all weights zero, this divides 0 by 0 and returns NaN
                // rather than throwing.
                avgCurr /= totalDuration;
                return avgCurr;
            }
        }

        /// <summary> Gets the average current. </summary>
        /// <value> The average current. </value>
        /// <exception cref="ArgumentNullException"> Thrown when No discharge steps provided. </exception>
        [System.Xml.Serialization.XmlIgnore]
        public double MaximumCurrent
        {
            get
            {
                var dischargingSteps = _measurementParameters.GetDischargeSteps(_batteryParameters);
                if (dischargingSteps == null)
                    throw new ArgumentNullException("No discharge steps provided");

                double maxCurrent = 0;
                foreach (var step in dischargingSteps)
                {
                    step.GetAverageCurrent(_batteryParameters, out var avg, out var stepMaximumCurrent, out var stepDuration);
                    // This takes the largest maximum current over all steps; with no steps it
                    // returns 0.
                    maxCurrent = Math.Max(stepMaximumCurrent, maxCurrent);
                }

                return maxCurrent;
            }
        }

        #endregion

        #region Private Methods

        /// <summary> Updates the analysis name. </summary>
        private void UpdateAnalysisName()
        {
            // Battery and Measurement must both be set; a null model name or measurement name
            // leaves that side of " - " empty.
            Name = Utils.Format("{0} - {1}", Battery.ModelName?.Trim(), Measurement.Name?.Trim());

            var additions = new List<string>();
            if (_userModified)
                additions.Add(Strings.UserModified);
            if (_clippedToDeviceRatings)
                additions.Add(Strings.ClippedToDeviceRatings);

            if (!additions.Any()) return;
            var additionalText = string.Join(", ", additions.ToArray());
            // Example: "M - Default (User modified, Clipped)" when both flags are set.
            Name += Utils.Format(" ({0})", additionalText);
        }
        #endregion
    }
}
