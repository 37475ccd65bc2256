using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// Built only through CreateEndResults. Every result is computed once in the constructor and is
    /// read-only afterwards.
    /// </summary>
    public class OverallAnalysisResults : IOverallAnalysisResult
    {
        private readonly IAnalysisParameters _parameters;
        private readonly IResultData _result;
        private readonly ILogger _logger;

        private bool _measurementsPassed;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverallAnalysisResults"/> class.
        /// </summary>
        /// <param name="logger">An instace of a logger that will be used to log warnings about this result.</param>
        /// <param name="parameters">The initial parameters used to partly generate the results.</param>
        /// <param name="results">The results from the analysis.</param>
        /// <param name="forceValidate">Forces the validation to happen even if else is turned of through the parameters param.</param>
        private OverallAnalysisResults( ILogger logger, IAnalysisParameters parameters, IResultData results, bool forceValidate )
        {
            // All three arguments are required, and they are checked before any field is set.
            if( logger == null ) throw new ArgumentNullException( "logger" );
            if( parameters == null ) throw new ArgumentNullException( "parameters" );
            if( results == null ) throw new ArgumentNullException( "results" );

            // Set for real by ValidateMessageLog below.
            MeasurementWarnings = false;

            _logger = logger;
            _result = results;
            _parameters = parameters;

            // Each test passes when its value lies within inclusive limits, or when it is skipped.
            // && binds tighter than ||, so validation is skipped only when ValidateProfile and
            // forceValidate are both false. This test compares the peak discharge voltage with the
            // charger's charge voltage limits.
            PassedDischargeVoltageTest = ( parameters.ChargerParams.GetLowerLimitChargeVoltage() <= results.MaxDischargeVoltage && parameters.ChargerParams.GetUpperLimitChargeVoltage() >= results.MaxDischargeVoltage ) || !parameters.ValidateProfile && !forceValidate || !results.FinishedDischarge || parameters.IsQuickTest;
            // BatteryRatedInEnergy makes the energy and capacity tests exclusive, so only the
            // rated one can fail.
            PassedEnergyTest = ( parameters.BatteryParams.GetLowerLimitEnergy() <= results.MeasuredDischargeEnergy ) || !parameters.BatteryParams.BatteryRatedInEnergy || !parameters.ValidateProfile && !forceValidate || parameters.IsQuickTest || !results.FinishedDischarge;
            PassedCapicityTest = ( parameters.BatteryParams.GetLowerLimitCapicity() <= results.MeasuredDischargeCapacity ) || parameters.BatteryParams.BatteryRatedInEnergy || !parameters.ValidateProfile && !forceValidate || parameters.IsQuickTest || !results.FinishedDischarge;
            // Unlike the other tests, this one is not skipped for a quick test.
            PassedImpedanceTest = _parameters.BatteryParams.GetUpperLimitImpedance() >= results.GetAverageImpedance() || !parameters.ValidateProfile && !forceValidate || !results.FinishedDischarge;
            PassedCutOffVoltageTest = ( parameters.BatteryParams.GetLowerLimitCutOffVoltage() <= results.MinDischargeVoltage && parameters.BatteryParams.GetUpperLimitCutOffVoltage() >= results.MinDischargeVoltage ) || !parameters.ValidateProfile && !forceValidate || parameters.IsQuickTest || !results.FinishedDischarge;
            // Skipped only when neither pre-charge nor re-charge finished. Either one finishing
            // enables it.
            PassedChargeOutputVoltageTest = ( parameters.ChargerParams.GetLowerLimitChargeVoltage() <= results.MaxChargeVoltage && parameters.ChargerParams.GetUpperLimitChargeVoltage() >= results.MaxChargeVoltage ) || !parameters.ValidateProfile && !forceValidate || ( !results.FinishedPreCharge && !results.FinishedReCharge ) || parameters.IsQuickTest;
            // Does not depend on any phase finishing. The duration must be strictly below the
            // maximum.
            PassedChargeDurationTest = ( parameters.ChargerParams.MaxiumChargeDuration > results.ChargeDuration || !parameters.ValidateProfile && !forceValidate || parameters.IsQuickTest );

            // Percentages are plain ratios, not multiplied by 100, and are 0 when the phase did
            // not finish. For example, 9.5 Ah measured against 10 Ah rated gives 0.95.
            DischargeVoltagePercentage = results.FinishedDischarge ? results.MaxDischargeVoltage / parameters.ChargerParams.OutputVoltage : 0;
            EnergyPercentage = results.FinishedDischarge ? results.MeasuredDischargeEnergy / parameters.BatteryParams.RatedEnergy : 0;
            CapacityPercentage = results.FinishedDischarge ? results.MeasuredDischargeCapacity / parameters.BatteryParams.RatedCapicity : 0;
            ImpedancePercentage = results.FinishedDischarge ? results.GetAverageImpedance() / _parameters.BatteryParams.RatedImpedance : 0;
            // Unlike the other percentages, this one also requires ValidateProfile.
            CutOffVoltagePercentage = parameters.ValidateProfile && results.FinishedDischarge ? results.MinDischargeVoltage / _parameters.BatteryParams.MinimumVoltage : 0;
            ChargeVoltagePercentage = results.FinishedPreCharge || results.FinishedReCharge ? results.MaxChargeVoltage / parameters.ChargerParams.OutputVoltage : 0;

            // Both feed PassedOverall and must run here, because the results cannot be set later.
            ValidateMeasurementResults();
            ValidateMessageLog();

            // A tick ratio: 3 h against a 4 h maximum gives 0.75. It is 0 when no duration was
            // recorded or the profile is not validated.
            ChargeDurationPercentage = results.ChargeDuration.Ticks > 0 && parameters.ValidateProfile ? ( (double)results.ChargeDuration.Ticks / parameters.ChargerParams.MaxiumChargeDuration.Ticks ) : 0;

            // Customer data is shown if any of the three names is non-blank.
            ShowCustomerData = ValidString( parameters.CustomerName ) || ValidString( parameters.DealerName ) || ValidString( parameters.BikeName );
        }

        private void ValidateMeasurementResults()
        {
            DictifyCache cache;


            // A NullReferenceException anywhere in this block skips returning the list to the pool
            // and leaves _measurementsPassed false, which fails PassedOverall.
            try
            {
                cache = new DictifyCache();

                var measurmentDataList = _result.GetMeasurementData();



                // All() is true for an empty list, so having no measurement data counts as passed.
                _measurementsPassed = measurmentDataList.SelectMany( md => md.Dictify( _logger, Logic.Preferences.Settings.Current.GetNewSettingsHandler(),ReadMode.All, cache ) ).All( dk => dk.Value.Valid );

                ObjectPool.ClearList( measurmentDataList );
            }
            catch ( NullReferenceException )
            {

            }

        }

        private void ValidateMessageLog()
        {
            // Matches Warning and every message type ordered above it.
            MeasurementWarnings = _result.SlotMessageLog.Any( m => m.Type >= MessageType.Warning );
        }

        private static bool ValidString( string str )
        {
            return !string.IsNullOrWhiteSpace( str );
        }

        #region Encapsules

        public bool PassedDischargeVoltageTest { get; }
        public bool PassedEnergyTest { get; }
        public bool PassedCapicityTest { get; }
        public bool PassedImpedanceTest { get; }
        public bool PassedCutOffVoltageTest { get; }
        public bool PassedChargeOutputVoltageTest { get; }
        public bool PassedChargeDurationTest { get; }
        /// <summary>
        /// Also fails on invalid measurement data, on a result marked invalid, or on any logged
        /// warning.
        /// </summary>
        public bool PassedOverall => PassedDischargeVoltageTest && PassedEnergyTest && PassedCapicityTest && PassedCutOffVoltageTest && PassedImpedanceTest && PassedChargeOutputVoltageTest && PassedChargeDurationTest && _measurementsPassed && !_result.MarkInvalid && !MeasurementWarnings;
        public bool MeasurementWarnings { get; private set; }

        public bool ShowCustomerData { get; }

        public double DischargeVoltagePercentage { get; }
        public double EnergyPercentage { get; }
        public double CapacityPercentage { get; }
        public double ImpedancePercentage { get; }
        public double CutOffVoltagePercentage { get; }
        public double ChargeVoltagePercentage { get; }
        public double ChargeDurationPercentage { get; }
        #endregion

        /// <summary>
        /// Creates the end results and validates them.
        /// </summary>
        /// <param name="logger">An instace of a logger that will be used to log warnings about this result.</param>
        /// <param name="parms">The initial parameters used to partly generate the results.</param>
        /// <param name="results">The results from the analysis.</param>
        /// <returns>Returns a new instance of OverallAnalysisResults with the given parameters and results.</returns>
        public static OverallAnalysisResults CreateEndResults( ILogger logger, IAnalysisParameters parms, IResultData results )
        {
            // forceValidate defaults to false, so ValidateProfile decides.
            return CreateEndResults( logger, parms, results, false );
        }

        /// <summary>
        /// Creates the end results and validates them.
        /// </summary>
        /// <param name="logger">An instace of a logger that will be used to log warnings about this result.</param>
        /// <param name="parms">The initial parameters used to partly generate the results.</param>
        /// <param name="results">The results from the analysis.</param>
        /// <param name="forceValidate">if set to <c>true</c> it will disable the flag in the parameters for whether or not to validate the profile.</param>
        /// <returns>Returns a new instance of OverallAnalysisResults with the given parameters and results.</returns>
        public static OverallAnalysisResults CreateEndResults( ILogger logger, IAnalysisParameters parms, IResultData results, bool forceValidate )
        {
            return new OverallAnalysisResults( logger, parms, results, forceValidate );
        }
    }
}
