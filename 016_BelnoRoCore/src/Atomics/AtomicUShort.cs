/*
 * Wraps a ushort counter that threads can add to, subtract from, step and replace. Interlocked has
 * no 16-bit overloads, so the value lives in an int and each result is cast to ushort. Arithmetic
 * returns the value after the change, while Set and Reset return the value before it. The ++ and
 * -- operators change the instance in place.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicUShort : IAtomic<UInt16>
    {
        /// <summary>
        /// An int backing field, because Interlocked works on int or long; the ushort view comes
        /// from casting on each read.
        /// </summary>
        private int _value;
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUShort() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUShort(ushort value)
        {
            // The constructor uses a direct volatile write rather than CpuAbstraction.BusSync.
            Thread.VolatileWrite(ref _value, value);
        }
        #endregion
        #region public property Value
        [SuppressMessage("Minor Code Smell", "S2365:Properties should not make collection or array copies", Justification = "<Pending>")]
        [SuppressMessage("Globalization", "CA1819:Properties should not return arrays", Justification = "<Pending>")]
        public UInt16 Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () =>(ushort)Thread.VolatileRead(ref _value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Add(UInt16 value) => CpuAbstraction.BusSync(this, () => (ushort)Interlocked.Add(ref _value, value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Subtract(UInt16 value) => CpuAbstraction.BusSync(this, () => (ushort)Interlocked.Add(ref _value, -value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Decrement() => CpuAbstraction.BusSync(this, () => (ushort)Interlocked.Decrement(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Increment() => CpuAbstraction.BusSync(this, () => (ushort)Interlocked.Increment(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Reset() => this.Set(0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UInt16 Set(UInt16 val) => CpuAbstraction.BusSync(this, () => (ushort)Interlocked.Exchange(ref _value, val));

        /// <summary>
        /// The operator mutates and returns the same reference, so 's--' and '--s' both leave s
        /// referring to the already-decremented object.
        /// </summary>
        public static AtomicUShort operator --(AtomicUShort obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicUShort operator ++(AtomicUShort obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator UInt16(AtomicUShort value) => value.Value;
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicUShort)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
