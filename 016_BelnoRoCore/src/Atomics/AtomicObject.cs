/*
 * Holds a reference of type T in an object field, reading it with Volatile.Read and replacing it
 * with Interlocked.Exchange or CompareExchange, each inside CpuAbstraction.BusSync. Every setter
 * returns the reference held before the call.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicObject<T> : IAtomic<T> where T : class
    {
        private object _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicObject()
            : this(default(T))
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicObject(T value)
        {
            Thread.VolatileWrite(ref _value, value);
        }

        public T Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as T);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Set(T value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as T);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Set(T value, T when)
        {
            // CompareExchange compares by reference identity, not Equals. It stores value only
            // when the current reference is the same object as when, and returns the old reference
            // in both cases. Callers can check ReferenceEquals(result, when) to see whether the
            // swap happened.
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, when) as T);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T CompareSet(T value, T challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as T);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Reset()
        {
            return Set(default(T));
        }

        public static implicit operator T(AtomicObject<T> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            // A null reference is printed as the text "null".
            return $"AtomicObj ({GetHashCode()}): {Value ?? (object)"null"}";
        }
    }
}
