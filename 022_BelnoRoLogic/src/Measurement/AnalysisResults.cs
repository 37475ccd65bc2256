/*
 * Collects the results of one battery analysis run. Charge, discharge, measurement, BMS log and
 * dynamic-data points arrive through the Process and Add methods, are thinned by per-stage
 * filters, folded into running min/max/sum statistics and written to an AnalysisDatabase. Each
 * event is also forwarded to an optional IAnalysisDisplay, whose exceptions are logged rather than
 * passed on. Outside code drives the pre-charge, discharge and re-charge stages through the
 * Started and Finished methods, and ClearData decides per ResetEvent which flags, statistics and
 * database contents are wiped. Restore rebuilds the in-memory state by replaying a database's
 * stored points through the same processing methods, while a _restoring flag keeps them from being
 * written back.
 */
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Text;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// Implements IResultData for validation and output plugins, and IDynamicDataProvider so that
    /// dynamic data can be reported under this object once a restore has happened.
    /// </summary>
    [Serializable]
    public class AnalysisResults : IResultData, IDynamicDataProvider, IDisposable
    {
        /// <summary>
        /// Layout version of the stored fields; TryUpdate steps _dataVersion up to this value,
        /// running one migration case per older version.
        /// </summary>
        private const int DATA_VERSION = 2;
        /// <summary>
        /// Throttle for the display: a point that is not fast-changing is sent only if more than
        /// 1000 ms of point time have passed since the last point sent for that stage, see the
        /// MaySend methods.
        /// </summary>
        private const int UpdateUIWhenNoFastChangeMS = 1000;
        /// <summary>
        /// Number of above-maximum impedance samples tolerated before _impedanceMax moves; with the
        /// post-increment test in CalculateMinMaxDischargeValues, the seventh such sample is the
        /// first one accepted.
        /// </summary>
        private const int MaxImpedanceDebounce = 5;
        private ILogger _logger;
        private AnalysisDatabase _database;
        /// <summary>
        /// One filter per stage decides which incoming points are worth storing; each is reset by
        /// ClearChargeData or ClearDischargeData on every ResetEvent.
        /// </summary>
        private readonly DischargeDataFilter _dischargeFilter;
        private readonly ChargeDataFilter _preChargeFilter = new ChargeDataFilter();
        private readonly ChargeDataFilter _reChargeFilter = new ChargeDataFilter();
        private int _dataVersion = DATA_VERSION;
        private volatile string _name = "";
        /// <summary>
        /// _resultMutex guards the statistics, the last-point fields and the time fields; display
        /// notifications are mostly sent after it has been released.
        /// </summary>
        private readonly object _resultMutex = new object();
        private readonly AtomicBool _started = new AtomicBool();
        private readonly AtomicBool _finished = new AtomicBool();
        private readonly AtomicBool _bmsHasReadLog = new AtomicBool();
        private readonly AtomicInt _analysisCount = new AtomicInt();
        private DateTime _startTime;
        private TimeSpan _totalDuration;
        private readonly AtomicBool _startedPreCharge = new AtomicBool();
        private readonly AtomicBool _startedDischarge = new AtomicBool();
        private readonly AtomicBool _startedReCharge = new AtomicBool();
        private readonly AtomicBool _finishedPreCharge = new AtomicBool();
        private readonly AtomicBool _finishedDischarge = new AtomicBool();
        private readonly AtomicBool _finishedReCharge = new AtomicBool();
        private readonly AtomicBool _markedInvalid = new AtomicBool();
        private readonly AtomicBool _restored = new AtomicBool();
        /// <summary>
        /// _lastReceivedDischargeData holds the newest discharge point seen, stored or not;
        /// _lastDischargeData holds only the newest point the filter held back and is swapped to
        /// null once that point is stored.
        /// </summary>
        private readonly BelnoRo.Core.Atomics.AtomicObject<DischargerData> _lastReceivedDischargeData = new AtomicObject<DischargerData>();
        private readonly BelnoRo.Core.Atomics.AtomicObject<DischargerData> _lastDischargeData = new AtomicObject<DischargerData>();
        /// <summary>
        /// Stage start stamps are computed as _startTime plus _totalDuration, not read from the
        /// clock; DateTime.MinValue means the stage has not begun, which TryUpdate relies on.
        /// </summary>
        private DateTime _startedPreCharging = DateTime.MinValue;
        private DateTime _startedDischarging = DateTime.MinValue;
        private DateTime _startedReCharging = DateTime.MinValue;
        private ChargerData _lastPreChargeData;
        private ChargerData _lastReChargeData;
        /// <summary>
        /// _lastChargerData is shared by pre-charge and re-charge: it holds the newest charge point
        /// of the current stage, and _chargerDataPending says whether that point still has to be
        /// stored.
        /// </summary>
        private ChargerData _lastChargerData;
        private bool _chargerDataPending;
        private volatile List<LogMessage> _logMessages;
        /// <summary>
        /// Running sums and sample counts behind the GetAverage methods; the counts are doubles and
        /// are compared against small tolerances rather than against zero.
        /// </summary>
        private double _dischargeVoltageSum = 0;
        private double _dischargeCurrentSum = 0;
        private double _impedanceSum = 0;
        private double _impedanceMax = 0;
        /// <summary>
        /// Counts above-maximum impedance samples; it is reset only when a sample drops below the
        /// current maximum, not when one equals it.
        /// </summary>
        private int _maxImpedanceDebounce;
        private double _dischargeSumCount = 0;
        /// <summary>
        /// Number of stored discharge samples still to be left out of the averages;
        /// ClearDischargeData sets it to 10.
        /// </summary>
        private int _ignoreSamplesInAverage = 0;
        private int _dischargeCurrentLimitingOccurred = 0;
        private double _chargeCurrentSum = 0;
        private double _chargeVoltageSum = 0;
        private double _chargeSumCount = 0;
        /// <summary>
        /// Minimums start at double.MaxValue and maximums at 0, so the first sample always replaces
        /// them; the public Min properties turn the MaxValue sentinel back into 0.
        /// </summary>
        private double _maximumDischargeCurrent;
        private double _minimumDischargeCurrent;
        private double _maximumDischargeVoltage;
        private double _maximumChargeCurrent;
        private double _minimumChargeCurrent;
        private double _maximumChargeVoltage;
        private double _minimumChargeVoltage;
        private double _dischargeCapacity;
        private double _dischargeEnergy;
        private double _preChargeCapacity;
        private double _preChargeEnergy;
        private double _reChargeCapacity;
        private double _reChargeEnergy;
        /// <summary>
        /// Point time of the last point sent to the display per stage; the Send methods record it
        /// and the matching Notify Started methods reset it, so throttling restarts with each
        /// stage.
        /// </summary>
        private readonly AtomicULong _lastSendSlowPreChargePoint = new AtomicULong();
        private readonly AtomicULong _lastSendSlowDischargePoint = new AtomicULong();
        private readonly AtomicULong _lastSendSlowReChargePoint = new AtomicULong();
        /// <summary>
        /// Tracks the end-of-discharge voltage; it is fed with every received discharge point and
        /// read back as MinDischargeVoltage.
        /// </summary>
        private readonly VoltageCutOffDetector _cutOffVoltageDetector = new VoltageCutOffDetector();
        private StateExitCode _exitCode;
        private CompanyInfo _testCompany = new CompanyInfo();
        private volatile IAnalysisParameters _parameters;
        private volatile IAnalysisDisplay _display;
        private volatile IImageProvider _imageProvider;
        /// <summary>
        /// _restoring is true only while Restore replays database points: it forces each replayed
        /// point to be stored in memory and keeps the Store methods from writing it back.
        /// </summary>
        private readonly AtomicBool _restoring = new AtomicBool();
        /// <summary>
        /// Taken only around the database swap and reset steps of Restore.
        /// </summary>
        private object _dbMutex = new object();
        private Dictionary<int, double> _lastDynamicDataValues = new Dictionary<int, double>();

        #region constructing

        /// <summary>
        /// Creates storage object for analysis data 
        /// </summary>
        public AnalysisResults()
        {
            // The log list and the discharge filter must exist before ClearData, which clears the
            // one and resets the other.
            _logMessages = new List<LogMessage>();
            _dischargeFilter = new DischargeDataFilter();
            // InitialState clears identity, flags and statistics; _database is still null at this
            // point, so ClearData returns before touching any database.
            ClearData(new ResetEventArgs(ResetEvent.InitialState));
        }

        /// <summary>
        /// Builds results from a saved database; the logger is set first so that problems during
        /// Restore can be logged.
        /// </summary>
        internal AnalysisResults(AnalysisDatabase db) : this()
        {
            SetLogger(db.Logger);
            Restore(db);
        }

        /// <summary>
        /// The finalizer passes false, so Dispose returns without touching the database; only an
        /// explicit Dispose releases it.
        /// </summary>
        ~AnalysisResults()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Stored in a volatile field; StartAnalysis also sets it, and ClearData on NewAnalysis or
        /// InitialState clears it.
        /// </summary>
        public void SetParameters(IAnalysisParameters parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// With no display set, every notification below is skipped by its null-conditional call.
        /// </summary>
        public void SetDisplay(IAnalysisDisplay display)
        {
            _display = display;
        }

        public void SetImageProvider(IImageProvider provider)
        {
            _imageProvider = provider;
        }

        /// <summary>
        /// The logger is shared with the cut-off detector so both report through the same logger.
        /// </summary>
        public void SetLogger(ILogger logger)
        {
            _logger = logger;
            _cutOffVoltageDetector.SetLogger(logger);
        }

        /// <summary>
        /// Restores a previously unfinished analysis from a database
        /// </summary>
        /// <param name="db">The database to load the results from</param>
        internal void Restore(AnalysisDatabase db)
        {
            // Order matters here. The database is set before TryUpdate and ClearData, and
            // ClearData gets Recovery, which resets statistics and filters but keeps the stage
            // flags, start stamps and database contents. The replay below therefore starts from
            // empty sums with the stored stage history intact.
            lock (_dbMutex)
            {
                SetDatabase(db);
                TryUpdate();
                InitializePoolableItems();
                ClearData(new ResetEventArgs(ResetEvent.Recovery));
            }

            // Replays discharge, then charge, then measurement points through the normal
            // processing paths with _restoring set, then clears that flag; _restored stays set
            // afterwards.
            BeginRestore();
            RestoreDischargeData();
            RestoreChargerData();
            RestoreMeasurementData();
            EndRestore();
        }

        #region Restore
        /// <summary>
        /// Attaching a database also switches the logger to the database's logger.
        /// </summary>
        private void SetDatabase(AnalysisDatabase database)
        {
            _database = database;
            SetLogger(database.Logger);
        }

        /// <summary>
        /// Upgrades the field values one version at a time from _dataVersion to DATA_VERSION.
        /// Version 1 data has no Started flags, so they are derived: a finished pre-charge implies
        /// it started, and a discharge or re-charge stamp above MinValue implies that stage
        /// started. Example: _dataVersion 1 runs case 1, becomes 2, and the loop ends; at
        /// DATA_VERSION or above the loop does not run.
        /// </summary>
        private void TryUpdate()
        {
            while (_dataVersion < DATA_VERSION)
            {
                switch (_dataVersion)
                {
                    case 1:
                        if (_finishedPreCharge) _startedPreCharge.Set();
                        if (_startedDischarging > DateTime.MinValue) _startedDischarge.Set();
                        if (_startedReCharging > DateTime.MinValue) _startedReCharge.Set();
                        break;
                    default:
                        break;
                }

                _dataVersion++;
            }
        }

        /// <summary>
        /// Stores the provider's data descriptions in the database, then announces the provider to
        /// the display; any display exception is logged.
        /// </summary>
        internal void AddDynamicDataProvider(IDynamicDataProvider provider)
        {
            _database.Add(provider.DataDescription);

            SendDynamicDataProvider(provider);
        }

        /// <summary>
        /// A Hot restore does not re-announce the provider to the display; any other restore type
        /// does.
        /// </summary>
        internal void RestoreDynamicDataProvider(IDynamicDataProvider provider, RestoreType restoreType)
        {
            if(restoreType == RestoreType.Hot)
            {
                return;
            }

            SendDynamicDataProvider(provider);
        }

        /// <summary>
        /// Writes the values to the database first, then forwards them to the display.
        /// </summary>
        internal void AddDynamicData(IDynamicDataProvider provider, IDynamicData[] values)
        {
            _database.Add(values);

            SendDynamicData(provider, values);
        }

        /// <summary>
        /// Display failures are logged under StateProcess and never reach the caller.
        /// </summary>
        private void SendDynamicDataProvider(IDynamicDataProvider provider)
        {
            try
            {
                _display?.DynamicDataProviderAdded(provider);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        /// <summary>
        /// Once a restore has happened, values are reported as coming from this object rather than
        /// from the provider that produced them.
        /// </summary>
        private void SendDynamicData(IDynamicDataProvider provider, IDynamicData[] values)
        {
            try
            {
                _display?.DynamicDataAdded(_restored ? (IDynamicDataProvider)this : provider, values);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        /// <summary>
        /// Hands the three charger last-point fields to ObjectPool.Add; Restore calls this before
        /// ClearData, which swaps some of these fields to null.
        /// </summary>
        public void InitializePoolableItems()
        {
            ObjectPool.Add(_lastPreChargeData);
            ObjectPool.Add(_lastReChargeData);
            ObjectPool.Add(_lastChargerData);
        }

        /// <summary>
        /// Restore never clears _restored; only ClearData with NewAnalysis or InitialState resets
        /// it.
        /// </summary>
        private void BeginRestore()
        {
            _restoring.Set(true);
            _restored.Set(true);
        }

        /// <summary>
        /// If the discharge had already finished, DischargingFinished runs again to flush the held
        /// point and notify the display.
        /// </summary>
        private void RestoreDischargeData()
        {
            ImportDischargePoints();
            if (FinishedDischarge) DischargingFinished();
        }

        /// <summary>
        /// Replays each stored discharge point; the list is handed to ObjectPool.ClearList once it
        /// has been processed.
        /// </summary>
        private void ImportDischargePoints()
        {
            var dischargeList = _database.GetDischargerPointList();

            ProcessDischargeList(dischargeList.Cast<DischargerData>());

            ObjectPool.ClearList(dischargeList);
        }

        /// <summary>
        /// During the replay the filter is asked, with its second argument true, before each point
        /// is processed; ProcessDischargeData then stores the point unconditionally because
        /// _restoring is set.
        /// </summary>
        private void ProcessDischargeList(IEnumerable<DischargerData> dischargeList)
        {
            foreach (var data in dischargeList)
            {
                if (_dischargeFilter.MustStorePoint(data, true))
                {
                    ProcessDischargeData(data);
                }
            }
        }

        /// <summary>
        /// Entry point for each discharge point. Under the lock, the filter (or _restoring) decides
        /// whether to store. A stored point first flushes the previously held point, so the last
        /// sample before a stored one is kept as well. A rejected point becomes the new held
        /// _lastDischargeData. Every point feeds the cut-off detector and becomes
        /// _lastReceivedDischargeData. After the lock, stored points always go to the display; held
        /// ones only when the throttle allows.
        /// </summary>
        public void ProcessDischargeData(DischargerData data)
        {
            var store = false;
            lock (_resultMutex)
            {
                store = _restoring || _dischargeFilter.MustStorePoint(data, false);

                if (store)
                {
                    StoreLastNotStoredData();
                    StoreData(data);
                }
                else
                {
                    ObjectPool.Swap(_lastDischargeData, data);
                }

                CalculateDischargeEndVoltage(data);
                ObjectPool.Swap(_lastReceivedDischargeData, data);
            }

            if(store || MaySendPointsToResults(data))
            {
                SendDischargeData(data, store);
            }
        }

        /// <summary>
        /// True for fast-changing points, for any point more than 1000 ms after the last one sent,
        /// and for each point in the first 1000 ms. Example: with the last point sent at 5000 ms, a
        /// slow point at 5800 ms is held back and one at 6100 ms is sent.
        /// </summary>
        private bool MaySendPointsToResults(IDischargerData data)
        {
            return data.FastChange || ((data.TimeMS - _lastSendSlowDischargePoint) > UpdateUIWhenNoFastChangeMS) || (data.TimeMS < UpdateUIWhenNoFastChangeMS);
        }

        /// <summary>
        /// Flushes the held discharge point: it is sent to the display as stored, added to the
        /// statistics and the database, and the held slot is cleared; with nothing held it returns
        /// at once.
        /// </summary>
        private void StoreLastNotStoredData()
        {
            var temporaryData = _lastDischargeData.Value;
            if (temporaryData == null)
            {
                return;
            }

            SendDischargeData(temporaryData, true);

            StoreData(temporaryData);
            ObjectPool.Swap(_lastDischargeData, null);
        }

        /// <summary>
        /// Statistics are updated before the database write; Store itself skips the write while
        /// restoring.
        /// </summary>
        private void StoreData(IDischargerData data)
        {
            CalculateMinMaxDischargeValues(data);
            CalculateDischargeAverages(data);
            StoreDischargeCapacity(data);

            Store(data);
        }

        /// <summary>
        /// Tracks the maximum voltage and the current extremes of stored discharge points; the
        /// minimum voltage comes from the cut-off detector instead.
        /// </summary>
        private void CalculateMinMaxDischargeValues(IDischargerData data)
        {
            if (data.VBatLoad > _maximumDischargeVoltage)
            {
                _maximumDischargeVoltage = data.VBatLoad;
            }

            if (data.DischargeCurrent > _maximumDischargeCurrent)
            {
                _maximumDischargeCurrent = data.DischargeCurrent;
            }

            if (data.DischargeCurrent < _minimumDischargeCurrent)
            {
                _minimumDischargeCurrent = data.DischargeCurrent;
            }

            // Impedance maximum is debounced. The test reads the counter before incrementing it,
            // so from 0 the counts 0 through 5 fail and the seventh higher sample, with the
            // counter at 6, becomes the new maximum.
            if(data.Impedance > _impedanceMax)
            {
                if (_maxImpedanceDebounce++ > MaxImpedanceDebounce)
                {
                    _impedanceMax = data.Impedance;
                }
            }
            else if(data.Impedance < _impedanceMax)
            {
                _maxImpedanceDebounce = 0;
            }
        }

        /// <summary>
        /// Leaves the first stored samples after a discharge reset out of the averages: with the
        /// counter at 10, ten samples count it down to 0 and are skipped, and the eleventh is the
        /// first one summed. Once the counter is 0, the first test stops any further decrement.
        /// </summary>
        private void CalculateDischargeAverages(IDischargerData data)
        {
            if (_ignoreSamplesInAverage > 0 && _ignoreSamplesInAverage-- > 0)
            {
                return;
            }

            _dischargeVoltageSum += data.VBatLoad;
            _dischargeCurrentSum += data.DischargeCurrent;
            _impedanceSum += data.Impedance;
            _dischargeSumCount++;
        }

        /// <summary>
        /// Capacity and energy are taken as reported by the latest stored point; they are not
        /// accumulated here.
        /// </summary>
        private void StoreDischargeCapacity(IDischargerData data)
        {
            _dischargeCapacity = data.Capacity_Ah;
            _dischargeEnergy = data.Energy_Wh;
        }

        private void CalculateDischargeEndVoltage(IDischargerData data)
        {
            _cutOffVoltageDetector.CheckCutOffVoltage(data);
        }

        /// <summary>
        /// While restoring, the point already comes from the database, so it is not written again.
        /// </summary>
        private void Store(IDischargerData data)
        {
            if (_restoring) return;
            _database.Add(data);
        }

        /// <summary>
        /// Replays the charge points, then repeats the finish handling for the completed stage: a
        /// finished re-charge takes priority, and a finished pre-charge is finished again only if
        /// re-charge had not started.
        /// </summary>
        private void RestoreChargerData()
        {
            ImportChargePoints();
            if (StartedReCharge && FinishedReCharge)
            {
                ReChargingFinished();
                return;
            }

            if (FinishedPreCharge && !StartedReCharge)
            {
                PreChargingFinished();
            }
        }

        /// <summary>
        /// The database holds charge points of one stage only, because ReChargingStarted deletes
        /// them. So if re-charge had started, every stored point is replayed as re-charge;
        /// otherwise every point is replayed as pre-charge.
        /// </summary>
        private void ImportChargePoints()
        {
            var chargeList = _database.GetChargerPointList();

            if (StartedReCharge)
            {
                ProcessReChargeList(chargeList.Cast<ChargerData>());
            }
            else
            {
                ProcessPreChargeList(chargeList.Cast<ChargerData>());
            }

            ObjectPool.ClearList(chargeList);
        }

        private void ProcessReChargeList(IEnumerable<ChargerData> chargerList)
        {
            foreach (var data in chargerList)
            {
                if (_reChargeFilter.MustStorePoint(data, true))
                {
                    ProcessReChargeData(data);
                }
            }
        }

        /// <summary>
        /// Same store-or-hold scheme as ProcessDischargeData, with _lastChargerData plus
        /// _chargerDataPending as the held slot. _lastReChargeData always ends up with the newest
        /// point and drives ReChargeDuration; the display is called outside the lock.
        /// </summary>
        public void ProcessReChargeData(ChargerData data)
        {
            var storeData = false;
            lock (_resultMutex)
            {
                storeData = _restoring || _reChargeFilter.MustStorePoint(data, false);
                if (storeData)
                {
                    StoreLastNotStoredReChargeData();
                    StoreReChargeData(data);
                }
                else
                {
                    // Held back: kept as pending so that the next stored point or
                    // ReChargingFinished can flush it.
                    ObjectPool.Swap(ref _lastChargerData, data);
                    _chargerDataPending = true;
                }

                ObjectPool.Swap(ref _lastReChargeData, data);
            }

            if(storeData || MaySendReChargePointsToResults(data))
            {
                SendReChargeData(data, storeData);
            }
        }

        private bool MaySendReChargePointsToResults(IChargerData data)
        {
            return data.FastChange || ((data.TimeMS - _lastSendSlowReChargePoint) > UpdateUIWhenNoFastChangeMS) || (data.TimeMS < UpdateUIWhenNoFastChangeMS);
        }

        /// <summary>
        /// Returns early unless a point is held and still marked pending; after the point is
        /// stored, the shared slot is cleared.
        /// </summary>
        private void StoreLastNotStoredReChargeData()
        {
            if (_lastChargerData == null || !_chargerDataPending)
            {
                return;
            }

            SendReChargeData(_lastChargerData, true);

            StoreReChargeData(_lastChargerData);

            ObjectPool.Swap(ref _lastChargerData, null);
        }

        /// <summary>
        /// ProcessChargeCalculations also moves _lastChargerData to this point and clears the
        /// pending flag.
        /// </summary>
        private void StoreReChargeData(IChargerData data)
        {
            ProcessChargeCalculations(data);
            StoreReChargeCapacity(data);

            Store(data);
        }

        private void StoreReChargeCapacity(IChargerData data)
        {
            _reChargeCapacity = data.Capacity_Ah;
            _reChargeEnergy = data.Energy_Wh;
        }

        private void Store(IChargerData data)
        {
            if (_restoring) return;
            _database.Add(data);
        }

        private void ProcessPreChargeList(IEnumerable<ChargerData> chargerList)
        {
            foreach (var data in chargerList)
            {
                if (_preChargeFilter.MustStorePoint(data, true))
                {
                    ProcessPreChargeData(data);
                }
            }
        }

        /// <summary>
        /// Pre-charge counterpart of ProcessReChargeData. It shares _lastChargerData,
        /// _chargerDataPending and the charge sums with re-charge, which is why both Started
        /// methods reset them at each stage start.
        /// </summary>
        public void ProcessPreChargeData(ChargerData data)
        {
            var storeData = false;
            lock (_resultMutex)
            {
                storeData = _restoring || _preChargeFilter.MustStorePoint(data, false);

                if (storeData)
                {
                    StoreLastNotStoredPreChargeData();
                    StorePreChargeData(data);
                }
                else
                {
                    ObjectPool.Swap(ref _lastChargerData, data);
                    _chargerDataPending = true;
                }

                ObjectPool.Swap(ref _lastPreChargeData, data);
            }

            if(storeData || MaySendPreChargePointsToResults(data))
            {
                SendPreChargeData(data, storeData);
            }
        }

        private bool MaySendPreChargePointsToResults(IChargerData data)
        {
            return data.FastChange || ((data.TimeMS - _lastSendSlowPreChargePoint) > UpdateUIWhenNoFastChangeMS) || (data.TimeMS < UpdateUIWhenNoFastChangeMS);
        }

        /// <summary>
        /// Pre-charge variant of the held-point flush; PreChargingFinished relies on it to keep the
        /// final sample.
        /// </summary>
        private void StoreLastNotStoredPreChargeData()
        {
            if (_lastChargerData == null || !_chargerDataPending)
            {
                return;
            }

            SendPreChargeData(_lastChargerData, true);

            StorePreChargeData(_lastChargerData);
            ObjectPool.Swap(ref _lastChargerData, null);
        }

        private void StorePreChargeData(IChargerData data)
        {
            ProcessChargeCalculations(data);
            StorePreChargeCapacity(data);

            Store(data);
        }

        /// <summary>
        /// After the statistics, the shared slot points at the stored data and is marked not
        /// pending, so LastChargerData shows the newest point whichever path it took. The as-cast
        /// yields null for an IChargerData that is not a ChargerData.
        /// </summary>
        private void ProcessChargeCalculations(IChargerData data)
        {
            CalculateMinMaxChargeValues(data);
            CalculateChargeAverages(data);
            ObjectPool.Swap(ref _lastChargerData, data as ChargerData);
            _chargerDataPending = false;
        }

        /// <summary>
        /// Minimum fields start at double.MaxValue after a clear, so the first stored point sets
        /// both extremes.
        /// </summary>
        private void CalculateMinMaxChargeValues(IChargerData data)
        {
            if (data.VBat > _maximumChargeVoltage)
            {
                _maximumChargeVoltage = data.VBat;
            }

            if (data.VBat < _minimumChargeVoltage)
            {
                _minimumChargeVoltage = data.VBat;
            }

            if (data.ChargeCurrent > _maximumChargeCurrent)
            {
                _maximumChargeCurrent = data.ChargeCurrent;
            }

            if (data.ChargeCurrent < _minimumChargeCurrent)
            {
                _minimumChargeCurrent = data.ChargeCurrent;
            }
        }

        /// <summary>
        /// Unlike the discharge averages, no leading samples are skipped here.
        /// </summary>
        private void CalculateChargeAverages(IChargerData data)
        {
            _chargeCurrentSum += data.ChargeCurrent;
            _chargeVoltageSum += data.VBat;
            _chargeSumCount++;
        }

        private void StorePreChargeCapacity(IChargerData data)
        {
            _preChargeCapacity = data.Capacity_Ah;
            _preChargeEnergy = data.Energy_Wh;
        }

        /// <summary>
        /// Passes the point straight to the display; nothing is stored or counted.
        /// </summary>
        public void ProcessDelayForChargeData(IChargerData data)
        {
            SendDelayForChargeData(data);
        }

        /// <summary>
        /// Starts the re-charge stage. It clears the shared held slot, the re-charge last point,
        /// capacity, energy and charge sums, and stamps the start as _startTime plus
        /// _totalDuration. It also deletes the database charger points, so only re-charge points
        /// are kept there from now on; charge extremes are not reset.
        /// </summary>
        public void ReChargingStarted()
        {
            lock (_resultMutex)
            {
                ObjectPool.Swap(ref _lastChargerData, null);
                ObjectPool.Swap(ref _lastReChargeData, null);
                _startedReCharging = _startTime.Add(_totalDuration);
                _startedReCharge.Set();
                _reChargeCapacity = 0;
                _reChargeEnergy = 0;
                _chargeCurrentSum = 0;
                _chargeVoltageSum = 0;
                _chargeSumCount = 0;

                _database.ClearChargerPoint();
            }

            NotifyReChargeStarted();
        }

        /// <summary>
        /// The finished flag is set before the held point is flushed, and the display is told last.
        /// </summary>
        public void ReChargingFinished()
        {
            _finishedReCharge.Set();
            StoreLastNotStoredReChargeData();

            NotifyReChargeFinished();
        }

        /// <summary>
        /// While restoring, ProcessMeasurementData returns before writing, so replayed points are
        /// not added to the database a second time.
        /// </summary>
        private void RestoreMeasurementData()
        {
            ImportMeasurmentList();
        }

        private void ImportMeasurmentList()
        {
            var dataList = _database.GetMeasurementDataPointList();

            foreach (var data in dataList.Cast<MeasurementData>())
            {
                ProcessMeasurementData(data);
            }

            ObjectPool.ClearList(dataList);
        }

        /// <summary>
        /// Writes live measurement data to the database under the lock; while restoring it returns
        /// at once, without a display call.
        /// </summary>
        public void ProcessMeasurementData(IMeasurementData data)
        {
            lock (_resultMutex)
            {
                if (_restoring) return;
                _database.Add(data);
            }

            NotifyMeasurementDataAdded(data);
        }

        /// <summary>
        /// From here on the Process methods filter and persist points normally.
        /// </summary>
        private void EndRestore()
        {
            _restoring.Reset();
        }
        #endregion

        /// <summary>
        /// BMS event log items go straight to the database, with no lock and no display call.
        /// </summary>
        internal void Store(IBMSEventLogItem[] items)
        {
            _database.Add(items);
        }

        #region analysis cycle
        /// <summary>
        /// Begins the first cycle: sets Started, stores the parameters, loads the test company
        /// info, stamps the clock start and resets the cycle count to 1. It returns at once while a
        /// started run is unfinished; the display is notified outside the lock.
        /// </summary>
        public void StartAnalysis(IAnalysisParameters parameters)
        {
            if (_started && !_finished) return; //Can't start new cycle when it can be restored.

            lock (_resultMutex)
            {
                _started.Set();
                SetParameters(parameters);
                _testCompany.Load();
                _startTime = DateTime.Now;
                _analysisCount.Set(1);
                Name = parameters.Name;
            }

            NotifyAnalysisStarted(parameters);
        }

        /// <summary>
        /// Later cycles only raise the count and re-announce the stored parameters; start time and
        /// duration are left as they are.
        /// </summary>
        public void CycleStartAnalysis()
        {
            _analysisCount.Increment();
            lock (_resultMutex)
            {
                NotifyAnalysisStarted(_parameters);
            }
        }

        /// <summary>
        /// Clears all data from the datapoints, should be called when starting an analysis.
        /// </summary>
        public void ClearData(ResetEventArgs args)
        {
            // The ResetEvent picks the scope. NewAnalysis and InitialState reset identity,
            // counters, exit code, parameters and all run flags; NextCycle clears the log and
            // marks the run started but unfinished. Every event, Recovery included, resets charge
            // and discharge statistics and filters. The display is told after the lock.
            lock (_resultMutex)
            {
                if (IsNewAnalysis(args.Event) || IsIntialSet(args.Event))
                {
                    _name = "";
                    _logMessages.Clear();
                    _analysisCount.Set(1);
                    _startTime = DateTime.MinValue;
                    _totalDuration = TimeSpan.Zero;
                    _exitCode = StateExitCode.OK;
                    _parameters = null;
                    _markedInvalid.Reset();
                    _bmsHasReadLog.Reset();
                    _started.Reset();
                    _finished.Reset();
                    _restored.Reset();
                }

                if (IsNextCycle(args.Event))
                {
                    _logMessages.Clear();
                    _bmsHasReadLog.Reset();
                    _started.Set();
                    _finished.Reset();
                    _markedInvalid.Reset();
                }

                ClearChargeData(args.Event);
                ClearDischargeData(args.Event);
            }

            NotifyResultsCleared(args);

            // Newly constructed results have no database yet, so the initial clear stops here.
            if (_database == null)
            {
                return;
            }

            // NewAnalysis resets the whole database and NextCycle clears only its data points;
            // InitialState and Recovery leave it untouched.
            if (IsNewAnalysis(args.Event))
            {
                _database.Reset();
            }

            if (IsNextCycle(args.Event))
            {
                _database.ClearDataPoints();
            }

        }

        private static bool IsNewAnalysis(ResetEvent resetEvent)
        {
            return resetEvent == ResetEvent.NewAnalysis;
        }

        public bool IsNextCycle(ResetEvent resetEvent)
        {
            return resetEvent == ResetEvent.NextCycle;
        }

        private static  bool IsIntialSet(ResetEvent resetEvent)
        {
            return resetEvent == ResetEvent.InitialState;
        }

        /// <summary>
        /// NewAnalysis and NextCycle are the events that also clear stage flags and start stamps.
        /// </summary>
        private static bool StartsAnalysis(ResetEvent resetEvent)
        {
            return resetEvent == ResetEvent.NewAnalysis || resetEvent == ResetEvent.NextCycle;
        }

        /// <summary>
        /// Stage flags, start stamps and the shared charger slot are cleared only when an analysis
        /// starts; extremes, filters, capacities, energies and sums are cleared for every event.
        /// </summary>
        private void ClearChargeData(ResetEvent resetEvent)
        {
            if (StartsAnalysis(resetEvent))
            {
                _startedPreCharge.Reset();
                _finishedPreCharge.Reset();
                _startedReCharge.Reset();
                _finishedReCharge.Reset();
                _startedPreCharging = DateTime.MinValue;
                _startedReCharging = DateTime.MinValue;

                ObjectPool.Swap(ref _lastChargerData, null);
            }

            _maximumChargeCurrent = 0;
            _minimumChargeCurrent = double.MaxValue;
            _maximumChargeVoltage = 0;
            _minimumChargeVoltage = double.MaxValue;

            _reChargeFilter.Reset();
            _reChargeCapacity = 0;
            _reChargeEnergy = 0;
            _chargeCurrentSum = 0;
            _chargeVoltageSum = 0;
            _chargeSumCount = 0;
            ObjectPool.Swap(ref _lastReChargeData, null);

            _preChargeFilter.Reset();

            _preChargeCapacity = 0;
            _preChargeEnergy = 0;
            _chargeCurrentSum = 0;
            _chargeVoltageSum = 0;
            _chargeSumCount = 0;
        }

        /// <summary>
        /// Same split for discharge: flags and stamp only on a starting event, everything else
        /// always, including re-arming the 10-sample skip and resetting the cut-off detector.
        /// </summary>
        private void ClearDischargeData(ResetEvent resetEvent)
        {
            if (StartsAnalysis(resetEvent))
            {
                _finishedDischarge.Reset();
                _startedDischarge.Reset();
                _startedDischarging = DateTime.MinValue;
            }

            ObjectPool.Swap(_lastDischargeData, null);

            _dischargeFilter.Reset();

            _dischargeCurrentLimitingOccurred = 0;
            _dischargeVoltageSum = 0;
            _dischargeCurrentSum = 0;
            _impedanceSum = 0;
            _impedanceMax = 0;
            _dischargeSumCount = 0;
            _ignoreSamplesInAverage = 10;
            _maximumDischargeCurrent = 0;
            _minimumDischargeCurrent = double.MaxValue;
            _maximumDischargeVoltage = 0;
            _cutOffVoltageDetector.Reset();
            _dischargeCapacity = 0;
            _dischargeEnergy = 0;
        }

        /// <summary>
        /// Takes the lock and logs any exception, including the one UpdateResultsDuration throws
        /// for negative input.
        /// </summary>
        public void TryUpdateResultsDuration(int msPassed)
        {
            lock (_resultMutex)
            {
                try
                {
                    UpdateResultsDuration(msPassed);
                }
                catch(Exception e)
                {
                    _logger.Log(Source.StateProcess, e);
                }
            }
        }

        /// <summary>
        /// Adds msPassed to the active duration only while the run is started and unfinished.
        /// Example: 250 ms becomes 250 × 10,000 = 2,500,000 ticks. The lock is re-entrant, so a
        /// call through TryUpdateResultsDuration works; the display gets the new total afterwards.
        /// </summary>
        public void UpdateResultsDuration(int msPassed)
        {
            if (!_started || _finished) return;

            if (msPassed < 0)
                throw new Exception("negative time passed");

            lock (_resultMutex)
            {
                _totalDuration = _totalDuration.Add(new TimeSpan((long)msPassed * TimeSpan.TicksPerMillisecond));
            }

            SendDurationUpdate(_totalDuration);
        }

        /// <summary>
        /// Forwards the getter to the attached database under the lock; a database must be
        /// attached.
        /// </summary>
        public void SetApplicationStateGetter(Func<string> applicationStateGetter)
        {
            lock (_resultMutex)
            {
                _database.SetApplicationStateGetter(applicationStateGetter);
            }
        }

        /// <summary>
        /// Prime charge data goes only to the display.
        /// </summary>
        public void AddPrimeChargeData(IChargerData data)
        {
            SendPrimeChargeData(data);
        }

        /// <summary>
        /// Ends the discharge stage: the held point gets a last cut-off check, the detector is told
        /// discharge stopped, and the held point is flushed. The flush nulls _lastDischargeData, so
        /// it is then set back to that point, or to the filter's last sent point if none was held,
        /// which keeps DischargeDuration valid. An InvalidOperationException here is swallowed so
        /// the finish notification still goes out.
        /// </summary>
        public void DischargingFinished()
        {
            lock(_resultMutex)
            {
                try
                {
                    _finishedDischarge.Set();
                    var lastData = _lastDischargeData.Value;

                    if (lastData != null)
                    {
                        CalculateDischargeEndVoltage(lastData);
                    }

                    _cutOffVoltageDetector.DischageStopped();
                    StoreLastNotStoredData();

                    ObjectPool.Swap(_lastDischargeData, lastData ?? _dischargeFilter.LastSendData);
                }
                catch(InvalidOperationException)
                {
                }
            }

            NotifyDischargeFinished();
        }

        /// <summary>
        /// Resets the held point, the cut-off detector, capacity and energy, and stamps the start
        /// from accumulated time; sums and extremes are left to ClearData.
        /// </summary>
        public void DischargingStarted()
        {
            lock (_resultMutex)
            {
                ObjectPool.Swap(_lastDischargeData, null);
                _cutOffVoltageDetector.Reset();
                _startedDischarging = _startTime.Add(_totalDuration);
                _dischargeCapacity = 0;
                _dischargeEnergy = 0;
                _startedDischarge.Set();
            }

            NotifyDischargeStarted();
        }

        /// <summary>
        /// Mirrors ReChargingFinished: set the flag, flush the held point, then notify.
        /// </summary>
        public void PreChargingFinished()
        {
            _finishedPreCharge.Set();
            StoreLastNotStoredPreChargeData();

            NotifyPreChargeFinished();
        }

        /// <summary>
        /// Starts pre-charge by resetting the shared slot, the pre-charge last point, capacity,
        /// energy and charge sums; unlike re-charge, it leaves the database charger points in
        /// place.
        /// </summary>
        public void PreChargingStarted()
        {
            lock (_resultMutex)
            {
                ObjectPool.Swap(ref _lastChargerData, null);
                ObjectPool.Swap(ref _lastPreChargeData, null);
                _startedPreCharging = _startTime.Add(_totalDuration);

                _preChargeCapacity = 0;
                _chargeCurrentSum = 0;
                _chargeVoltageSum = 0;
                _preChargeEnergy = 0;
                _chargeSumCount = 0;

                _startedPreCharge.Set();
            }

            NotifyPreChargeStarted();
        }

        /// <summary>
        /// No more datapoints will be added because the programm is going to quit
        /// </summary>
        public void AbortAnalysis()
        {
            // Finished also stops UpdateResultsDuration from adding time.
            _finished.Set();

            NotifyAnalysisAborted();
        }

        /// <summary>
        /// Sets the same flag as AbortAnalysis; only the display notification differs.
        /// </summary>
        public void FinishedAnalysis()
        {
            _finished.Set();

            NotifyAnalysisFinished();
        }

        /// <summary>
        /// The message number is Count + 1, read before the lock is taken.
        /// </summary>
        public void LogSlotMessage(MessageType type, string state, TimeSpan stateRunTime, string message)
        {
            var logMessage = new LogMessage(_logMessages.Count + 1, type, state, stateRunTime, message);
            lock(_resultMutex)
            {
                _logMessages.Add(logMessage);
            }

            SendMessage(logMessage);
        }

        #endregion

        public IOverallAnalysisResult ValidateWithParameters(IAnalysisParameters analysisParameters)
        {
            return ValidateWithParameters(analysisParameters, false);
        }

        /// <summary>
        /// Validation is delegated to OverallAnalysisResults.CreateEndResults, with this object as
        /// the data source.
        /// </summary>
        public IOverallAnalysisResult ValidateWithParameters(IAnalysisParameters analysisParameters, bool forceValidate)
        {
            return OverallAnalysisResults.CreateEndResults(_logger, analysisParameters, this, forceValidate);
        }

        /// <summary>
        /// commitDone is handed to the database, which decides when it runs.
        /// </summary>
        internal void Commit(Action commitDone, string batterySlotData)
        {
            _database.Commit(commitDone, batterySlotData);
        }

        /// <summary>
        /// Without parameters nothing is written and the callback gets null. Otherwise the result
        /// path is built from the results folder, parameters, start time and cycle count. The
        /// database is copied to the result file first, then each output plugin runs with its own
        /// exception handling, then printing, and the output folder is logged. An exception in the
        /// path or copy steps is logged and skips the callback.
        /// </summary>
        public void SaveCompleted(Action<IResultPathInfo> reportGenerationFinished)
        {
            try
            {
                ResultPathInfo resultPath = null;
                if(_parameters != null)
                {
                    resultPath = new ResultPathInfo(Path.Combine(Settings.Current.AnalysisResultsFolder), _parameters, _startTime, _analysisCount);

                    StoreResultFile(resultPath);

                    foreach (var iop in PluginManager.GetOutputGenerators())
                    {
                        TryProcessResultData(iop, resultPath);
                    }

                    // _parameters is known to be non-null inside this branch, which
                    // TryPrintAfterMeasurment relies on.
                    TryPrintAfterMeasurment(resultPath);

                    LogSlotMessage(MessageType.Debug, null, TimeSpan.Zero, Utils.Format(Strings.ResultsUnder, resultPath.WebOutputDirectory));
                }

                reportGenerationFinished?.Invoke(resultPath);
            }
            catch (Exception exc)
            {
                _logger.Log(Source.StateProcess, exc, "Could not save finished results");
            }
        }

        /// <summary>
        /// Copies the database to the result path with the configured extension; the true argument
        /// is passed through to Duplicate.
        /// </summary>
        private void StoreResultFile(IResultPathInfo pathInfo)
        {
            var outputFilePath = pathInfo.CreateFilePath(Settings.Current.AnalysisResultExtension);
            _database.Duplicate(outputFilePath, true);
        }

        /// <summary>
        /// A plugin that returns false logs a warning and one that throws is logged with its name;
        /// the loop in SaveCompleted goes on in both cases.
        /// </summary>
        private void TryProcessResultData(IOutputPlugin iop, IResultPathInfo pathInfo)
        {
            try
            {
                if (!iop.ProcessResultData(_logger, _parameters, this, pathInfo, Settings.Current.GetNewSettingsHandler()))
                {
                    _logger.LogWarning(Source.StateProcess, "Failed to generate output ");
                }
            }
            catch (Exception exc)
            {
                _logger.Log(Source.StateProcess, exc, Utils.Format("Failed to generate output with module: {0}", iop.Name));
            }
        }

        /// <summary>
        /// With both the global setting and the parameter flag on, only the first registered
        /// printer is used. With the global setting off, a run whose name ends in the BMS readout
        /// suffix has the PDF beside its result path opened by the shell; a failure to open it is
        /// logged.
        /// </summary>
        private void TryPrintAfterMeasurment(ResultPathInfo resultPath)
        {
            if (Settings.Current.PrintAfterMeasurement && _parameters.MeasurementParams.PrintReportAutomatically)
            {
                var printers = PluginManager.GetOutputPrinters();
                if (printers.Length > 0)
                {
                    printers[0].Print(null, _logger, _parameters, this, true, Settings.Current.GetNewSettingsHandler());
                }
            }
            else if (!Settings.Current.PrintAfterMeasurement && _parameters.Name.EndsWith(BelnoRo.Logic.Data.MeasurementParameters.BmsReadoutName))
            {
                // Since PrintAfterMeasurement is off, PrintAfterMeasurement will not generate the PDF for BMS Readouts
                // So, they have to be manually generated and opened here.

                try
                {
                    Process.Start(resultPath.FullPath + ".pdf");
                }
                catch (Exception e)
                {
                    Logger.Log(Source.Settings, e, "Failed to open BMS readout PDF");
                }
            }
        }

        /// <summary>
        /// Same copy as StoreResultFile, to a caller-given path.
        /// </summary>
        internal void ExportToPath(string path)
        {
            _database.Duplicate(path, true);
        }

        public void LoadFinished()
        {
            _database.LoadFinished();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path returns at once; an explicit Dispose releases the database and nulls
        /// the field, so a second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _database?.Dispose();

            _database = null;
        }

        #region Delegation methods
        /// <summary>
        /// Each delegation method calls the display only if one is set and logs any exception it
        /// throws, so display faults never interrupt result processing.
        /// </summary>
        private void SendPrimeChargeData(IChargerData data)
        {
            try
            {
                _display?.UpdatePrimeChargeData(data);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyAnalysisStarted(IAnalysisParameters parameters)
        {
            try
            {
                _display?.AnalysisStarted(parameters);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void SendDurationUpdate(TimeSpan duration)
        {
            try
            {
                _display?.DurationUpdated(duration);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        public void UpdateIdleData(IIdleData data)
        {
            try
            {
                _display?.IdleDataAdded(data);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        /// <summary>
        /// Resetting the send time lets the throttle start afresh for the new stage.
        /// </summary>
        private void NotifyPreChargeStarted()
        {
            _lastSendSlowPreChargePoint.Reset();

            try
            {
                _display?.PreChargeStarted();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyMeasurementDataAdded(IMeasurementData data)
        {
            try
            {
                _display?.MeasurementDataAdded(data);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        /// <summary>
        /// The send time is recorded before the display call, so it is updated even if that call
        /// throws.
        /// </summary>
        private void SendPreChargeData(IChargerData data, bool stored)
        {
            _lastSendSlowPreChargePoint.Set(data.TimeMS);

            try
            {
                _display?.PreChargeDataAdded(data, stored);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyPreChargeFinished()
        {
            try
            {
                _display?.PreChargeFinished();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyDischargeStarted()
        {
            _lastSendSlowDischargePoint.Reset();

            try
            {
                _display?.DischargeStarted();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void SendDischargeData(IDischargerData data, bool stored)
        {
            _lastSendSlowDischargePoint.Set(data.TimeMS);

            try
            {
                _display?.DischargeDataAdded(data, stored);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyDischargeFinished()
        {
            try
            {
                _display?.DischargeFinished();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void SendDelayForChargeData(IChargerData data)
        {
            try
            {
                _display?.DelayForChargeData(data);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyReChargeStarted()
        {
            _lastSendSlowReChargePoint.Reset();

            try
            {
                _display?.ReChargeStarted();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void SendReChargeData(IChargerData data, bool stored)
        {
            _lastSendSlowReChargePoint.Set(data.TimeMS);

            try
            {
                _display?.ReChargeDataAdded(data, stored);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyReChargeFinished()
        {
            try
            {
                _display?.ReChargeFinished();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyAnalysisFinished()
        {
            try
            {
                _display?.AnalysisFinished();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyAnalysisAborted()
        {
            try
            {
                _display?.AnalysisAborted();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void SendMessage(LogMessage message)
        {
            try
            {
                _display?.MessageLogUpdated(message);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        private void NotifyResultsCleared(ResetEventArgs reset)
        {
            try
            {
                _display?.ResultsCleared(reset);
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }

        internal void NotifyDisconnected()
        {
            try
            {
                _display?.DeviceDisconnected();
            }
            catch (Exception e)
            {
                _logger.Log(Source.StateProcess, e);
            }
        }
        #endregion

        #region values
        /// <summary>
        /// A short description the the result data.
        /// </summary>
        /// <remarks>Is set automatically when the analysis it set.</remarks>
        public string Name
        {
            // Held in a volatile field; StartAnalysis sets it from the parameters and a
            // new-analysis clear empties it.
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Exposes TestCompany through the ICompanyInfo interface and is kept out of XML.
        /// </summary>
        [XmlIgnore]
        public ICompanyInfo _TestCompany
        {
            get { return TestCompany; }
        }

        public CompanyInfo TestCompany
        {
            get { return _testCompany; }
            set { _testCompany = value; }
        }

        /// <summary>
        /// Set from the clock by StartAnalysis and reset to MinValue by a new-analysis clear.
        /// </summary>
        public DateTime StartTime
        {
            get { lock (_resultMutex) { return _startTime; } }
            set { lock (_resultMutex) { _startTime = value; } }
        }

        [XmlIgnore]
        public TimeSpan TotalDuration
        {
            get { lock (_resultMutex) { return _totalDuration; } }
            set { lock (_resultMutex) { _totalDuration = value; } }
        }

        [XmlElement("StartDischarging")]
        public DateTime StartedDischarging
        {
            get { lock (_resultMutex) { return _startedDischarging; } }
            set { lock (_resultMutex) { _startedDischarging = value; } }
        }

        /// <summary>
        /// Offset of the discharge start from the analysis start, or TimeSpan.MaxValue if discharge
        /// never started. Example: with 45 minutes accumulated when DischargingStarted ran, the
        /// stamp is _startTime plus 45 minutes and this returns 45 minutes.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DischargeStartTime
        {
            get { lock (_resultMutex) { return _startedDischarge ? _startedDischarging.Subtract(_startTime) : TimeSpan.MaxValue; } }
        }


        /// <summary>
        /// Uses the point time of the held discharge point, which after DischargingFinished is the
        /// final point; it is zero while no point is held. Milliseconds times 10,000 give ticks.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DischargeDuration
        {
            get
            {
                lock (_resultMutex)
                {
                    return _startedDischarge && _lastDischargeData.Value != null ? new TimeSpan((long)_lastDischargeData.Value.TimeMS * TimeSpan.TicksPerMillisecond) : new TimeSpan(0);
                }
            }
        }

        public DateTime StartedPreCharging
        {
            get { lock (_resultMutex) { return _startedPreCharging; } }
            set { lock (_resultMutex) { _startedPreCharging = value; } }
        }

        /// <summary>
        /// MaxValue signals that pre-charge never started, as for the other stage offsets.
        /// </summary>
        [XmlIgnore]
        public TimeSpan PreChargeStartTime
        {
            get { lock (_resultMutex) { return _startedPreCharge ? _startedPreCharging.Subtract(_startTime) : TimeSpan.MaxValue; } }
        }

        [XmlElement("StartCharging")]
        public DateTime StartedReCharging
        {
            get { lock (_resultMutex) { return _startedReCharging; } }
            set { lock (_resultMutex) { _startedReCharging = value; } }
        }

        [XmlIgnore]
        public TimeSpan ReChargeStartTime
        {
            get { lock (_resultMutex) { return _startedReCharge ? _startedReCharging.Subtract(_startTime) : TimeSpan.MaxValue; } }
        }

        /// <summary>
        /// Re-charge takes priority over pre-charge; zero when neither has started.
        /// </summary>
        public TimeSpan ChargeDuration
        {
            get
            {
                lock (_resultMutex)
                {
                    if (_startedReCharge)
                    {
                        return ReChargeDuration;
                    }

                    if (_startedPreCharge)
                    {
                        return PreChargeDuration;
                    }
                }

                return new TimeSpan(0);
            }
        }

        public TimeSpan PreChargeDuration
        {
            get
            {
                lock (_resultMutex)
                {
                    return _startedPreCharge && _lastPreChargeData != null ? new TimeSpan((long)_lastPreChargeData.TimeMS * TimeSpan.TicksPerMillisecond) : new TimeSpan(0);
                }
            }
        }

        public TimeSpan ReChargeDuration
        {
            get
            {
                lock (_resultMutex)
                {
                    return _startedReCharge && _lastReChargeData != null ? new TimeSpan((long)_lastReChargeData.TimeMS * TimeSpan.TicksPerMillisecond) : new TimeSpan(0);
                }
            }
        }

        /// <summary>
        /// TotalDuration is kept out of XML, so the duration round-trips here as milliseconds; the
        /// cast drops fractions.
        /// </summary>
        public long TotalDurationMS
        {
            get { return (long)_totalDuration.TotalMilliseconds; }
            set { _totalDuration = TimeSpan.FromMilliseconds(value); }
        }

        /// <summary>
        /// Setter only and kept out of XML; assigned values are discarded.
        /// </summary>
        [XmlIgnore]
        public long ChargeDurationMS
        {
            set { }
        }

        [XmlIgnore]
        public long DischargeDurationMS
        {
            set { }
        }

        /// <summary>
        /// Serialized under the element name AnalysisCnt.
        /// </summary>
        [XmlElement("AnalysisCnt")]
        public int AnalysisCount
        {
            get
            {
                return _analysisCount;
            }
            set { _analysisCount.Set(value); }
        }

        /// <summary>
        /// TryUpdate compares this against DATA_VERSION to decide which migrations to run.
        /// </summary>
        public int DataVersion
        {
            get { return _dataVersion; }
            set { _dataVersion = value; }
        }

        public bool Started
        {
            get { return _started; }
            set { _started.Set(value); }
        }

        public bool BMSHasReadEventLog
        {
            get { return _bmsHasReadLog; }
            set { _bmsHasReadLog.Set(value); }
        }

        public bool StartedPreCharge
        {
            get { return _startedPreCharge; }
            set { _startedPreCharge.Set(value); }
        }

        public bool StartedDischarge
        {
            get { return _startedDischarge; }
            set { _startedDischarge.Set(value); }
        }

        public bool StartedReCharge
        {
            get { return _startedReCharge; }
            set { _startedReCharge.Set(value); }
        }

        public bool FinishedPreCharge
        {
            get { return _finishedPreCharge; }
            set { _finishedPreCharge.Set(value); }
        }

        public bool FinishedDischarge
        {
            get { return _finishedDischarge; }
            set { _finishedDischarge.Set(value); }
        }

        public bool FinishedReCharge
        {
            get { return _finishedReCharge; }
            set { _finishedReCharge.Set(value); }
        }


        /// <summary>
        /// The analysis has finished or has been aborted.
        /// </summary>
        public bool Finished
        {
            get { return _finished; }
            set { _finished.Set(value); }
        }

        public bool MarkInvalid
        {
            get { return _markedInvalid; }
            set { _markedInvalid.Set(value); }
        }

        /// <summary>
        /// Read from the attached database.
        /// </summary>
        public Version StateMachineVersion
        {
            get { return _database.StateMachineVersion; }
        }

        #region Data
        /// <summary>
        /// These getters read their lists directly from the attached database.
        /// </summary>
        public List<IDischargerData> GetDischargerData()
        {
            return _database.GetDischargerPointList();
        }

        public List<IChargerData> GetChargerData()
        {
            return _database.GetChargerPointList();
        }

        public List<IMeasurementData> GetMeasurementData()
        {
            return _database.GetMeasurementDataPointList();
        }

        public List<IDynamicDataDescription> GetDynamicDataDescriptions()
        {
            return _database.GetDynamicDataDescriptions();
        }

        public List<IDynamicData> GetDynamicData()
        {
            return _database.GetDynamicDataPointList();
        }

        public List<IBMSEventLogItem> GetEventLogItems()
        {
            return _database.GetBMSEventLogItems();
        }

        /// <summary>
        /// Wraps the database's event log items in a BMSEventLogData.
        /// </summary>
        public BMSEventLogData GetBMSEventLogData()
        {
            return new BMSEventLogData(_database.GetBMSEventLogItems());
        }

        /// <summary>
        /// The latest pre-charge data point that stored the total charging duration, capacity and energy.
        /// </summary>
        [XmlIgnore]
        public IChargerData LastPreChargeDataPoint
        {
            // Read-only interface view of the newest pre-charge point; PreChargeLastDataPoint is
            // the form that is serialized.
            get
            {
                lock (this)
                {
                    return _lastPreChargeData;
                }
            }
        }
        
        public ChargerData PreChargeLastDataPoint
        {
            get
            {
                lock (this)
                {
                    return _lastPreChargeData;
                }
            }
            set
            {
                lock (this) _lastPreChargeData = value;
            }
        }

        /// <summary>
        /// Read-only interface view of the newest re-charge point; ReChargeLastDataPoint is the
        /// serialized form.
        /// </summary>
        [XmlIgnore]
        public IChargerData LastReChargeDataPoint
        {
            get
            {
                lock (_resultMutex)
                {
                    return _lastReChargeData;
                }
            }
        }

        public ChargerData ReChargeLastDataPoint
        {
            get
            {
                lock (_resultMutex)
                {
                    return _lastReChargeData;
                }
            }
            set
            {
                lock (_resultMutex) _lastReChargeData = value;
            }
        }

        /// <summary>
        /// Serialized as SlotMessageLog with LogMessage items; LoadV1XmlOverloads renames the items
        /// when older files are read.
        /// </summary>
        [XmlArray("SlotMessageLog")]
        [XmlArrayItem("LogMessage")]
        public List<LogMessage> SlotMessageLog
        {
            get { return _logMessages; }
            set { _logMessages = value; }
        }

        /// <summary>
        /// The last received ChargerData point of the current charge stage.
        /// This chargedata can be used to determine some battery values in the validation process.
        /// </summary>
        public ChargerData LastChargerData
        {
            // Includes points that were only held pending, not just stored ones.
            get { lock (_resultMutex) { return _lastChargerData; } }
        }
        #endregion

        #region calculated values
        /// <summary>
        /// Holds the values of all Discharge Voltages added together, This value is used to calculate the average in the case of a discharge cycle for cell balancing. 
        /// </summary>
        [XmlIgnore]
        public double SumDischargeVoltage
        {
            // Kept out of XML; set only by the discharge averaging code and through this property.
            get { return _dischargeVoltageSum; }
            set { _dischargeVoltageSum = value; }
        }

        /// <summary>
        /// Holds the values of all Discharge Currents added together, This value is used to calculate the average in the case of a discharge cycle for cell balancing. 
        /// </summary>
        [XmlIgnore]
        public double SumDischargeCurrent
        {
            get { return _dischargeCurrentSum; }
            set { _dischargeCurrentSum = value; }
        }

        /// <summary>
        /// Holds the values of all impedance values added together, This value is used to calculate the average in the case of a discharge cycle for cell balancing. 
        /// </summary>
        [XmlIgnore]
        public double SumImpedance
        {
            get { return _impedanceSum; }
            set { _impedanceSum = value; }
        }

        [XmlIgnore]
        public double MaxImpedance
        {
            get { return _impedanceMax; }
            set { _impedanceMax = value; }
        }

        [XmlIgnore]
        public double MinDischargeCurrent
        {
            // The double.MaxValue sentinel reads as 0, and writing a value within 0.0001 of 0
            // stores the sentinel, so 0 round-trips as "no sample yet".
            get { return Math.Abs(_minimumDischargeCurrent - double.MaxValue) < 0.0001 ? 0 : _minimumDischargeCurrent; }
            set { _minimumDischargeCurrent = Math.Abs(value) < 0.0001 ? double.MaxValue : value; }
        }

        [XmlIgnore]
        public double MaxDischargeCurrent
        {
            get { return _maximumDischargeCurrent; }
            set { _maximumDischargeCurrent = value; }
        }

        /// <summary>
        /// Comes from the cut-off detector; assigned values are discarded.
        /// </summary>
        [XmlIgnore]
        public double MinDischargeVoltage
        {
            get { return _cutOffVoltageDetector.CutOffVoltage; }
            set { }
        }

        [XmlIgnore]
        public double MaxDischargeVoltage
        {
            get { return _maximumDischargeVoltage; }
            set { _maximumDischargeVoltage = value; }
        }

        /// <summary>
        /// Boolean view of the count: true when above 0; setting true stores 1 and false stores 0.
        /// </summary>
        public bool DischargeCurrentLimitingOccurred
        {
            get { return _dischargeCurrentLimitingOccurred > 0; }
            set { _dischargeCurrentLimitingOccurred = value ? 1 : 0; }
        }

        public int DischargeCurrentLimitingOccurredCount
        {
            get { return _dischargeCurrentLimitingOccurred; }
            set { _dischargeCurrentLimitingOccurred = value; }
        }

        [XmlIgnore]
        public double MinChargeCurrent
        {
            get { return Math.Abs(_minimumChargeCurrent - double.MaxValue) < 0.0001 ? 0 : _minimumChargeCurrent; }
            set { _minimumChargeCurrent = Math.Abs(value) < 0.0001 ? double.MaxValue : value; }
        }

        [XmlIgnore]
        public double MaxChargeCurrent
        {
            get { return _maximumChargeCurrent; }
            set { _maximumChargeCurrent = value; }
        }

        [XmlIgnore]
        public double MinChargeVoltage
        {
            get { return Math.Abs(_minimumChargeVoltage - double.MaxValue) < 0.0001 ? 0 : _minimumChargeVoltage; }
            set { _minimumChargeVoltage = Math.Abs(value) < 0.0001 ? double.MaxValue : value; }
        }

        [XmlIgnore]
        public double MaxChargeVoltage
        {
            get { return _maximumChargeVoltage; }
            set { _maximumChargeVoltage = value; }
        }

        [XmlIgnore]
        public double MeasuredPreChargeCapacity
        {
            get { return _preChargeCapacity; }
            set { _preChargeCapacity = value; }
        }

        [XmlIgnore]
        public double MeasuredPreChargeEnergy
        {
            get { return _preChargeEnergy; }
            set { _preChargeEnergy = value; }
        }

        [XmlIgnore]
        public double MeasuredDischargeCapacity
        {
            get { return _dischargeCapacity; }
            set { _dischargeCapacity = value; }
        }

        [XmlIgnore]
        public double MeasuredDischargeEnergy
        {
            get { return _dischargeEnergy; }
            set { _dischargeEnergy = value; }
        }

        [XmlIgnore]
        public double MeasuredPostChargeCapacity
        {
            get { return _reChargeCapacity; }
            set { _reChargeCapacity = value; }
        }

        [XmlIgnore]
        public double MeasuredPostChargeEnergy
        {
            get { return _reChargeEnergy; }
            set { _reChargeEnergy = value; }
        }
        #endregion
        
        /// <summary>
        /// Always reads NONE; assigning it maps DO_PRE_CHARGE, DO_DISCHARGE and DO_POST_CHARGE onto
        /// the three finished flags. It is kept out of XML unless LoadV1XmlOverloads re-enables it.
        /// </summary>
        [XmlIgnore]
        public AnalysisMode ModesSucces
        {
            get
            {
                return AnalysisMode.NONE;
            }
            set
            {
                _finishedPreCharge.Set(value.HasFlag(AnalysisMode.DO_PRE_CHARGE));
                _finishedDischarge.Set(value.HasFlag(AnalysisMode.DO_DISCHARGE));
                _finishedReCharge.Set(value.HasFlag(AnalysisMode.DO_POST_CHARGE));
            }
        }

        public StateExitCode ExitCode
        {
            get { return _exitCode; }
            set { _exitCode = value; }
        }
        #endregion
        #region diagrams
        /// <summary>
        /// Without an image provider a warning is logged and null is returned; the discharge graph
        /// getters behave the same.
        /// </summary>
        public Bitmap GetChargeGraph(Rectangle docSize)
        {
            if (_imageProvider == null) _logger.LogWarning(Source.GUI, "GetChargeGraph() doesn't have an image provider");
            return _imageProvider?.GetChargeGraph(docSize);
        }

        public Bitmap GetTimeDischargeGraph(Rectangle docSize)
        {
            if (_imageProvider == null) _logger.LogWarning(Source.GUI, "GetTimeDischargeGraph() doesn't have an image provider");
            return _imageProvider?.GetDischargeTimeGraph(docSize);
        }

        public Bitmap GetCapacityDischargeGraph(Rectangle docSize)
        {
            if (_imageProvider == null) _logger.LogWarning(Source.GUI, "GetCapacityDischargeGraph() doesn't have an image provider");
            return _imageProvider?.GetDischargeCapacityGraph(docSize);
        }

        #endregion

        #region calculations
        /// <returns> The average volatge in a discharge cycle. </returns>
        public double GetAverageDischargeVoltage()
        {
            // Example: 36.0 V summed over 3 counted samples gives 12.0 V; with no counted samples
            // the result is 0.
            lock (_resultMutex)
            {
                return _dischargeSumCount > 0 ? _dischargeVoltageSum / _dischargeSumCount : 0;
            }
        }

        /// <returns> The average current in a discharge cycle. </returns>
        public double GetAverageDischargeCurrent()
        {
            lock (_resultMutex)
            {
                // The count is a double, so emptiness is tested against a small tolerance.
                return Math.Abs(_dischargeSumCount) < 0.001 ? 0 : _dischargeCurrentSum / _dischargeSumCount;
            }
        }

        /// <returns> The average impedance in a discharge cycle. </returns>
        public double GetAverageImpedance()
        {
            lock (_resultMutex)
            {
                return Math.Abs(_dischargeSumCount) < 0.0001 ? 0 : _impedanceSum / _dischargeSumCount;
            }
        }

        public double GetMaximumImpedance()
        {
            lock(_resultMutex)
            {
                return _impedanceMax;
            }
        }

        /// <returns> The average current in a charge cycle. </returns> 
        public double GetAverageChargeCurrent()
        {
            lock (_resultMutex)
            {
                // Charge averages cover only the current stage, because each Started method zeroes
                // the sums.
                return Math.Abs(_chargeSumCount) < 0.001 ? 0 : _chargeCurrentSum / _chargeSumCount;
            }
        }

        /// <returns> The average voltage in a charge cycle. </returns>
        public double GetAverageChargeVoltage()
        {
            lock (_resultMutex)
            {
                return Math.Abs(_chargeSumCount) < 0.001 ? 0 : _chargeVoltageSum / _chargeSumCount;
            }
        }
        #endregion
        #region xml
        /// <summary>
        /// Override the names of the file written in from previous versions.
        /// </summary>
        public static void LoadV1XmlOverloads(XmlAttributeOverrides xOvers)
        {
            // Adjusts a serializer for older files: message items are read under the SlotMessage
            // element name, and ModesSucces is no longer ignored, so its flags set the finished
            // state during deserialization.
            var attrs = new XmlAttributes();
            attrs.XmlArrayItems.Add(new XmlArrayItemAttribute("SlotMessage"));
            xOvers.Add(typeof(AnalysisResults), "SlotMessageLog", attrs);

            attrs = new XmlAttributes();
            attrs.XmlIgnore = false;
            xOvers.Add(typeof(AnalysisResults), "ModesSucces", attrs);
        }

        #endregion
        /// <summary>
        /// Descriptions come from the database, not from any registered provider.
        /// </summary>
        [XmlIgnore]
        public IDynamicDataDescription[] DataDescription
        {
            get
            {
                return GetDynamicDataDescriptions().ToArray();
            }
        }

        public DataSource DataSource
        {
            get
            {
                return DataSource.AnalysisResults;
            }
        }

        /// <summary>
        /// The results object is its own interface object.
        /// </summary>
        public object GetInterface()
        {
            return this;
        }

        /// <summary>
        /// Always returns false without calling the callback, so this provider supplies no data on
        /// request.
        /// </summary>
        public bool GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return false;
        }
    }
}
