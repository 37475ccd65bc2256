/*
 * Keeps a ulong in a long field so the 64-bit Interlocked calls, which are atomic in 32-bit
 * processes too, can update it. Bits are reinterpreted unchecked in both directions. Arithmetic
 * methods return the new value and Set and Reset return the old one, each converted back to ulong.
 * Two's complement makes signed addition wrap exactly as unsigned addition would.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicULong : IAtomic<ulong>
    {
        private long _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicULong() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicULong(ulong value)
        {
            Interlocked.Exchange(ref _value, unchecked((long) value));
        }

        /// <summary>
        /// Interlocked.Read is used because a plain 64-bit read can tear on 32-bit platforms.
        /// </summary>
        public ulong Value => unchecked((ulong) Interlocked.Read(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Add(ulong value)
        {
            return unchecked((ulong) Interlocked.Add(ref _value, unchecked((long) value)));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Subtract(ulong value)
        {
            // Subtracting adds the negated long; Subtract(1) adds -1.
            return unchecked((ulong) Interlocked.Add(ref _value, -unchecked((long) value)));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Decrement()
        {
            return unchecked((ulong) Interlocked.Decrement(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Increment()
        {
            // From ulong.MaxValue, stored as -1, Increment stores 0 and returns 0.
            return unchecked((ulong) Interlocked.Increment(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Reset()
        {
            return Set(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong Set(ulong val)
        {
            return unchecked((ulong) Interlocked.Exchange(ref _value, unchecked((long) val)));
        }

        /// <summary>
        /// Changes this instance in place and returns the same object.
        /// </summary>
        public static AtomicULong operator ++(AtomicULong obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator ulong(AtomicULong value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicULong ({GetHashCode()}): {Value}";
        }
    }
}
