/*
 * Collects usage statistics for one analysis run and uploads them to a web service. The
 * constructor fills a MeasurementData record with system, tester and battery profile details. Each
 * call to Send adds the cycle results to that record and hands it to a background thread for
 * upload. Sending is skipped without an internet connection or when neither statistics collection
 * nor beta testing is enabled.
 */
using System;

using BelnoRo.Core;
using BelnoRo.Logic.BatteryAnalyzerService;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.Services
{
    /// <summary>
    /// used to send aggregated cycle and usage statitics
    /// </summary>
    internal class StoreStatistics : IDisposable
    {
        /// <summary>
        /// One record is shared by the constructor, SetCycleData and the upload thread; Send passes
        /// this same instance to the thread.
        /// </summary>
        private readonly MeasurementData _data = new MeasurementData();
        private WebServiceInterface _interface = new WebServiceInterface();

        public StoreStatistics(AnalysisParameters parameters)
        {
            if ( parameters == null )
            { throw new ArgumentNullException("parameters"); }

            // setup basic information
            _data.SystemHash        = WebServiceVariables.SystemHash;
            _data.SoftwareVersion   = LogicRelease.Build;
            _data.DeviceType        = parameters.TesterType;
            _data.DeviceLicense     = parameters.TesterLicense;
            _data.BetaTesting       = Settings.Current.BetaTester;

            // setup test battery information
            _data.ProfileName        = parameters.Name;
            // A missing Battery yields 0 for both rated capacity and nominal voltage instead of
            // throwing.
            _data.ProfileAh          = parameters.Battery?.RatedCapicity       ?? 0;
            _data.ProfileV           = parameters.Battery?.NominalVoltage      ?? 0;
            _data.LastErrorMessage   = "";
        }

        ~StoreStatistics()
        {
            Dispose( false );
        }

        public string LastErrorMessage
        {
            get { return _data.LastErrorMessage; }
            set { _data.LastErrorMessage = value; }
        }

        public void Send(AnalysisResults results)
        {
            // check preconditions
            if ( !WebHelpers.HasInternetConnection )
            { return; }

            // Either setting alone is enough to send; only when both are false does Send return
            // without doing anything.
            if ( !Settings.Current.CollectStatistics && !Settings.Current.BetaTester )
            { return; }

            // prepare data    
            SetCycleData( results );

            // request sending of data
            Utils.StartGlobalThread( () => _sendApplicationStatistics(_data), "Store statistics", true, System.Threading.ApartmentState.MTA );
        }

        /// <summary>
        /// Runs on the worker thread with its own client, which the using block disposes; any
        /// exception is swallowed, so a failed upload is never reported to the caller.
        /// </summary>
        private void _sendApplicationStatistics(MeasurementData data)
        {
           try
           {
                using ( var client = new WebServiceInterface() )
                { client.Send( data ); }
           }
           catch
           { }
        }

        private void SetCycleData(AnalysisResults results)
        {
            // Ticks are 100 ns units, so dividing by 10,000 gives milliseconds since year 1; one
            // second, 10,000,000 ticks, becomes 1,000.
            _data.AnalysisTimestamp     = results.StartTime.Ticks / 10_000;
            _data.CycleTimestamp        = results.StartedPreCharging.Ticks / 10_000;
            _data.LoopCount             = results.AnalysisCount;
            _data.MeasuredCapacity      = results.MeasuredDischargeCapacity;

            // The exit code is stored as both its number and its enum name.
            _data.ExitCode              = (int)results.ExitCode;
            _data.ExitCodeString        =  results.ExitCode.ToString();
        }

        #region Dispose pattern
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// The finalizer passes false and returns at once; nulling the field makes a second Dispose
        /// a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            { return; }

            if( _interface != null )
            { _interface.Dispose(); _interface = null; }
        }
        #endregion
    }
}
