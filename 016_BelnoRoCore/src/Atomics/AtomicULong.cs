/*
 * Gives a ulong counter on top of Interlocked's long operations by casting between ulong and long,
 * so the 64-bit pattern is kept unchanged. Each result is cast back to ulong. Arithmetic returns
 * the value after the change, while Set and Reset return the value before it. Only ++ is defined
 * as an operator; decrementing is done with Decrement or Subtract.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicULong : IAtomic<UInt64>
    {
        /// <summary>
        /// Holds the ulong bit pattern as a long, so ulong.MaxValue is stored as -1 and read back
        /// as ulong.MaxValue.
        /// </summary>
        private long _value;

        /// <summary>
        /// Instantiates the underlying 8-byte <see cref="System.UInt64"/> to 0.
        /// </summary>
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicULong() : this(0ul)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicULong(ulong value)
        {
            // The constructor stores the initial value with an atomic exchange, and the old
            // default value is ignored.
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref this._value, (long)value));
        }
        #endregion
        #region public property Value
        [SuppressMessage("Minor Code Smell", "S2365:Properties should not make collection or array copies", Justification = "<Pending>")]
        [SuppressMessage("Globalization", "CA1819:Properties should not return arrays", Justification = "<Pending>")]
        public UInt64 Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Read(ref _value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Add(UInt64 value) => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Add(ref _value, (long)value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Subtract(UInt64 value) => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Add(ref _value, -(long)value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Decrement() => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Decrement(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Increment() => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Increment(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Reset() => this.Set(0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt64 Set(UInt64 val) => CpuAbstraction.BusSync(this, () => (ulong)Interlocked.Exchange(ref _value, (long)val));

        /// <summary>
        /// Mutates and returns the same instance, so the object that 'u++' yields already reads one
        /// higher.
        /// </summary>
        public static AtomicULong operator ++(AtomicULong obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator UInt64(AtomicULong value) => value.Value;
        #endregion

        #region ToString()

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicULong)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
