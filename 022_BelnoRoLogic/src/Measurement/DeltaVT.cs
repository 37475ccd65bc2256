/*
 * Tracks the slope of a filtered voltage over a sliding time window. Each sample passed to Add is
 * folded into the IIR filter. Once the step interval has passed since the last calculation, the
 * filter output becomes a new step. The slope is taken from the oldest queued step to that new
 * step, the step is queued, steps older than the window are dropped, and DeltaUpdated fires with
 * the old and new slope. Public properties expose all state, including the queue as an array, so
 * an instance can be serialized and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core.Filters;
using BelnoRo.Core.Logging;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// Holds one step in the DeltaVT calculation.
    /// </summary>
    [Serializable]
    public sealed class DeltaVTStep
    {
        #region Construction

        /// <summary>
        /// Should only be called by code that deserilazios this class.
        /// </summary>
        public DeltaVTStep() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeltaVTStep"/> class.
        /// </summary>
        /// <param name="timeMS">The time MS.</param>
        /// <param name="volts">The volts.</param>
        public DeltaVTStep( long timeMS, double volts )
        {
            _timeMS = timeMS;
            _volts = volts;

        }

        #endregion

        #region Variables

        private long _timeMS;
        public long TimeMS { get { return _timeMS; } set { _timeMS = value; } }

        private double _volts;
        public double Volts { get { return _volts; } set { _volts = value; } }

        #endregion
    }

    /// <summary>
    /// Serializable class that calculated DeltaVT value, i.e. voltage dips. <para/>
    /// 
    /// Also handles stabalizing the measurement.
    /// </summary>
    [Serializable]
    public sealed class DeltaVT
    {
        #region Variables

        private IIRFilter _filter;
        private ILogger _logger;

        private long _tDeltaLengthMS;
        private long _tStepIntervalMS;

        private double _deltaVT;
        private long _lastCalculation;

        private bool _debugging;

        private bool _stabalized;

        #endregion

        #region Construction

        /// <summary>
        /// Leaves the filter, logger and both intervals unset; they must be filled through the
        /// public properties before Add is called.
        /// </summary>
        public DeltaVT()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeltaVT"/> class.
        /// </summary>
        /// <param name="tDeltaLengthMS">The interval length for the DeltaVT calculation.</param>
        /// <param name="tStepIntervalMS">The interval between each average voltage entry.</param>
        /// <param name="filter">The filter that holds the average voltage.</param>
        /// <param name="debugging">Generates debugging information when set to true.</param>
        public DeltaVT( long tDeltaLengthMS, long tStepIntervalMS, IIRFilter filter, bool debugging = false )
        {
            _filter = filter;
            // The logger comes from the filter, so both log to the same place; the Logger setter
            // keeps them in step later.
            _logger = filter.Logger;
            _debugging = debugging;

            _tDeltaLengthMS = tDeltaLengthMS;
            _tStepIntervalMS = tStepIntervalMS;
        }

        #endregion

        #region Main Functions

        /// <summary>
        /// Converting a null DeltaVT throws NullReferenceException, because Value is read from the
        /// instance.
        /// </summary>
        public static implicit operator double( DeltaVT deltaVT )
        {
            return deltaVT.Value;
        }

        private double Value
        {
            get
            {
                // The raw slope is in volts per millisecond, so the result is millivolts per
                // millisecond, for example 0.0024 V/ms becomes 2.4.
                return _deltaVT * 1e3; // Multiple deltaVT by 1000 to get it in mV
            }
        }

        /// <summary>
        /// The filter is fed first so that a step created in CheckForUpdate already includes this
        /// sample.
        /// </summary>
        public void Add( long timeMS, double volts )
        {
            Filter( volts );
            CheckForUpdate( timeMS );
        }

        private void Filter( double volts )
        {
            _filter += volts;
        }

        private event DeltaUpdatedHandler _DeltaUpdated;
        public event DeltaUpdatedHandler DeltaUpdated
        {
            add
            {
                // Logs only when debugging, and before the handler list changes.
                if( _debugging )
                    _logger.LogDebug( Source.MeasurementData, "Added {0} to DeltaUpdated, count now: {1}", value, _DeltaUpdated );

                _DeltaUpdated += value;
            }
            remove
            {
                if( _debugging )
                    _logger.LogDebug( Source.MeasurementData, "Removed {0} from DeltaUpdated, count now: {1}", value, _DeltaUpdated );

                _DeltaUpdated -= value;
            }
        }

        private readonly Queue<DeltaVTStep> _stepQueue = new Queue<DeltaVTStep>();

        private void CheckForUpdate( long timeMS )
        {
            if( MustUpdateDelta( timeMS ) )
            {
                UpdateDelta( timeMS );
            }
        }

        private bool MustUpdateDelta( long timeMS )
        {
            // _lastCalculation starts at 0, so the first step is made once timeMS reaches the
            // interval. With an interval of 1000 and a last calculation at 4000, a sample at 4999
            // only feeds the filter and a sample at 5000 makes a step.
            return timeMS >= _lastCalculation + _tStepIntervalMS;
        }

        /// <summary>
        /// The slope is computed before the new step is queued, so it is measured against the
        /// oldest retained step and never against itself.
        /// </summary>
        private void UpdateDelta( long timeMS )
        {
            // Store the old value
            double oldDvt = _deltaVT;

            // Create new step
            DeltaVTStep step = new DeltaVTStep( timeMS, _filter );

            // Calculate the new DeltaVT
            CalculateDeltaVT( step );

            // Add the step to the queue
            AddStepToQueue( step );

            // And alert that we were calculated
            DoDeltaUpdated( oldDvt, _deltaVT );
        }

        private void CalculateDeltaVT( DeltaVTStep dvt )
        {
            double volts = GetFirstVoltage();
            long time = GetFirstTime();

            // With an empty queue both reference values are 0, so 12 V at 5000 ms gives 0.0024. A
            // step with the same time as the queue head gives a zero divisor, which in double
            // arithmetic yields infinity or NaN, not an exception.
            _deltaVT = (dvt.Volts - volts) / (dvt.TimeMS - time);
            if ( _debugging ) _logger.LogDebug( Source.MeasurementData, "{7} new _deltaVT == {0} !! ((dvt.Volts=({1:0.000}) - volts=({2:0.000})) / (dvt.TimeMS=({3:0.000}) - time=({4:0.000})) !! dV=({5}) dT=({6})", this, dvt.Volts, volts, dvt.TimeMS, time, dvt.Volts - volts, dvt.TimeMS - time, _stabalized ? "STABLE" : "INSTABLE" );
        }

        private double GetFirstVoltage()
        {
            return _stepQueue.Count > 0 ? _stepQueue.Peek().Volts : 0;
        }

        private long GetFirstTime()
        {
            return _stepQueue.Count > 0 ? _stepQueue.Peek().TimeMS : 0;
        }

        private void DoDeltaUpdated( double oldDvt, double newDvt )
        {
            if ( _DeltaUpdated != null ) _DeltaUpdated( this, new DeltaUpdatedEventArgs( oldDvt, newDvt ) );
        }

        private void AddStepToQueue( DeltaVTStep dvt )
        {
            _stepQueue.Enqueue( dvt );
            _lastCalculation = dvt.TimeMS;

            while( MustRemoveFirstQueueItem( dvt ) )
            {
               RemoveFirstQueueItem();
            }
        }

        private bool MustRemoveFirstQueueItem( DeltaVTStep dvt )
        {
            // Trims by the newest step's time: with a window of 60000 and a newest step at 70000,
            // a head at 5000 is dropped (65000 < 70000) and a head at 10000 is kept.
            return _stepQueue.Any() && _stepQueue.Peek().TimeMS + _tDeltaLengthMS < dvt.TimeMS;
        }

        private void RemoveFirstQueueItem()
        {
            // Set on the first drop, once the data spans more than the window; only the Stabalized
            // setter clears it.
            _stabalized = true;

            _stepQueue.Dequeue();
        }

        #endregion

        #region Encapsules

        /// <summary>
        /// The logger is excluded from XML, so it stays null after deserializing until assigned;
        /// assigning it also passes it to the filter.
        /// </summary>
        [XmlIgnore]
        public ILogger Logger { get { return _logger; } set { _logger = value; if ( _filter != null ) _filter.Logger = value; } }

        /// <summary>
        /// The getter returns a copy. The setter re-enqueues in array order, so the first element
        /// must be the oldest step; a null array throws in the foreach.
        /// </summary>
        public DeltaVTStep[] StepQueue { get { return _stepQueue.ToArray(); } set { _stepQueue.Clear(); foreach ( DeltaVTStep step in value ) _stepQueue.Enqueue( step ); } }
        public IIRFilter IIRFilter { get { return _filter; } set { _filter = value; } }

        public bool Stabalized { get { return _stabalized; } set { _stabalized = value; } }
        public long StablizeTime { get { return _tDeltaLengthMS; } set { _tDeltaLengthMS = value; } }
        public long StepInterval { get { return _tStepIntervalMS; } set { _tStepIntervalMS = value; } }

        public double CurrentValue { get { return _deltaVT; } set { _deltaVT = value; } }
        public long LastCalculated { get { return _lastCalculation; } set { _lastCalculation = value; } }

        public bool Debugging { get { return _debugging; } set { _debugging = value; } }

        public override string ToString()
        {
            // Uses the invariant culture, while ToString(format) below uses the current culture.
            return Value.ToString( System.Globalization.CultureInfo.InvariantCulture );
        }

        public string ToString( string format )
        {
            return Value.ToString( format );
        }

        #endregion
    }
}
