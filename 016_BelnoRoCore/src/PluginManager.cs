/*
 * Acts as a static hub that exposes plugins for device drivers, measurements, backups, BMS chips,
 * printers and output generators, each drawn from its own PluginServices container. The driver,
 * backup, printer and output lists are built on first request and then kept as snapshots. Stored
 * settings reach plugins through ISettingsHandler. Each plugin parses its stored XML, and any
 * plugin that reports false has its own XML written back. Measurement results become dictionaries
 * by resolving a GUID to a generator: measurement plugins are tried first, then BMS plugins, then
 * internally registered measurements, with an optional cache in front.
 */
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelnoRo.Core
{
    public static class PluginManager
    {
        private static readonly PluginServices<IDeviceDriver> DeviceDriverPlugins = new PluginServices<IDeviceDriver>(true);
        private static readonly PluginServices<IMeasurementPlugin> _measurementPlugins = new PluginServices<IMeasurementPlugin>();
        private static readonly PluginServices<IBackupPlugin> _backupPlugins = new PluginServices<IBackupPlugin>();
        private static readonly PluginServices<IBMSPlugin> _BMSPlugins = new PluginServices<IBMSPlugin>();
        private static readonly PluginServices<IOutputPrinter> _printPlugins = new PluginServices<IOutputPrinter>();
        private static readonly PluginServices<IOutputPlugin> _outputPlugins = new PluginServices<IOutputPlugin>();

        /// <summary>
        /// Null until LoadDeviceDrivers first runs; after that it holds the same list for the rest
        /// of the process.
        /// </summary>
        private static List<DriverInfo> _listDeviceDrivers;
        /// <summary>
        /// Assigned only by SetHighestDeviceRatings, which runs on the first GetDeviceDrivers call,
        /// so it is unset before then.
        /// </summary>
        public static DeviceRatings HighestDeviceRatings;
        /// <summary>
        /// Null means not yet loaded; the same convention holds for the two arrays below.
        /// </summary>
        private static List<IBackupPlugin> _listBackupPlugins;
        private static IOutputPrinter[] _listOutputPrinter;
        private static IOutputPlugin[] _listOutputPlugins;
        /// <summary>
        /// Stays null when no output plugin reports IsPDFWriter.
        /// </summary>
        private static IOutputPlugin _pdfPrinter;

        /// <summary>
        /// Delegates supplied by the host; while they are unset, reads return null and writes do
        /// nothing.
        /// </summary>
        private static Func<IPlugin, string, string> _presistentGet;
        private static Action<IPlugin, string, string> _presistentSet;

        /// <summary>
        /// Fills the printer and output caches; the BMS and measurement calls only enumerate their
        /// containers and their results are not kept.
        /// </summary>
        public static void LoadUnloadedPlugins()
        {
            LoadPrintPlugins();
            LoadOutputPlugins();
            GetAvailableBMSPlugins();
            GetMeasurmentPlugins();
        }
        #region DeviceDrivers
        internal static DriverInfo[] GetDeviceDrivers()
        {
            LoadDeviceDrivers();
            return _listDeviceDrivers.ToArray();
        }

        public static bool HasDeviceDriverFor(int productID, int vendorID)
        {
            // Enumerates the container on every call rather than the cached list, and a device
            // matches only when both product and vendor IDs are equal.
            return DeviceDriverPlugins
                .SelectMany(driver => driver.SupportedDevices)
                .Any(info => info.ProductID == productID && info.VendorID == vendorID);
        }

        public static IPluginInfo[] DriverPlugins
        {
            get { return DeviceDriverPlugins.PluginsInfo; }
        }

        private static void LoadDeviceDrivers()
        {
            // The null check makes the load happen once, so drivers seen later by the container
            // are not added.
            if (_listDeviceDrivers != null) return;
            _listDeviceDrivers = DeviceDriverPlugins.SelectMany(d => d.SupportedDevices).ToList();
            SetHighestDeviceRatings();
        }

        private static void SetHighestDeviceRatings()
        {
            var ratings = DeviceDriverPlugins.SelectMany(d => d.SupportedDevices)
                .Select(d => d.MaximumDeviceRatings).ToArray();
            // Upper limits use Max and the two minimum fields use Min, so the result spans the
            // widest range any device supports. For example, devices with voltage ranges 10–60 and
            // 5–100 give MinimumVoltage 5 and MaximumVoltage 100.
            HighestDeviceRatings = new DeviceRatings(
                ratings.Max(h => h.MaximumPower),
                ratings.Max(h => h.MaximumPowerPeak),
                ratings.Max(h => h.MaximumVoltage),
                ratings.Min(h => h.MinimumVoltage),
                ratings.Max(h => h.MaximumChargeCurrent),
                ratings.Min(h => h.MinimumDischargeCurrent),
                ratings.Max(h => h.ContinuesDischargeCurrent),
                ratings.Max(h => h.DischargeCurrentPeak), 1, 1);
        }
        #endregion

        #region MeasurementPlugins

        public static IPluginInfo[] MeasurementPlugins
        {
            get { return _measurementPlugins.PluginsInfo; }
        }

        public static IMeasurementPlugin[] GetMeasurmentPlugins()
        {
            return _measurementPlugins.ToArray();
        }

        public static ISingleMeasurementPlugin[] GetAdvancedMeasurementPlugins()
        {
            // The type test runs before the cast, so the cast cannot fail.
            return GetMeasurmentPlugins().Where(p => p is ISingleMeasurementPlugin).Cast<ISingleMeasurementPlugin>().ToArray();
        }
        /// <summary>
        /// Any failure during lookup, such as a null GUID or a plugin that is not a T, is swallowed
        /// and reported as false.
        /// </summary>
        internal static bool TryGetMeasurementPluginByGUID<T>(string guid, out T plugin) where T : IDictifyableOutput
        {
            plugin = default(T);
            try
            {
                plugin = GetNewInstanceForSettingsGuid<T>(guid);
            }
            catch (Exception)
            {
                // ignored - just don't return a measurement plugin...
            }

            return plugin != null;
        }

        private static T GetNewInstanceForSettingsGuid<T>(string settingsGuid) where T : IDictifyableOutput
        {
            // The input is upper-cased and compared with ==, so only plugins whose SettingsGUID is
            // stored in upper case can match.
            settingsGuid = settingsGuid.ToUpper();
            var type = _measurementPlugins.Where(m => m.SettingsGUID == settingsGuid);
            // FirstOrDefault yields null when nothing matches; a match of the wrong type throws
            // InvalidCastException, which the caller catches.
            return (T)type.FirstOrDefault();
        }
        #endregion

        #region BackupPlugins
        public static IPluginInfo[] BackupPlugins
        {
            get { return _backupPlugins.PluginsInfo; }
        }

        public static IBackupPlugin[] GetBackupPlugins()
        {
            LoadBackupPlugins();
            return _listBackupPlugins.ToArray();
        }

        private static void LoadBackupPlugins()
        {
            // Snapshot taken on first use, as with the driver list.
            if (_listBackupPlugins != null) return;
            _listBackupPlugins = _backupPlugins.ToList();
        }
        #endregion

        #region BMSPlugins

        public static IPluginInfo[] BMSPlugins
        {
            get { return _BMSPlugins.PluginsInfo; }
        }

        public static string[] GetAvailableBMSPlugins()
        {
            // Flattens every plugin's chip names into one array, keeping duplicates.
            return _BMSPlugins.SelectMany(b => b.SupportedChips).ToArray();
        }

        /// <summary>
        /// Returns false for empty, "none" or unknown chip names. Settings are applied only when a
        /// plugin was found, and exceptions other than the two caught types propagate.
        /// </summary>
        public static bool TryGetBMSPluginFor(string chipname, ISettingsHandler settings, out IBMSPlugin plugin)
        {
            plugin = null;
            try
            {
                plugin = GetBMSPluginByName(chipname);
                if(plugin != null)
                {
                    SetBMSSettings(plugin, settings);
                }
            }
            catch (PluginNotFoundException)
            {
                // ignored - just don't return a BMS Plugin...
            }
            catch (KeyNotFoundException)
            {
                // ignored - just don't return a BMS Plugin...
            }
            return plugin != null;
        }

        private static IBMSPlugin GetBMSPluginByName(string chipname)
        {
            try
            {
                // A blank name or the localized "none" text, matched case-insensitively, means no
                // BMS is selected, and the method returns null without throwing.
                if (string.IsNullOrWhiteSpace(chipname) ||
                    string.Compare(chipname, Strings.GeneralNone, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return null;
                }
                // Chip names match case-insensitively under the invariant culture; First throws
                // when no plugin supports the chip, and the catch below turns that into
                // KeyNotFoundException.
                var plugin = _BMSPlugins.First(p => p.SupportedChips.Any(s => string.Compare(s, chipname, true, CultureInfo.InvariantCulture) == 0));
                // The container creates a new plugin object on every lookup, so switching it to
                // this chip's mode does not change the plugin of another holder.
                plugin.UsingChipMode(chipname);
                return plugin;
            }
            catch (Exception e)
            {
                // Any failure, including one from UsingChipMode, surfaces as KeyNotFoundException
                // with the original as inner exception.
                throw new KeyNotFoundException(Utils.Format("Couldn't find the required BMS chip: '{0}'", chipname), e);
            }
        }

        /// <summary>
        /// With null settings the plugin is returned unchanged; the result of ParseSettingsXML is
        /// ignored here.
        /// </summary>
        private static IBMSPlugin SetBMSSettings(IBMSPlugin plugin, ISettingsHandler settings)
        {
            if(settings != null)
                plugin.ParseSettingsXML(settings.GetSettingsForGUID(plugin.SettingsGUID));
            return plugin;
        }

        public static IBMSPlugin[] GetBMSPlugins(ISettingsHandler settings)
        {
            // Applies stored settings to each BMS plugin before returning the array.
            return _BMSPlugins.Select(plugin => SetBMSSettings(plugin, settings)).ToArray();
        }

        internal static bool TryGetBMSPluginByGUID(string guid, ISettingsHandler settings, out IDictifyableOutput bmsPlugin)
        {
            bmsPlugin = null;
            try
            {
                // GetBMSPluginByGUID throws instead of returning null, so a miss lands in the
                // KeyNotFoundException handler.
                bmsPlugin = SetBMSSettings(GetBMSPluginByGUID(guid), settings);
            }
            catch (PluginNotFoundException)
            {
                // ignored - just don't return a BMS Plugin...
            }
            catch (KeyNotFoundException)
            {
                // ignored - just don't return a BMS Plugin...
            }
            return bmsPlugin != null;
        }

        private static IBMSPlugin GetBMSPluginByGUID(string guid)
        {
            try
            {
                // A null GUID throws here and is reported as KeyNotFoundException; matching is
                // exact after upper-casing.
                guid = guid.ToUpper();
                return _BMSPlugins.First(p => p.SettingsGUID == guid);
            }
            catch (Exception e)
            {
                throw new KeyNotFoundException(
                    Utils.Format("Couldn't find the required BMS chip for GUID: '{0}'", guid), e);
            }
        }
        #endregion

        #region Printer
        public static IPluginInfo[] PrintPlugins
        {
            get { return _printPlugins.PluginsInfo; }
        }

        public static IOutputPrinter[] GetOutputPrinters()
        {
            LoadPrintPlugins();
            return _listOutputPrinter.ToArray();
        }

        private static void LoadPrintPlugins()
        {
            if (_listOutputPrinter != null) return;
            // Null entries from the container are dropped.
            _listOutputPrinter = _printPlugins.Where(p => p != null).ToArray();
        }
        #endregion

        #region OutputGenerator

        public static IPluginInfo[] OutputPlugins
        {
            get { return _outputPlugins.PluginsInfo; }
        }

        public static IOutputPlugin GetPDFGenerator()
        {
            LoadOutputPlugins();
            return _pdfPrinter;
        }

        public static IOutputPlugin[] GetOutputGenerators()
        {
            LoadOutputPlugins();
            return _listOutputPlugins.ToArray();
        }

        private static void LoadOutputPlugins()
        {
            if (_listOutputPlugins != null) return;
            // OrderBy is stable, so plugins with equal Priority keep container order, and the
            // first PDF writer in this order becomes _pdfPrinter.
            _listOutputPlugins = _outputPlugins.OrderBy(op => op.Priority).ToArray();
            try
            {
                // First throws InvalidOperationException when no plugin writes PDF; catching it
                // leaves _pdfPrinter null while the list stays cached.
                _pdfPrinter = _listOutputPlugins.First(p => p.IsPDFWriter);
            }
            catch (InvalidOperationException)
            {
            }
        }
        #endregion
        #region Persistant Backup Variables
        /// <summary>
        /// Each registration replaces the previous delegate.
        /// </summary>
        public static void RegPresistentGet(Func<IPlugin, string, string> presistGet)
        {
            _presistentGet = presistGet;
        }

        public static void RegPresistentSet(Action<IPlugin, string, string> presistSet)
        {
            _presistentSet = presistSet;
        }

        public static string GetPresistentVariable(IPlugin p, string key)
        {
            return _presistentGet?.Invoke(p, key);
        }

        public static void SetPresistentVariable(IPlugin p, string key, string value)
        {
            _presistentSet?.Invoke(p, key, value);
        }
        #endregion
        /// <summary>
        /// Initializes the SettingsStore onto the single plugins. returns true if settings changed...
        /// </summary>
        public static bool InitializeGlobalPlugins(ISettingsHandler settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            // The non-short-circuit | makes all four groups run even after one reports a change;
            // with || the later groups would be skipped.
            bool settingsChanged =
                SetPluginSettings(settings, GetOutputGenerators()) |
                SetPluginSettings(settings, GetOutputPrinters()) |
                SetPluginSettings(settings, GetBMSPlugins(settings)) |
                SetPluginSettings(settings, GetBackupPlugins());

            return settingsChanged;
        }

        private static bool SetPluginSettings<T>(ISettingsHandler settings, T[] plugins) where T : IPlugin
        {
            bool changed = false;
            // Plugins whose ParseSettingsXML returns false get their current XML stored under
            // their GUID, and only that case counts as a change.
            foreach (var op in plugins.Where(op => !ApplyStoredSettings(op, settings)))
            {
                settings.SetSettingsForGUID(op.SettingsGUID, op.GetSettingsXML());
                changed = true;
            }
            return changed;
        }

        private static bool ApplyStoredSettings(IPlugin plugin, ISettingsHandler settings)
        {
            return plugin.ParseSettingsXML(settings.GetSettingsForGUID(plugin.SettingsGUID));
        }

        #region Dictifty Loggable Data
        /// <summary>
        /// An unresolvable GUID yields one entry keyed "[UNKNOWN PLUGIN]" holding the message. Any
        /// other failure is logged and yields an empty dictionary, so callers never receive null.
        /// </summary>
        internal static Dictionary<string, ValidatableValue> DictifyMeasurementResults(ILogger logger, DictifyCache cache, Data.IMeasurementData dataPoint, ISettingsHandler settings, ReadMode displayMode)
        {
            try
            {
                IDictifyableOutput generator = GetOutputGenerator(cache, dataPoint.PluginGuid, settings);
                var dictData = generator.GetResultData(dataPoint.PluginData, displayMode);
                return dictData;
            }
            catch (PluginNotFoundException x)
            {
                return new Dictionary<string, ValidatableValue>
                {
                    {
                        "[UNKNOWN PLUGIN]",
                        new ValidatableValue(Data.Dynamics.DynamicDataTypes.String, "Exception: " + x.Message, false)
                    }
                };
            }
            catch (Exception ex)
            {
                logger.Log(Source.PluginManager, ex);
            }
            return new Dictionary<string, ValidatableValue>();
        }

        private static IDictifyableOutput GetOutputGenerator(DictifyCache cache, string guid, ISettingsHandler settings)
        {
            IDictifyableOutput generator;
            // A cache hit skips resolution, including the settings parse for BMS plugins.
            if (GetFromCache(guid, cache, out generator))
            {
                return generator;
            }
            if (TryGetDictifier(guid, settings, out generator))
            {
                // Only successful lookups are cached, so an unknown GUID is looked up again and
                // throws on every call.
                SetToCache(guid, cache, generator);
            }
            else
            {
                throw new PluginNotFoundException(Utils.Format("Can't find a suitable output generator for GUID: {0}",
                    guid));
            }
            return generator;
        }
        #endregion
        #region Get OutputGenerator by GUID
        internal static IDictifyableOutput GetMeasurementGenerator(Data.IMeasurementData data)
        {
            IDictifyableOutput generator;
            // Resolves without settings, so a BMS plugin comes back without stored settings
            // applied.
            return !TryGetDictifier(data.PluginGuid, null, out generator) ? null : generator;
        }

        #endregion
        #region Cache Logic
        private static bool GetFromCache(string guid, DictifyCache cache, out IDictifyableOutput generator)
        {
            generator = null;
            // A null cache counts as a miss.
            return cache?.TryGetValue(guid, out generator) ?? false;
        }

        private static void SetToCache(string guid, DictifyCache cache, IDictifyableOutput generator)
        {
            // A null cache means nothing is stored.
            cache?.Add(guid, generator);
        }
        #endregion
        #region TryGetDictifierLogic
        private static bool TryGetDictifier(string guid, ISettingsHandler settings, out IDictifyableOutput generator)
        {
            // Short-circuit order means the first source that succeeds wins; each Try method
            // assigns the out value, so a full miss leaves it null.
            return TryGetMeasurementPluginByGUID(guid, out generator) ||
                   TryGetBMSPluginByGUID(guid, settings, out generator) ||
                   TryGetInternalMeasurementByGUID(guid, out generator);
        }

        /// <summary>
        /// The default Dictionary comparer is ordinal and case-sensitive, and the GUID is not
        /// upper-cased here as it is for plugin lookups.
        /// </summary>
        internal static readonly Dictionary<string, IDictifyableOutput> InternalMeasurements =
            new Dictionary<string, IDictifyableOutput>();

        private static bool TryGetInternalMeasurementByGUID(string guid, out IDictifyableOutput generator)
        {
            return InternalMeasurements.TryGetValue(guid, out generator);
        }

        public static void RegisterInternalMeasurement(string guid, IDictifyableOutput generator)
        {
            // Dictionary.Add throws ArgumentException when the GUID is already registered.
            InternalMeasurements.Add(guid, generator);
        }
        #endregion
        #region Check Plugins
        internal static bool IsGUIDPluginOfType<T>(string guid)
        {
            IDictifyableOutput generator;
            // Resolves without settings and then tests the generator's type, so an unknown GUID
            // gives false.
            return TryGetDictifier(guid, null, out generator) && generator is T;
        }
        #endregion
    }
}
