using System;
using System.Linq;
using System.Threading;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Devices.Channels
{
    /// <summary>
    /// Implements a timer for the channel/device
    /// </summary>
    /// <seealso cref="IJalmetecAsyncObject" />
    /// <seealso cref="System.IDisposable" />
    public class JalmetecTimer : IJalmetecAsyncObject, IDisposable
    {
        private volatile int _lastPeriod;
        private volatile int _lastDueTime;

        AtomicInt _delayTimeInDebug = new AtomicInt();
        readonly Timer _timer;
        MeasurementDevice _parent;

        internal JalmetecTimer(MeasurementDevice parent, int dueTime, int period, TimerCallback callback, string name)
        {
            parent.Attache(this);
            _parent = parent;
            Name = name;
            _timer = new Timer(state =>
            {
                // -1 marks the due time as consumed once the callback has fired.
                _lastDueTime = -1;
                callback(state);
            });
            Change(dueTime, period);
        }

        /// <summary>
        /// Changes the timer settings
        /// </summary>
        /// <param name="dueTime">The_due time in milliseconds from now.</param>
        /// <param name="period">The period in milliseconds</param>
        /// <exception cref="ObjectDisposedException"></exception>
        public bool Change(int dueTime, int period)
        {
            // A null parent is the disposed marker, since Dispose clears it.
            if (_parent == null) throw new ObjectDisposedException("JalmetecTimer");
            _lastDueTime = dueTime;
            _lastPeriod = period;
            // Cached values are stored before the change; -1 for the period means a single shot.
            return _timer.Change(dueTime, period);
        }

        /// <summary>
        /// Suspends this timer
        /// </summary>
        /// <returns></returns>
        public bool Suspend()
        {
            // Unlike Change, this has no disposed check, so calling it after Dispose reaches a
            // disposed Timer.
            return _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }


        /// <summary>
        /// Gets the name of this time
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Disposes the timer
        /// </summary>
        /// <exception cref="ObjectDisposedException"></exception>
        public void Dispose()
        {
            // A second Dispose throws instead of being ignored.
            if (_parent == null) throw new ObjectDisposedException("JalmetecTimer");
            var p = _parent;
            _parent = null;
            // Stopped before disposal so no new callbacks start, although one that is already
            // running can still complete after Detache.
            Suspend();
            _timer.Dispose();
            p.Detache(this);
        }
    }
}
