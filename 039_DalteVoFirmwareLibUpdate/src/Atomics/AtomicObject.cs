/*
 * Holds a reference that threads can swap without locks. Set exchanges unconditionally and returns
 * the old reference. Set(value, when) and CompareSet are the same compare-and-swap, storing value
 * only when the current reference is the expected one.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicObject<T> : IAtomic<T> where T : class
    {
        private T _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicObject() : this(null)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicObject(T value)
        {
            Interlocked.Exchange(ref _value, value);
        }

        public T Value
        {
            get
            {
                Thread.MemoryBarrier();
                return _value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Set(T value)
        {
            return Interlocked.Exchange(ref _value, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Set(T value, T when)
        {
            // The comparison is by reference identity, not Equals. The call returns the prior
            // reference, so the swap happened exactly when the result is the same object as when.
            return Interlocked.CompareExchange(ref _value, value, when);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T CompareSet(T value, T challenge)
        {
            return Interlocked.CompareExchange(ref _value, value, challenge);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Reset()
        {
            // Returns the reference held before clearing to null.
            return Set(null);
        }

        public static implicit operator T(AtomicObject<T> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            // The null-conditional access prints "null" for an empty holder instead of throwing.
            return $"AtomicObj ({GetHashCode()}): {Value?.ToString() ?? "null"}";
        }
    }
}
