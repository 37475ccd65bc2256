/*
 * Wraps a byte counter that several threads can add to, subtract from, step and replace.
 * Interlocked has no byte overloads, so the value lives in an int and each result is cast back to
 * byte. Arithmetic methods return the value after the change, while Set and Reset return the value
 * before it. The ++ and -- operators change the instance in place.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicByte : IAtomic<Byte>
    {
        /// <summary>
        /// An int backing field, because Interlocked.Add, Increment, Decrement and Exchange only
        /// take int or long; the byte view is produced by casting on each read.
        /// </summary>
        private int _value;

        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicByte() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicByte(byte value)
        {
            // The constructor writes directly with a volatile write instead of going through
            // CpuAbstraction.BusSync.
            Thread.VolatileWrite(ref _value, value);
        }
        #endregion
        #region public property Value
        [SuppressMessage("Minor Code Smell", "S2365:Properties should not make collection or array copies", Justification = "<Pending>")]
        [SuppressMessage("Globalization", "CA1819:Properties should not return arrays", Justification = "<Pending>")]
        public Byte Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => (byte)Thread.VolatileRead(ref _value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Add(Byte value) => CpuAbstraction.BusSync(this, () => (byte)Interlocked.Add(ref _value, value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Subtract(Byte value) => CpuAbstraction.BusSync(this, () => (byte)Interlocked.Add(ref _value, -value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Decrement() => CpuAbstraction.BusSync(this, () => (byte)Interlocked.Decrement(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Increment() => CpuAbstraction.BusSync(this, () => (byte)Interlocked.Increment(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Reset() => this.Set(0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Byte Set(Byte val) => CpuAbstraction.BusSync(this, () => (byte)Interlocked.Exchange(ref _value, val));
        #region operator
        /// <summary>
        /// The operator mutates and returns the same reference, so both 'c--' and '--c' leave c
        /// pointing at one already-decremented object.
        /// </summary>
        public static AtomicByte operator --(AtomicByte obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicByte operator ++(AtomicByte obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator Byte(AtomicByte value) => value.Value;
        #endregion
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicByte)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
