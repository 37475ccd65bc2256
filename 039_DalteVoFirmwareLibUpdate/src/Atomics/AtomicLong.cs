/*
 * Wraps a 64-bit integer so several threads can read and change it without locks. Every change
 * goes through Interlocked. Reads use Interlocked.Read, so a 64-bit value is never half-read on
 * 32-bit platforms.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicLong : IAtomic<long>
    {
        #region Private Fields

        private long _value;

        #endregion Private Fields

        #region Public Constructors

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicLong()
        : this(0L)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicLong(long value)
        {
            _value = value;
            // A full fence after the store, so a thread that gets this object sees the initial
            // value.
            Thread.MemoryBarrier();
        }

        #endregion Public Constructors

        #region Public Properties

        public long Value { get { return Interlocked.Read(ref _value); } }

        #endregion Public Properties

        #region Public Methods

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Add(long value) => Interlocked.Add(ref _value, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Subtract(long value) => Interlocked.Add(ref _value, -value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Decrement() => Interlocked.Decrement(ref _value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Increment() => Interlocked.Increment(ref _value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Reset() => Set(0);

        /// <summary>
        /// Returns the previous value, not the new one as Add does, so Reset also returns the value
        /// it cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Set(long val) => Interlocked.Exchange(ref _value, val);

        #endregion Public Methods

        #region Public Operators

        /// <summary>
        /// Changes the shared instance and returns it, so x-- as an expression yields the
        /// already-decremented object.
        /// </summary>
        public static AtomicLong operator --(AtomicLong obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicLong operator ++(AtomicLong obj)
        {
            obj.Increment();
            return obj;
        }

        /// <summary>
        /// A snapshot that other threads may change right after the read.
        /// </summary>
        public static implicit operator long(AtomicLong value)
        {
            return value.Value;
        }

        #endregion Public Operators

        #region Public Methods

        public override string ToString()
        {
            return string.Format("{0} ({1}): {2}", nameof(AtomicLong), GetHashCode(), Value);
        }

        #endregion Public Methods
    }
}
