/*
 * Keeps an int counter that many threads can change without locks, mapping each operation onto a
 * single Interlocked call. Add, Subtract, Increment and Decrement return the value after the
 * change, while Set and Reset return the value before it. The constructor and reads use full
 * memory barriers instead of Interlocked.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicInt : IAtomic<int>
    {
        private int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicInt() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicInt(int value)
        {
            _value = value;
            // The fence orders the initial write before any later store, such as the one that
            // publishes this instance.
            Thread.MemoryBarrier();
        }

        public int Value
        {
            get
            {
                Thread.MemoryBarrier();
                // The preceding fence keeps this read from moving ahead of earlier memory
                // operations.
                return _value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Add(int value)
        {
            return Interlocked.Add(ref _value, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Subtract(int value)
        {
            // Subtraction adds the negated amount; value 10 with Subtract(3) adds -3 and returns
            // 7.
            return Interlocked.Add(ref _value, -value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Decrement()
        {
            return Interlocked.Decrement(ref _value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Increment()
        {
            return Interlocked.Increment(ref _value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Reset()
        {
            // Returns the count held before clearing, so a caller can read and reset in one step.
            return Set(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Set(int val)
        {
            return Interlocked.Exchange(ref _value, val);
        }

        /// <summary>
        /// Changes this instance in place and returns the same object.
        /// </summary>
        public static AtomicInt operator --(AtomicInt obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicInt operator ++(AtomicInt obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator int(AtomicInt value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicInt ({GetHashCode()}): {Value}";
        }
    }
}
