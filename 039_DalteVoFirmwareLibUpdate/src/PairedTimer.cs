/*
 * Wraps a System.Threading.Timer that belongs to one Bootloader: the constructor attaches it to
 * the bootloader and starts it, and Dispose detaches it. The parent reference also serves as the
 * disposed flag, so Change and a second Dispose throw ObjectDisposedException once it is cleared.
 * The recorded due time and period exist only for ToString.
 */
using System.Threading;
using DalteVo.Firmware.LibUpdate.Atomics;

namespace DalteVo.Firmware.LibUpdate
{
    public class PairedTimer
    {
        /// <summary>
        /// Marked volatile because Change, the timer callback and ToString can touch these fields
        /// from different threads.
        /// </summary>
        private volatile int _lastPeriod;
        private volatile int _lastDueTime;
        private readonly Timer _timer;
        private readonly AtomicObject<Bootloader> _parent = new AtomicObject<Bootloader>();

        internal PairedTimer(Bootloader bl, int dueTime, int period, TimerCallback callback, string name)
        {
            _parent.Set(bl);
            bl.Attache(this);
            Name = name;
            // Created with no schedule and started by the Change call below, so the recorded
            // values and the real schedule begin together. The callback sets the due time to -1
            // before running, which ToString shows as fired.
            _timer = new Timer(state =>
            {
                _lastDueTime = -1;
                callback.Invoke(state);
            });
            Change(dueTime, period);
        }

        public bool Change(int dueTime, int period)
        {
            if (_parent.Value == null) { throw new System.ObjectDisposedException("PairedTimer"); }
            _lastDueTime = dueTime;
            _lastPeriod = period;
            return _timer.Change(dueTime, period);
        }

        /// <summary>
        /// Stops the timer without the disposed check and without updating the recorded values, so
        /// ToString still shows the last schedule and Change can resume it.
        /// </summary>
        public bool Suspend()
        {
            return _timer.Change(-1, -1);
        }

        public string Name { get; private set; }

        /// <summary>
        /// The parent is swapped to null first, so a repeated or concurrent Dispose gets null back
        /// and throws; only one caller stops, disposes and detaches the timer.
        /// </summary>
        public void Dispose()
        {
            Bootloader bl = _parent.Set(null);
            if (bl == null) { throw new System.ObjectDisposedException("PairedTimer"); }
            Suspend();
            _timer.Dispose();
            bl.Detache(this);
        }

        public override string ToString()
        {
            return string.Format("PairedTimer: {0} (due: {1} - period: {2})", Name, _lastDueTime, _lastPeriod);
        }

    }

}
