/*
 * Gives a uint counter on top of Interlocked's int operations by casting between uint and int on
 * every read and write. Value casts the stored int back to uint. The arithmetic and Set methods
 * return Int32 results taken straight from Interlocked: the new value for arithmetic and the old
 * value for Set. The ++ and -- operators change the instance in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicUInt : IAtomic<UInt32>
    {
        /// <summary>
        /// The uint bit pattern is kept in an int, so 4294967295u is stored as -1 and Value casts
        /// it back to 4294967295.
        /// </summary>
        private int _value;
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUInt() : this(0u)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUInt(uint value)
        {
            Thread.VolatileWrite(ref _value, (int)value);
        }
        #endregion
        #region public property Value
        public uint Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => (uint)Thread.VolatileRead(ref _value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Add(UInt32 value) => CpuAbstraction.BusSync(this, () => Interlocked.Add(ref _value, (int)value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Subtract(UInt32 value) => CpuAbstraction.BusSync(this, () => Interlocked.Add(ref _value, -(int)value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Decrement() => CpuAbstraction.BusSync(this, () => Interlocked.Decrement(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Increment() => CpuAbstraction.BusSync(this, () => Interlocked.Increment(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Reset() => this.Set(0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Int32 Set(UInt32 val) => CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, (int)val));

        /// <summary>
        /// The operator mutates and returns the same instance rather than a copy, so postfix and
        /// prefix forms give the same object.
        /// </summary>
        public static AtomicUInt operator --(AtomicUInt obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicUInt operator ++(AtomicUInt obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator UInt32(AtomicUInt value) => value.Value;
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicUInt)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
