/*
 * Holds one battery type's ratings, limits, tolerances, pictures and its lists of charger and
 * measurement profiles, and stores it as one XML file per model name in the configured battery
 * folder. Files are read through InternalLoad, which may move a file so its name matches the model
 * name stored inside it. Callers then run Update to bring older data up to CURRENT_VERSION one
 * step at a time. FileSave reloads the file on disk and compares it with Equals to decide whether
 * to write, ask the user or do nothing, and InternalSave respects the read-only attribute. A BMS
 * plugin is looked up lazily from BMSChip and cached until that name changes, while static helpers
 * pick a VoltageRange for a voltage and Generate builds a custom profile from a few ratings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Properties;
using BelnoRo.Logic.Windows;
using BelnoRo.Text;

namespace BelnoRo.Logic.Data
{
    /// <summary>
    /// Fields are volatile, so each single read or write is seen by other threads, but a pair of
    /// reads such as a value and its tolerance can still come from different moments. Only public
    /// properties with getters and setters, plus the getter-only lists, go through XmlSerializer;
    /// the pictures are stored as raw bytes.
    /// </summary>
    [Serializable]
    public class BatteryParameters : IBatteryParameters, IEquatable<BatteryParameters>
    {
        #region Version History
        // VERSION HISTORY
        // 2 - Added tolerances
        // 3 - Changed FileLoad, FileSave and MayUpdate to static methods
        // 4 - Added [New] Picture and [Modified] ChargeParameters.Picture changes.
        // 5 - Nothing changed.
        // 6 - Changed the Image setter and generator such a random image is not generated anymore.
        // 7 - Updated chip name EvvaVex with/without V36 to new naming
        // 8 - Updated measure for before/after discharge current
        // 9 - Added option to engage and keep trickle charge when max voltage is reached
        #endregion
        
        private const int CURRENT_VERSION = 9;

        /// <summary>
        /// Starts at CURRENT_VERSION, so a new object needs no migration and a file with no
        /// DataVersion element keeps this value when XmlSerializer fills the object. Update
        /// compares against it and raises it one step per loop pass.
        /// </summary>
        private volatile int _dataVersion = CURRENT_VERSION;

        private volatile string _brand;
        private volatile string _modelName;
        private volatile string _barCodeMatch;
        private volatile BatteryChemistry _chemistry;

        private volatile float _nominalVoltage;
        private volatile float _minimalVoltage;
        private volatile float _ratedCapacity;
        private volatile float _ratedEnergy;
        private volatile float _ratedImpedance;
        private volatile bool _minimumVoltageEndsTest;

        private volatile float _maximumDischargeTemperature;
        private volatile float _maximumChargeTemperature;
        private volatile string _bmsChipName;
        private volatile byte _bmsChipAddress;
        private volatile float _minimumChargeCurrent;
        private volatile int _trickleChargeDurationAfterIMin;
        private volatile int _trickleChargeTimeAfterVMax;

        private volatile float _maximumContinuesCurrent;
        private volatile float _maximumPeakCurrent;
        private volatile int _peakDuration;

        private volatile float _capacityTolerance;
        private volatile float _energyTolerance;
        private volatile float _impedanceTolerance;
        private volatile float _cutOffVoltageTolerance;
        private volatile string _additionalMessage;

        private volatile bool _batteryIsRatedInEnergy;

        /// <summary>
        /// The list instances are created in Reset and are only replaced by another Reset;
        /// ClearChargers, ClearMeasurements and the XML reader work on the same instance.
        /// </summary>
        private volatile List<ChargerParameters> _chargers;
        private volatile List<MeasurementParameters> _measurments;

        /// <summary>
        /// Encoded image bytes; null means the default battery image is in use. Picture converts to
        /// and from these bytes, and ImageByteArray exposes them to XML.
        /// </summary>
        private byte[] _rawPicture;
        private byte[] _connectorPicture;

        /// <summary>
        /// Cached result of the plugin lookup for _bmsChipName. It is not part of the stored data
        /// and is filled on first use by SearchForBMS.
        /// </summary>
        [NonSerialized]
        private IBMSPlugin _bmsPlugin;
        /// <summary>
        /// True once a lookup has run for the current chip name, even when it found nothing, so a
        /// missing plugin is not searched for again until BMSChip is set to another name.
        /// </summary>
        [NonSerialized]
        private bool _searchedForBMS;

        public const double DefaultPeakDischargeFactor = 1.6;
        public const double MaximumDefaultPeakDischargeCurrent = 16f;

        /// <summary>
        /// Generate multiplies the rated capacity by this to get the continuous current, so 10 Ah
        /// gives 7 A.
        /// </summary>
        public const double DefaultNominalDischargeFactor = 0.7;
        public const double MaximumDefaultNominalDischargeCurrent = 14f;

        public const int MinimumMotorDischargePower = 250;

        /// <summary>
        /// Ordered by rising nominal voltage. Both lookup methods scan in this order, so the order
        /// decides ties. Entries after the first two are built from a bare cell count through
        /// SerialCells' explicit conversion.
        /// </summary>
        public static readonly VoltageRange[] VoltageRanges =
        {
            new VoltageRange(6.0f, new SerialCells(1, 5.0, 6.0, 6.0, 8.44, 8.00)),
            new VoltageRange(7.2f, new SerialCells(2, 3.1, 3.5, 3.6, 4.66, 4.1)),
            new VoltageRange(12f, (SerialCells)3),
            new VoltageRange(16f, (SerialCells)4),
            new VoltageRange(18f, (SerialCells)5),
            new VoltageRange(24f, (SerialCells)6, (SerialCells)7, (SerialCells)8),
            new VoltageRange(36f, (SerialCells)9, (SerialCells)10, (SerialCells)11),
            new VoltageRange(48f, (SerialCells)12, (SerialCells)13),
            new VoltageRange(52f, (SerialCells)14, (SerialCells)15),
            new VoltageRange(60f, (SerialCells)16, (SerialCells)17, (SerialCells)18),
            new VoltageRange(72f, (SerialCells)19, (SerialCells)20, (SerialCells)21),
            new VoltageRange(88f, (SerialCells)22, (SerialCells)23, (SerialCells)24)
        };

        #region Open members

        /// <summary>
        /// Reset fills every field with defaults and creates the empty lists, so an object made
        /// here, including by XmlSerializer before it reads a file, never has null lists or null
        /// text fields.
        /// </summary>
        public BatteryParameters()
        {
            Reset();
        }

        #region Formatting

        public int DataVersion
        {
            get { return _dataVersion; }
            set { _dataVersion = value; }
        }

        public string Brand
        {
            get { return _brand; }
            set { _brand = value; }
        }

        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }

        public string BarCodeMatch
        {
            get { return _barCodeMatch; }
            set { _barCodeMatch = value; }
        }

        public BatteryChemistry Chemistry
        {
            get { return _chemistry; }
            set { _chemistry = value; }
        }

        public float NominalVoltage
        {
            get { return _nominalVoltage; }
            set { _nominalVoltage = value; }
        }

        public float RatedCapicity
        {
            get { return _ratedCapacity; }
            set { _ratedCapacity = value; }
        }

        public float RatedEnergy
        {
            get { return _ratedEnergy; }
            set { _ratedEnergy = value; }
        }

        public float MinimumVoltage
        {
            get { return _minimalVoltage; }
            set { _minimalVoltage = value; }
        }

        public bool MinimumVoltageEndTest
        {
            get { return _minimumVoltageEndsTest; }
            set { _minimumVoltageEndsTest = value; }
        }

        public int TrickleChargeDurationAfterMaxVoltage
        {
            get { return _trickleChargeTimeAfterVMax; }
            set { _trickleChargeTimeAfterVMax = value; }
        }

        [XmlIgnore]
        public float LowestBatteryFullLevel
        {
            set
            {
            }
        }

        public float MinimumChargeCurrent
        {
            get { return _minimumChargeCurrent; }
            set { _minimumChargeCurrent = value; }
        }

        public int TrickleChargeDurationAfterMinChargeCurrent
        {
            get { return _trickleChargeDurationAfterIMin; }
            set { _trickleChargeDurationAfterIMin = value; }
        }

        public float MaximumContinuesCurrent
        {
            get { return _maximumContinuesCurrent; }
            set { _maximumContinuesCurrent = value; }
        }

        public float MaximumPeakCurrent
        {
            get { return _maximumPeakCurrent; }
            set { _maximumPeakCurrent = value; }
        }

        public int PeakDuration
        {
            get { return _peakDuration; }
            set { _peakDuration = value; }
        }

        /// <summary>
        /// Stored under the element name MaximumTemperature, so files using that name fill this
        /// property.
        /// </summary>
        [XmlElement("MaximumTemperature")]
        public float MaximumDischargeTemperature
        {
            get { return _maximumDischargeTemperature; }
            set { _maximumDischargeTemperature = value; }
        }

        public float MaximumChargeTemperature
        {
            get { return _maximumChargeTemperature; }
            set { _maximumChargeTemperature = value; }
        }

        /// <summary>
        /// Changing the name clears the lookup flag so the next BMS query searches again. Setting
        /// the same name keeps the cached plugin.
        /// </summary>
        public string BMSChip
        {
            get { return _bmsChipName; }
            set
            {
                if (_bmsChipName != value)
                {
                    _searchedForBMS = false;
                }
                _bmsChipName = value;
            }
        }

        /// <summary>
        /// Triggers the lazy lookup on first read, then reports whether a plugin was found for the
        /// current chip name.
        /// </summary>
        public bool HasBMS
        {
            get
            {
                SearchForBMS();
                return _bmsPlugin != null;
            }
        }

        /// <summary>
        /// False when no plugin exists for the chip; otherwise the plugin decides.
        /// </summary>
        public bool ForceBMSTracking
        {
            get
            {
                SearchForBMS();
                return _bmsPlugin?.RequiresTracking ?? false;
            }
        }

        /// <summary>
        /// True only when the found plugin also implements the event-log interface.
        /// </summary>
        public bool BMSCanReadLog
        {
            get
            {
                SearchForBMS();
                return _bmsPlugin is IBMSEventLogPlugin;
            }
        }

        /// <summary>
        /// Returns the one cached plugin instance held by this object, so every caller shares it. A
        /// non-null channel rebinds that instance to the channel and slot through its Reset, which
        /// affects any earlier caller still holding it.
        /// </summary>
        public bool TryGetBMSInterface(out IBMSPlugin plugin, IBMSChannel channel, IBatterySlotBase batterySlot)
        {
            plugin = null;
            SearchForBMS();
            plugin = _bmsPlugin;
            if (plugin == null)
            {
                return false;
            }
            // With a null channel the plugin is returned without being reset, which lets a caller
            // just check for support.
            if (channel != null)
            {
                plugin.Reset(channel, batterySlot);
            }
            return true;
        }

        /// <summary>
        /// Runs the lookup at most once per chip name. The out argument overwrites _bmsPlugin, so a
        /// failed lookup after a name change leaves it null rather than keeping the previous chip's
        /// plugin.
        /// </summary>
        private void SearchForBMS()
        {
            if (_searchedForBMS)
            {
                return;
            }
            // The flag is set before the lookup, so a lookup that finds nothing is not repeated on
            // every property read.
            _searchedForBMS = true;
            PluginManager.TryGetBMSPluginFor(_bmsChipName, Settings.Current.GetNewSettingsHandler(), out _bmsPlugin);
        }

        public byte BMSAddress
        {
            get { return _bmsChipAddress; }
            set { _bmsChipAddress = value; }
        }

        public float RatedImpedance
        {
            get { return _ratedImpedance; }
            set { _ratedImpedance = value; }
        }

        /// <summary>
        /// The four tolerance properties are percentages, stored under the element names given
        /// here. The GetLower and GetUpper limit methods below scale the rated values by them.
        /// </summary>
        [XmlElement("RatedCapicityErrorTolerance")]
        public float CapacityTolerance
        {
            get { return _capacityTolerance; }
            set { _capacityTolerance = value; }
        }

        [XmlElement("RatedEnergyErrorTolerance")]
        public float EnergyTolerance
        {
            get { return _energyTolerance; }
            set { _energyTolerance = value; }
        }

        [XmlElement("RatedImpedanceErrorTolerance")]
        public float ImpedanceTolerance
        {
            get { return _impedanceTolerance; }
            set { _impedanceTolerance = value; }
        }

        [XmlElement("RatedCutOffVoltageTolerance")]
        public float CutOffVoltageTolerance
        {
            get { return _cutOffVoltageTolerance; }
            set { _cutOffVoltageTolerance = value; }
        }

        [XmlElement("AdditionalReportMessage")]
        public string AdditionalMessage
        {
            get { return _additionalMessage; }
            set { _additionalMessage = value; }
        }

        public bool BatteryRatedInEnergy
        {
            get { return _batteryIsRatedInEnergy; }
            set { _batteryIsRatedInEnergy = value; }
        }

        /// <summary>
        /// Returns the live list, so adding or removing items changes this profile; XmlSerializer
        /// fills it through this getter since there is no setter.
        /// </summary>
        public List<ChargerParameters> AvailableChargers
        {
            get { return _chargers; }
        }

        /// <summary>
        /// Builds a new list on every call: adding to or removing from the result leaves the stored
        /// list alone, but the items are the same objects, so changing one changes the profile.
        /// </summary>
        [XmlIgnore]
        public IList<IChargerParameters> Chargers
        {
            get { return _chargers.Cast<IChargerParameters>().ToList(); }
        }

        public List<MeasurementParameters> AvailableMeasurements
        {
            get { return _measurments; }
        }

        [XmlIgnore]
        public IList<IMeasurementParameters> Measurements
        {
            get { return _measurments.Cast<IMeasurementParameters>().ToList(); }
        }

        /// <summary>
        /// Not stored in XML directly; it converts to and from _rawPicture. Reading gives the
        /// default image when no bytes are set, and null if the stored bytes cannot be decoded.
        /// </summary>
        [XmlIgnore]
        public Image Picture
        {
            get
            {
                try
                {
                    // Each read decodes the bytes into a new Image, so callers get a separate
                    // object on every call.
                    return (_rawPicture == null) ? Resources.DefaultBatteryImage : Image.FromStream(new MemoryStream(_rawPicture));
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    // An image equal to the default is stored as null, so a profile showing the
                    // default image does not carry its bytes and HasCustomImage stays false.
                    if ((value != null) && !Utils.EqualImages(Resources.DefaultBatteryImage, value))
                    {
                        // The type converter for the image's runtime type turns it into encoded
                        // bytes; if that conversion throws InvalidOperationException, the catch
                        // below keeps the previous bytes.
                        TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
                        _rawPicture = (byte[])converter.ConvertTo(value, typeof(byte[]));
                    }
                    else
                    {
                        _rawPicture = null;
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// The form actually written to XML, as base64 under the element name Picture.
        /// </summary>
        [XmlElement("Picture")]
        public byte[] ImageByteArray
        {
            get { return _rawPicture; }
            set { _rawPicture = value; }
        }

        /// <summary>
        /// Works the same way as Picture, with _connectorPicture, including the fallback to the
        /// default battery image and null on bytes that cannot be decoded.
        /// </summary>
        [XmlIgnore]
        public Image ConnectorPicture
        {
            get
            {
                try
                {
                    return (_connectorPicture == null) ? Resources.DefaultBatteryImage : Image.FromStream(new MemoryStream(_connectorPicture));
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    if ((value != null) && !Utils.EqualImages(Resources.DefaultBatteryImage, value))
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
                        _connectorPicture = (byte[])converter.ConvertTo(value, typeof(byte[]));
                    }
                    else
                    {
                        _connectorPicture = null;
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        [XmlElement("ConnectorPicture")]
        public byte[] ConnectorImageByteArray
        {
            get { return _connectorPicture; }
            set { _connectorPicture = value; }
        }

        /// <summary>
        /// Looks only at the main picture; a custom connector picture does not make this true.
        /// </summary>
        [XmlIgnore]
        public bool HasCustomImage => _rawPicture != null;

        #endregion

        /// <summary>
        /// Rated value reduced by the tolerance percentage: with the defaults 250 Wh and 20 %, 250
        /// × 80 / 100 gives 200 Wh.
        /// </summary>
        public float GetLowerLimitEnergy()
        {
            return _ratedEnergy*((100 - _energyTolerance)/100.0f);
        }

        public float GetLowerLimitCapicity()
        {
            return _ratedCapacity * ((100 - _capacityTolerance)/100.0f);
        }

        /// <summary>
        /// The impedance limit is an upper bound, so the tolerance is added: 150 with 20 % gives
        /// 180.
        /// </summary>
        public float GetUpperLimitImpedance()
        {
            return _ratedImpedance * ((100 + _impedanceTolerance)/100.0f);
        }

        /// <summary>
        /// With the default minimum voltage 19 V and 20 % tolerance: 19 × 0.8 = 15.2 V.
        /// </summary>
        public float GetLowerLimitCutOffVoltage()
        {
            return _minimalVoltage * ((100 - _cutOffVoltageTolerance)/100.0f);
        }

        /// <summary>
        /// Uses twice the cut-off tolerance: 19 V with 20 % becomes 19 × (100 − 40) / 100 = 11.4 V.
        /// A tolerance of 50 or more gives zero or a negative value.
        /// </summary>
        public float GetBatteryOffCutOffVoltage()
        {
            return _minimalVoltage*((100 - (_cutOffVoltageTolerance*2))/100.0f);
        }

        /// <summary>
        /// Same base and tolerance as the lower limit: 19 × 1.2 = 22.8 V.
        /// </summary>
        public float GetUpperLimitCutOffVoltage()
        {
            return _minimalVoltage * ((100 + _cutOffVoltageTolerance)/100.0f);
        }

        /// <summary>
        /// Empties the live list in place, so anything holding AvailableChargers sees the change.
        /// </summary>
        internal void ClearChargers()
        {
            _chargers.Clear();
        }

        internal void ClearMeasurements()
        {
            _measurments.Clear();
        }

        /// <summary>
        /// Migrates data loaded from an older version one version at a time until DataVersion
        /// reaches CURRENT_VERSION, and returns true if any step ran, so the caller knows to save.
        /// The optional charger and measurement are migrated only in the step from version 1; they
        /// are handled beside the lists, so one that is not in the lists still gets that step.
        /// Example: data at version 7 clamps the cut-off tolerance, moves to 8, turns on
        /// charge-current measuring, reaches 9 and returns true; data already at version 9 returns
        /// false untouched.
        /// </summary>
        public bool Update(ChargerParameters charger = null, MeasurementParameters measurement = null)
        {
            bool bDirty = false;
            // A version with no case below, such as 5, only has its number raised, so the loop
            // always ends once DataVersion reaches CURRENT_VERSION.
            while (DataVersion < CURRENT_VERSION)
            {
                switch (DataVersion)
                {
                    // Version 1 data: works out each charger's average charge time from the rated
                    // capacity and marks it as charger data version 2. It also clears the recharge
                    // percentage of measurements that do not post-charge, fills in an empty chip
                    // name and derives the energy.
                    case 1:
                        if (charger != null)
                        {
                            charger.CalculateAverageChargeTime(RatedCapicity);
                            charger.DataVersion = 2;
                        }
                        foreach (var chargerParameter in AvailableChargers)
                        {
                            chargerParameter.CalculateAverageChargeTime(RatedCapicity);
                            chargerParameter.DataVersion = 2;
                        }

                        if (measurement != null)
                        {
                            if (!measurement.AnalysisMode.HasFlag(AnalysisMode.DO_POST_CHARGE))
                            {
                                measurement.ReChargePercentage = 0f; // Value was not actively used in previous version
                            }
                            measurement.DataVersion = 2;
                        }
                        foreach (var measurementParameters in AvailableMeasurements)
                        {
                            if (!measurementParameters.AnalysisMode.HasFlag(AnalysisMode.DO_POST_CHARGE))
                            {
                                measurementParameters.ReChargePercentage = 0f; // Value was not actively used in previous version
                            }
                            measurementParameters.DataVersion = 2;
                        }

                        // Gives an empty chip name the localized "none" text; this goes through
                        // the BMSChip setter, so a later BMS query looks the plugin up again.
                        if (string.IsNullOrEmpty(BMSChip))
                        {
                            BMSChip = Strings.GeneralNone;
                        }

                        // Energy is rebuilt from capacity and nominal voltage: 10 Ah at 24 V gives
                        // 240 Wh.
                        RatedEnergy = this.RatedCapicity*this.NominalVoltage;
                        break;
                    // Version 2 data: every measurement gets a 15 pause between discharge and
                    // charge, and one with at most one discharge profile step stops looping its
                    // steps.
                    case 2:
                        LowestBatteryFullLevel = AvailableChargers.Any() ? AvailableChargers.First().GetLowerLimitChargeVoltage() : NominalVoltage;

                        foreach (var measurementParameters in AvailableMeasurements)
                        {
                            measurementParameters.PauseBetweenDischargeAndCharge = 15;
                            if (measurementParameters.DischargePluginProfile.Count <= 1)
                            {
                                measurementParameters.LoopMeasurmentSteps = false;
                            }
                        }
                        break;
                    // Version 3 data: renames two stored chip names. The field is written
                    // directly, not through BMSChip, so the lookup flag is left as it was.
                    case 3:
                    {
                        if (!string.IsNullOrEmpty(_bmsChipName))
                        {
                            switch (_bmsChipName)
                            {
                                case "BQ2060A":
                                    _bmsChipName = "BQ2060";
                                    break;
                                case "BQ2013H":
                                    _bmsChipName = "BQ2031H";
                                    break;
                            }
                        }
                        break;
                    }
                    // Version 4 data: assigning each picture to itself sends it through the
                    // setter, so pictures equal to the default image are dropped to null, for the
                    // battery and for every charger.
                    case 4:
                    {
                        Picture = Picture;
                        foreach (var chargerParameters in AvailableChargers)
                        {
                            chargerParameters.Picture = chargerParameters.Picture;
                        }
                        break;
                    }
                    // Version 6 data: maps two old chip names to their new ones, again writing the
                    // field directly.
                    case 6:
                    {
                        if (!string.IsNullOrEmpty(_bmsChipName))
                        {
                            switch (_bmsChipName)
                            {
                                case "BQ2060_EvvaVex":
                                    _bmsChipName = "EvvaVex_7S";
                                    break;
                                case "BQ2060_EvvaVex_v36":
                                    _bmsChipName = "EvvaVex_10S";
                                    break;
                            }
                        }
                        break;
                    }
                    // Version 7 data: when reaching the minimum voltage does not end the test, a
                    // cut-off tolerance above 10 % is lowered to 10 %; otherwise it is kept.
                    case 7:
                    {
                        if (!MinimumVoltageEndTest)
                        {
                            if (CutOffVoltageTolerance > 10)
                            {
                                CutOffVoltageTolerance = 10;
                            }
                        }
                        break;
                    }
                    // Version 8 data: Measurements builds a new list, but its items are the stored
                    // measurement objects, so setting MeasureChargeCurrent and measurement data
                    // version 3 here changes the profile itself.
                    case 8:
                    {
                        Measurements.Cast<MeasurementParameters>().ForEach(m =>
                        {
                            m.MeasureChargeCurrent = true;
                            m.DataVersion = 3;
                        });

                        break;
                    }
                }
                // Runs after every step, including versions that have no case, so each pass moves
                // exactly one version forward.
                DataVersion++;
                bDirty = true;
            }
            return bDirty;
        }

        /// <summary>
        /// Puts back every default value and creates new empty charger and measurement lists,
        /// dropping any shared with callers. It does not change DataVersion or the cached BMS
        /// plugin.
        /// </summary>
        public void Reset()
        {
            _modelName = "";
            _brand = "";
            _barCodeMatch = "";
            _chemistry = BatteryChemistry.LiIon;

            _nominalVoltage = 24f;
            _ratedCapacity = 10f;
            _ratedEnergy = 250f;
            _minimalVoltage = 19f;
            _minimumVoltageEndsTest = true;
            _trickleChargeTimeAfterVMax = 45;

            _minimumChargeCurrent = 0.15f;
            _trickleChargeDurationAfterIMin = 45;
            
            _maximumContinuesCurrent = 10f;
            _maximumPeakCurrent = 16f;
            _peakDuration = 10;
            _maximumDischargeTemperature = 90f;
            _maximumChargeTemperature = 75f;

            _ratedImpedance = 150f;
            _bmsChipName = "";

            _capacityTolerance = 20f;
            _impedanceTolerance = 20f;
            _cutOffVoltageTolerance = 20f;
            // Energy tolerance copies the capacity tolerance value, 20 %, at this point; later
            // changes to either do not affect the other.
            _energyTolerance = _capacityTolerance;
            _additionalMessage = "";

            _batteryIsRatedInEnergy = false;
            // Goes through the setter, which stores null for the default image, so after Reset
            // both picture byte fields are null.
            Picture = Resources.DefaultBatteryImage;
            ConnectorPicture = Resources.DefaultBatteryImage;

            _chargers = new List<ChargerParameters>();
            _measurments = new List<MeasurementParameters>();
        }

        #region Loading

        /// <summary>
        /// Builds the file path from the current model name: name plus the configured extension,
        /// with characters not allowed in file names replaced by '_', inside the battery parameters
        /// folder. Renaming the model therefore changes the path.
        /// </summary>
        public string FullPath()
        {
            string filePath = _modelName + Settings.Current.BatteryParameterExtension;
            filePath = PathSanitizer.SanitizeFilename(filePath, '_');
            filePath = Path.Combine(Settings.Current.BatteryParametersFolder, filePath);
            return filePath;
        }

        /// <summary>
        /// Returns false only when the file exists and is marked read-only; a missing file counts
        /// as updatable.
        /// </summary>
        public bool MayUpdate()
        {
            if (File.Exists(FullPath()) && new FileInfo(FullPath()).IsReadOnly)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether to write this profile to FullPath. A missing file is always written.
        /// When the stored copy differs, it is written if overwriteAllowed is true; otherwise the
        /// user is asked and the file is written only if the question was answered with yes. When
        /// the stored copy is equal, it is written only if overwriteAllowed is true. force is
        /// passed on so InternalSave can ignore the read-only attribute.
        /// </summary>
        public void FileSave(bool overwriteAllowed, bool force)
        {
            BatteryParameters existingParam = null;
            bool mustWrite = false;

            // Loading goes through LoadProfile, which may move the file if the model name stored
            // inside it differs from its file name.
            if (File.Exists(FullPath()))
            {
                existingParam = LoadProfile(_modelName);
            }
            if (existingParam == null)
            {
                mustWrite = true;
            }

            if (!mustWrite) // file exists
            {
                // Equals also compares DataVersion, pictures and the order of chargers and
                // measurements, so any difference there counts as a change.
                if (!existingParam.Equals(this))
                {
                    if (overwriteAllowed == false)
                    {
                        bool saveTheFile;
                        // If the question cannot be asked, TryAskQuestion returns false and
                        // nothing is written.
                        if (UserInteractions.TryAskQuestion(MessageType.Warning, Strings.SaveFileExistsHeader,
                            Strings.OverwriteBatteryParameters, out saveTheFile))
                        {
                            if (saveTheFile)
                                InternalSave(FullPath(), force);
                        }
                    }
                    else
                    {
                        InternalSave(FullPath(), force);
                    }
                }
                else if (overwriteAllowed)
                {
                    // Rewrites even unchanged content when overwriting is allowed, which also
                    // resets the file's timestamp.
                    InternalSave(FullPath(), force);
                }
            }
            else
            {
                // Reached when no stored copy was loaded, so the profile is written.
                if (mustWrite | overwriteAllowed)
                {
                    InternalSave(FullPath(), force);
                }
            }
        }

        public void FileDelete()
        {
            File.Delete(FullPath());
        }

        /// <summary>
        /// The new path comes from FullPath after the name change, so newName goes through the same
        /// file-name cleanup. The final save is called with overwriteAllowed true, so it writes
        /// without asking.
        /// </summary>
        public void FileRename(string newName)
        {
            string curFileName = FullPath();
            string curName = _modelName;
            // The new name is set before the existence check. If the target exists the rename is
            // refused and this object takes its old name back. The old file is deleted before the
            // new one is written, so a failed save leaves neither file.
            _modelName = newName;
            string newFileName = FullPath();

            BatteryParameters existingParam = null;

            if (File.Exists(newFileName))
            {
                existingParam = LoadProfile(_modelName);
            }
            bool mayOverwrite = existingParam == null;

            if (!mayOverwrite)
            {
                _modelName = curName;
                UserInteractions.TrySendMessage(MessageType.Warning, Utils.Format(Strings.BatteryExists, newName), Strings.EntryAlreadyExists, false);
            }
            else
            {
                File.Delete(curFileName);
                FileSave(true, false);
            }
        }

        /// <summary>
        /// Copies the stored file, not this object: unsaved changes in memory are not included. The
        /// copy is saved with overwriteAllowed false, so if a different profile already has newName
        /// the user is asked before it is replaced.
        /// </summary>
        public void FileCopy(string newName)
        {
            BatteryParameters storing = LoadProfile(_modelName);
            storing.ModelName = newName;
            storing.FileSave(false, false);
        }

        /// <summary>
        /// Exact, case-sensitive match on the charger model name; the first match wins, and null is
        /// returned when none matches.
        /// </summary>
        public ChargerParameters GetChargerByName(string name)
        {
            return _chargers.FirstOrDefault(charger => charger.ModelName.Equals(name));
        }

        /// <summary>
        /// Same rule as GetChargerByName, matched on the measurement name.
        /// </summary>
        public MeasurementParameters GetMeasurementByName(string name)
        {
            return _measurments.FirstOrDefault(measurement => measurement.Name.Equals(name));
        }

        /// <summary>
        /// Loads with checkFilePath true, so a file whose stored model name differs from
        /// profileName is moved to the matching path.
        /// </summary>
        private static BatteryParameters LoadProfile(string profileName)
        {
            return InternalLoad(BuildProfilePath(profileName), true);
        }

        /// <summary>
        /// The name is cleaned before the extension is added, with the same '_' replacement that
        /// FullPath uses.
        /// </summary>
        private static string BuildProfilePath(string profileName)
        {
            string sanitizedProfileName = PathSanitizer.SanitizeFilename(profileName, '_');
            return Path.Combine(Settings.Current.BatteryParametersFolder, sanitizedProfileName + Settings.Current.BatteryParameterExtension);
        }

        /// <summary>
        /// Public entry point for loading a file by path. checkFilePath decides whether the file
        /// may be moved to the path built from its stored model name. The result is not migrated;
        /// callers run Update themselves.
        /// </summary>
        public static BatteryParameters FileLoad(string fileName, bool checkFilePath)
        {
            return InternalLoad(fileName, checkFilePath);
        }

        /// <summary>
        /// Gives the XML text of this profile, the same form that FileSave writes and FromXml
        /// reads.
        /// </summary>
        public string GetXml()
        {
            return this.Serialize();
        }

        /// <summary>
        /// Reads a profile from XML text; the object is built through the constructor, so elements
        /// missing from the text keep their Reset defaults.
        /// </summary>
        public static BatteryParameters FromXml(string parXml)
        {
            return parXml.Deserialize<BatteryParameters>();
        }

        /// <summary>
        /// With ratings given, only checks that this battery's minimum voltage is not below the
        /// device's minimum and returns. With null ratings that check is skipped, because the
        /// lifted comparison is false, and every charger and measurement is checked instead.
        /// Failures are reported as exceptions.
        /// </summary>
        public void Validate(DeviceRatings ratings)
        {
            if (ratings?.MinimumVoltage > MinimumVoltage)
            {
                throw new ArgumentException(Core.Utils.Format(Resources.The_minimum_voltage_0_0_00_V_i, MinimumVoltage, ratings.MinimumVoltage));
            }

            if (ratings != null)
            {
                return;
            }

            AvailableChargers.ForEach(c => c.Validate(null));
            AvailableMeasurements.ForEach(m => m.Validate(null, this));
        }
        #endregion

        /// <summary>
        /// Picks the range from the nominal voltage every time it is read; nothing is cached.
        /// </summary>
        [XmlIgnore]
        public VoltageRange ExpectedChargeVoltageRange
        {
            get { return CalculateExpectedChargeVoltage(NominalVoltage); }
        }

        /// <summary>
        /// Scores each range by how many of its cell settings accept the voltage and keeps the best
        /// one. Because the comparison is &gt;=, on a tie the later range in the table wins. If no
        /// cell accepts the voltage, every score is zero and the last entry of the table is
        /// returned, so the result is never null while the table is not empty.
        /// </summary>
        public static VoltageRange CalculateExpectedChargeVoltage(double voltage)
        {
            int score = 0;
            
            var available = VoltageRanges.Aggregate((VoltageRange) null, (curRange, range) =>
            {
                var curScore = range.Cells.Count(c => c.InRange(voltage));
                // The first range always replaces the null seed, since any count is at least the
                // starting score of 0.
                if (curScore >= score)
                {
                    score = curScore;
                    return range;
                }
                return curRange;
            });

            return available;
        }

        /// <summary>
        /// Returns the last range, in table order, whose average voltage is below the given
        /// voltage, or null when none is.
        /// </summary>
        public static VoltageRange CalculateMaximumNominalVoltage(double voltage)
        {
            return VoltageRanges.LastOrDefault(vr => vr.AverageVoltage < voltage);
        }
        #endregion

        #region Equality check

        /// <summary>
        /// Field-by-field equality used by FileSave to decide whether the stored copy differs. Text
        /// is compared by exact characters, floats with ==, pictures by content, and chargers and
        /// measurements pairwise by position, so the same items in another order count as
        /// different. The model name, brand, barcode match and chip name must not be null on this
        /// side.
        /// </summary>
        public bool Equals(BatteryParameters p)
        {
            if (p == null)
            {
                return false;
            }
            // DataVersion is part of the comparison, so a migrated profile in memory differs from
            // its older stored copy and FileSave treats it as changed.
            var result =
                (_dataVersion == p._dataVersion) &&

                (_modelName.Equals(p._modelName)) &&
                (_brand.Equals(p._brand)) &&
                (_barCodeMatch.Equals(p._barCodeMatch)) &&
                (_chemistry == p._chemistry) &&

                (_nominalVoltage == p._nominalVoltage) &&
                (_ratedCapacity == p._ratedCapacity) &&
                (_ratedEnergy == p._ratedEnergy) &&
                (_minimalVoltage == p._minimalVoltage) &&
                (_minimumVoltageEndsTest == p._minimumVoltageEndsTest) &&
                (_trickleChargeTimeAfterVMax == p._trickleChargeTimeAfterVMax) &&

                (_minimumChargeCurrent == p._minimumChargeCurrent) &&
                (_trickleChargeDurationAfterIMin == p._trickleChargeDurationAfterIMin) &&
                (_maximumContinuesCurrent == p._maximumContinuesCurrent) &&
                (_maximumPeakCurrent == p._maximumPeakCurrent) &&
                (_peakDuration == p._peakDuration) &&
                (_maximumDischargeTemperature == p._maximumDischargeTemperature) &&
                (_maximumChargeTemperature == p._maximumChargeTemperature) &&

                (_bmsChipName.Equals(p._bmsChipName)) &&
                (_bmsChipAddress == p._bmsChipAddress) &&

                (_capacityTolerance == p._capacityTolerance) &&
                (_impedanceTolerance == p._impedanceTolerance) &&
                (_cutOffVoltageTolerance == p._cutOffVoltageTolerance) &&
                (_ratedImpedance == p._ratedImpedance) &&
                (_energyTolerance == p._energyTolerance) &&
                (_additionalMessage == p._additionalMessage) &&
                (_batteryIsRatedInEnergy == p._batteryIsRatedInEnergy) 
                ;
            if (result)
            {
                // Two pictures are equal when both are missing, both point to the same array, or
                // both hold the same bytes.
                result = ((_rawPicture == null && p._rawPicture == null)
                          || ((p._rawPicture == _rawPicture)
                              || (_rawPicture != null && p._rawPicture != null && (_rawPicture.SequenceEqual(p._rawPicture)))));
                if (result)
                {
                    result = ((_connectorPicture == null && p._connectorPicture == null)
                          || ((p._connectorPicture == _connectorPicture)
                              || (_connectorPicture != null && p._connectorPicture != null && (_connectorPicture.SequenceEqual(p._connectorPicture)))));

                    if (result)
                    {
                        // The counts are checked first so the indexed lookups below never run past
                        // the end of the other lists.
                        if (_chargers.Count != p._chargers.Count)
                        {
                            return false;
                        }
                        if (_measurments.Count != p._measurments.Count)
                        {
                            return false;
                        }
                        // True only if no charger and no measurement differs from the one at the
                        // same index in p.
                        return
                            !
                            _chargers.Where((t, idx) => !t.Equals(p._chargers[idx])).Any()
                            && !_measurments.Where((t, idx) => !t.Equals(p._measurments[idx])).Any();
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Shows the model name, the same name the profile file is called after.
        /// </summary>
        public override string ToString()
        {
            return _modelName;
        }

        /// <summary>
        /// Reads the file and, if checkFilePath is set, moves it to the path built from the model
        /// name inside it, so later saves and loads by name find it. The move is skipped when the
        /// given name already equals that path as text. A failed move, for example because the
        /// target already exists, is only logged, and the loaded object is returned either way.
        /// </summary>
        private static BatteryParameters InternalLoad(string fileName, bool checkFilePath)
        {
            BatteryParameters result = fileName.DeserializesFromFile<BatteryParameters>(FileMode.Open);
            string curFilePath = BuildProfilePath(result.ModelName);
            try
            {
                // A path that points to the same file but is written differently, such as a
                // relative one, does not match as text and leads to a move attempt.
                if (fileName != curFilePath && checkFilePath)
                {
                    File.Move(fileName, curFilePath);
                }
            }
            catch (Exception ex)
            {
                // The file stays at its old path; the caller gets no signal apart from the log
                // entry.
                Logger.Log(Source.Global, ex, "failed to move file '" + fileName + "' to '" + curFilePath + "'");
            }
            return result;
        }

        /// <summary>
        /// Writes this profile to fileName unless the file is read-only and force is false, in
        /// which case the user is warned instead. A read-only file written under force keeps its
        /// read-only state afterwards.
        /// </summary>
        private void InternalSave(string fileName, bool force)
        {
            // The non-short-circuit | still evaluates MayUpdate when force is true; the result
            // only depends on either being true.
            if (MayUpdate() | force)
            {
                var readonlyAttributeSet = false;
                try
                {
                    // The read-only flag has to be cleared first or the write below would be
                    // refused; what this call returns is stored so it can be passed back after
                    // writing.
                    readonlyAttributeSet = Utils.SetReadOnlyAttribute(fileName, false);
                }
                catch (FileNotFoundException)
                {
                    // file does not yet exist, no need to try and unset readony attribute
                }
                
                // FileMode.Create replaces any existing content completely.
                this.SerializeToFile(fileName, FileMode.Create);
                // Passes back the value returned when the flag was cleared; when the file did not
                // exist beforehand this is false.
                Utils.SetReadOnlyAttribute(fileName, readonlyAttributeSet);
            }
            else
            {
                // Shown when the file is read-only and force was not given; nothing is written.
                UserInteractions.TrySendMessage(MessageType.Warning, Resources.The_battery_profile_can_t_be_s, "Failed to save!", false);
            }
        }

        /// <summary>
        /// Builds an unsaved custom profile from a few ratings: the name shows the voltage and
        /// either the energy or the capacity, the continuous current is 0.7 × the given capacity,
        /// and the minimum voltage is the charge voltage divided by 1.38. Impedance and capacity
        /// tolerances default to 30 % with a rated impedance of 400, while the energy tolerance
        /// keeps Reset's 20 %. Example: 36 V, 10 Ah, no energy, 42 V charge gives "(36V - 10Ah)", 7
        /// A continuous, a minimum of about 30.43 V and 360 Wh.
        /// </summary>
        public static BatteryParameters Generate(float nominalVoltage, float ratedCapacity, float ratedPeakCurrent, float ratedEnergy, float ratedChargeVoltage, Chemistry chemistry, IToleranceModification modification)
        {
            // The continuous current is calculated here from the capacity argument, before the
            // capacity may be recalculated from energy below.
            var parameters = new BatteryParameters
            {
                ModelName = $"{Strings.CustomBattery} ({nominalVoltage}V - {(ratedEnergy > 0? $"{ratedEnergy}Wh" : $"{ratedCapacity}Ah")})",
                NominalVoltage = nominalVoltage,
                RatedCapicity = ratedCapacity,
                RatedEnergy = ratedEnergy,
                MaximumContinuesCurrent = ratedCapacity*((float) DefaultNominalDischargeFactor),
                MaximumPeakCurrent = ratedPeakCurrent,
                MinimumVoltage = ratedChargeVoltage/1.38f,
                BatteryRatedInEnergy = ratedEnergy > 0,
                ImpedanceTolerance = 30f,
                CapacityTolerance = 30f,
                RatedImpedance = 400f
            };
            
            // A given modification replaces the capacity tolerance and rated impedance; impedance
            // tolerance stays at 30 %.
            if (modification != null)
            {
                parameters.CapacityTolerance = modification.CapacityTolerance;
                parameters.RatedImpedance = modification.Impedance;
            }

            // Whichever quantity was rated decides the other: 500 Wh at 36 V gives about 13.89 Ah,
            // and 10 Ah at 36 V gives 360 Wh. A nominal voltage of zero with an energy rating
            // yields infinity.
            if (parameters.BatteryRatedInEnergy)
                parameters.RatedCapicity = parameters.RatedEnergy / parameters.NominalVoltage;
            else
                parameters.RatedEnergy = parameters.RatedCapicity * parameters.NominalVoltage;

            return parameters;
        }
    }
}
