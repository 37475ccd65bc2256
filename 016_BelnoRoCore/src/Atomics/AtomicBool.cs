using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    /// <summary>
    /// Library independent implementation of an atomic boolean value.
    /// </summary>
    public class AtomicBool : IAtomic<bool>
    {
        /// <summary>
        /// Kept as int because Interlocked has no bool overloads; 1 means true and 0 means false.
        /// </summary>
        private int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicBool()
            : this(false)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicBool(bool value)
        {
            Thread.VolatileWrite(ref _value, value ? 1 : 0);
        }

        /// <summary>
        /// Gets the current value of this object.
        /// </summary>
        public bool Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => Thread.VolatileRead(ref _value) == 1);
        }

        /// <summary>
        /// Sets the value to true, and returns the resultant no thread safe previous value.
        /// </summary>
        /// <returns>Previous value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set()
        {
            return Set(true);
        }

        /// <summary>
        /// Sets the value to the specified value, and returns the resultant no thread safe previous value.
        /// </summary>
        /// <returns>Previous value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set(bool value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value ? 1 : 0) == 1);
        }

        /// <summary>
        /// Sets the value to the specified value, and returns whether the value has changed.
        /// </summary>
        /// <returns>True if the previous value differed.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Update(bool value)
        {
            var newValue = value ? 1 : 0;
            // True when the stored value differed. Example: stored 1, Update(true) gives false,
            // while Update(false) gives true.
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, newValue) != newValue);
        }

        /// <summary>
        /// Sets the value to false, and returns the resultant no thread safe previous value.
        /// Effectively the same as .Set(false).
        /// </summary>
        /// <returns>Previous value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Reset()
        {
            return Set(false);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator bool(AtomicBool value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"{nameof(AtomicBool)} ({GetHashCode()}): {Value}";
        }
    }
}
