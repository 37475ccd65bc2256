/*
 * Keeps running totals of per-interrupt counters reported by a device. Each call to Add takes one
 * DeviceIrqStats snapshot, adds every one of its fields to the matching AtomicULong counter,
 * records the time it arrived, and tells the caller whether that snapshot held any missed, error,
 * booster or retry/failure counts. The read-only properties expose the current totals through the
 * counters' conversion to ulong, Reset zeroes all counters, and ToString formats the totals as a
 * multi-line report. Totals keep growing until Reset, so they cover everything since creation or
 * the last reset.
 */
using System;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Devices.Drivers
{
    public class DeviceIrqStatistics
    {
        /// <summary>
        /// One counter per reported field, grouped by source; each group keeps its success, missed
        /// and error counts side by side, and Add and Reset touch every field listed here.
        /// </summary>
        private readonly AtomicULong _adcSuccess = new AtomicULong();
        private readonly AtomicULong _adcMissed = new AtomicULong();
        private readonly AtomicULong _adcError = new AtomicULong();

        private readonly AtomicULong _pendSvSuccess = new AtomicULong();
        private readonly AtomicULong _pendSvMissed = new AtomicULong();

        private readonly AtomicULong _dacSuccess = new AtomicULong();
        private readonly AtomicULong _dacMissed = new AtomicULong();
        private readonly AtomicULong _dacError = new AtomicULong();

        private readonly AtomicULong _ntcSuccess = new AtomicULong();
        private readonly AtomicULong _ntcMissed = new AtomicULong();
        private readonly AtomicULong _ntcError = new AtomicULong();

        private readonly AtomicULong _fanSuccess = new AtomicULong();
        private readonly AtomicULong _fanMissed = new AtomicULong();

        /// <summary>
        /// Booster counts have no success or miss split; any non-zero value in a snapshot makes Add
        /// return true.
        /// </summary>
        private readonly AtomicULong _boosterTicks = new AtomicULong();
        private readonly AtomicULong _boosterPwmCycle = new AtomicULong();

        /// <summary>
        /// The Inv counters split into init and wait, command traffic, pause handling, internal
        /// communication and borrowing; only the internal-comm retried and failed counts and the
        /// FIFO-full count influence Add's result.
        /// </summary>
        private readonly AtomicULong _invInitializes = new AtomicULong();
        private readonly AtomicULong _invWaitForResponse = new AtomicULong();

        /// <summary>
        /// _invFifoFull is fed from the snapshot's InvCommFifoFull and read back through the
        /// InvCommFifoFull property, so the field name differs from both.
        /// </summary>
        private readonly AtomicULong _invFifoFull = new AtomicULong();
        private readonly AtomicULong _invCommandSend = new AtomicULong();
        private readonly AtomicULong _invResponseReceived = new AtomicULong();
        private readonly AtomicULong _invCommErrors = new AtomicULong();
        private readonly AtomicULong _invCommHoldOff = new AtomicULong();

        private readonly AtomicULong _invPaused = new AtomicULong();
        private readonly AtomicULong _invPauseOptimized = new AtomicULong();
        private readonly AtomicULong _invCommBlocked = new AtomicULong();
        private readonly AtomicULong _invResumed = new AtomicULong();

        private readonly AtomicULong _invIntCommSuccess = new AtomicULong();
        private readonly AtomicULong _invIntCommRetried = new AtomicULong();
        private readonly AtomicULong _invIntCommFailed = new AtomicULong();

        private readonly AtomicULong _invBorrowSuccess = new AtomicULong();
        private readonly AtomicULong _invBorrowFailed = new AtomicULong();
        private readonly AtomicULong _invBorrowReturned = new AtomicULong();

        /// <summary>
        /// Time passed to the most recent Add; Reset leaves it unchanged, so after a reset it still
        /// shows the last report.
        /// </summary>
        public DateTime LastReceived { get; set; }

        /// <summary>
        /// Each property reads its counter through the implicit conversion to ulong at the moment
        /// of access, so reading several properties in a row is not one consistent snapshot.
        /// </summary>
        public ulong AdcSuccess => _adcSuccess;
        public ulong AdcMissed => _adcMissed;
        public ulong AdcError => _adcError;

        public ulong PendSvSuccess => _pendSvSuccess;
        public ulong PendSvMissed => _pendSvMissed;

        public ulong DacSuccess => _dacSuccess;
        public ulong DacMissed => _dacMissed;
        public ulong DacError => _dacError;

        public ulong NtcSuccess => _ntcSuccess;
        public ulong NtcMissed => _ntcMissed;
        public ulong NtcError => _ntcError;

        public ulong FanSuccess => _fanSuccess;
        public ulong FanMissed => _fanMissed;

        public ulong BoosterTicks => _boosterTicks;
        public ulong BoosterPwmCycle => _boosterPwmCycle;

        public ulong InvInitializes => _invInitializes;
        public ulong InvWaitForResponse => _invWaitForResponse;

        public ulong InvCommFifoFull => _invFifoFull;
        public ulong InvCommandsSend => _invCommandSend;
        public ulong InvResponseReceived => _invResponseReceived;
        public ulong InvCommErrors => _invCommErrors;
        public ulong InvCommHoldOff => _invCommHoldOff;

        public ulong InvPaused => _invPaused;
        public ulong InvPauseOptimized => _invPauseOptimized;
        public ulong InvCommBlocked => _invCommBlocked;
        public ulong InvResumed => _invResumed;

        public ulong InvIntCommSuccess => _invIntCommSuccess;
        public ulong InvIntCommRetried => _invIntCommRetried;
        public ulong InvIntCommFailed => _invIntCommFailed;

        public ulong InvBorrowSuccess => _invBorrowSuccess;
        public ulong InvBorrowFailed => _invBorrowFailed;
        public ulong InvBorrowReturned => _invBorrowReturned;

        /// <summary>
        /// Adds one snapshot to the totals; the snapshot is only read, never changed, despite being
        /// passed by ref. Counters are updated one after another with no lock around the group, so
        /// a reader running at the same time may see some fields of this snapshot already added and
        /// others not yet.
        /// </summary>
        public bool Add(ref DeviceIrqStats stats, DateTime date)
        {
            LastReceived = date;

            _adcSuccess.Add(stats.AdcSuccess);
            _adcMissed.Add(stats.AdcMissed);
            _adcError.Add(stats.AdcError);

            _pendSvSuccess.Add(stats.PendSvSuccess);
            _pendSvMissed.Add(stats.PendSvMissed);

            _dacSuccess.Add(stats.DacSuccess);
            _dacMissed.Add(stats.DacMissed);
            _dacError.Add(stats.DacError);

            _ntcSuccess.Add(stats.NtcSuccess);
            _ntcMissed.Add(stats.NtcMissed);
            _ntcError.Add(stats.NtcError);

            _fanSuccess.Add(stats.FanSuccess);
            _fanMissed.Add(stats.FanMissed);

            _boosterTicks.Add(stats.BoosterTicks);
            _boosterPwmCycle.Add(stats.BoosterPwmCycle);

            _invInitializes.Add(stats.InvInitializes);
            // The snapshot's InvWaitResponse feeds the total exposed as InvWaitForResponse.
            _invWaitForResponse.Add(stats.InvWaitResponse);
            _invFifoFull.Add(stats.InvCommFifoFull);
            _invCommandSend.Add(stats.InvCommandSend);
            _invResponseReceived.Add(stats.InvResponseReceived);
            _invCommErrors.Add(stats.InvCommErrors);
            _invCommHoldOff.Add(stats.InvCommHoldOff);

            _invPaused.Add(stats.InvPaused);
            _invPauseOptimized.Add(stats.InvPauseOptimized);
            _invCommBlocked.Add(stats.InvCommBlocked);
            _invResumed.Add(stats.InvResumed);

            _invIntCommSuccess.Add(stats.InvIntCommSuccess);
            _invIntCommRetried.Add(stats.InvIntCommRetried);
            _invIntCommFailed.Add(stats.InvIntCommFailed);

            _invBorrowSuccess.Add(stats.InvBorrowSuccess);
            _invBorrowFailed.Add(stats.InvBorrowFailed);
            _invBorrowReturned.Add(stats.InvBorrowReturned);

            // The result looks only at this snapshot, not at the totals: it is true when any
            // missed or error count, any booster tick or PWM cycle, or any internal-comm retry,
            // failure or FIFO-full count is non-zero. Success counts, inits, waits, sends,
            // receives, comm errors, hold-offs, pauses and borrow counts never affect it. Example:
            // a snapshot with AdcSuccess 5 and all else 0 gives false; adding DacError 1 gives
            // true.
            return (stats.AdcMissed > 0 || stats.AdcError > 0) ||
                   (stats.PendSvMissed > 0) ||
                   (stats.DacMissed > 0 || stats.DacError > 0) ||
                   (stats.NtcMissed > 0 || stats.NtcError > 0) ||
                   (stats.FanMissed > 0) ||
                   (stats.BoosterTicks > 0 || stats.BoosterPwmCycle > 0) ||
                   (stats.InvIntCommRetried > 0 || stats.InvIntCommFailed > 0 || stats.InvCommFifoFull > 0);
        }

        /// <summary>
        /// Zeroes every counter that Add feeds; LastReceived is kept.
        /// </summary>
        public void Reset()
        {
            _adcSuccess.Reset();
            _adcMissed.Reset();
            _adcError.Reset();

            _pendSvSuccess.Reset();
            _pendSvMissed.Reset();

            _dacSuccess.Reset();
            _dacMissed.Reset();
            _dacError.Reset();

            _ntcSuccess.Reset();
            _ntcMissed.Reset();
            _ntcError.Reset();

            _fanSuccess.Reset();
            _fanMissed.Reset();

            _boosterTicks.Reset();
            _boosterPwmCycle.Reset();

            _invInitializes.Reset();
            _invWaitForResponse.Reset();
            _invFifoFull.Reset();
            _invCommandSend.Reset();
            _invResponseReceived.Reset();
            _invCommErrors.Reset();
            _invCommHoldOff.Reset();

            _invPaused.Reset();
            _invPauseOptimized.Reset();
            _invCommBlocked.Reset();
            _invResumed.Reset();

            _invIntCommSuccess.Reset();
            _invIntCommRetried.Reset();
            _invIntCommFailed.Reset();

            _invBorrowSuccess.Reset();
            _invBorrowFailed.Reset();
            _invBorrowReturned.Reset();
        }

        /// <summary>
        /// Builds a report with a header and one line per group, separated by CRLF, with the
        /// timestamp in invariant culture so it does not depend on the machine's locale. The
        /// FIFO-full total appears in no line and is only readable through InvCommFifoFull.
        /// </summary>
        public override string ToString()
        {
            return $"IRQ Stats ({LastReceived.ToString(System.Globalization.CultureInfo.InvariantCulture)}):\r\n" +
                   $"\tADC         (ok: {AdcSuccess} - missed: {AdcMissed} - error: {AdcError})\r\n" +
                   $"\tPendSV      (ok: {PendSvSuccess} - missed: {PendSvMissed})\r\n" +
                   $"\tDAC         (ok: {DacSuccess} - missed: {DacMissed} - error: {DacError})\r\n" +
                   $"\tNTC         (ok: {NtcSuccess} - missed: {NtcMissed} - error: {NtcError})\r\n" +
                   $"\tFAN         (ok: {FanSuccess} - missed: {FanMissed})\r\n" +
                   $"\tBOOST       (ticks: {BoosterTicks} - pwm: {BoosterPwmCycle})\r\n" +
                   $"\tINV         (inits: {InvInitializes} - waits: {InvWaitForResponse} - send: {InvCommandsSend} - recv: {InvResponseReceived} - holdoff: {InvCommHoldOff} - err: {InvCommErrors})\r\n" +
                   $"\tINV int     (success: {InvIntCommSuccess} - retried: {InvIntCommRetried} - failed: {InvIntCommFailed})\r\n" +
                   $"\tINV borrow  (success: {InvBorrowSuccess} - failed: {InvBorrowFailed} - returned: {InvBorrowReturned})\r\n" +
                   $"\tPAUSE       (pauses: {InvPaused} - opts: {InvPauseOptimized} - blocked: {InvCommBlocked} - resumes: {InvResumed})";
        }
    }
}
