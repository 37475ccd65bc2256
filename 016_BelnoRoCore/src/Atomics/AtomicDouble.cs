/*
 * Gives a double that threads can update atomically. The value is stored as its 64-bit IEEE
 * pattern in a long, because the long overloads of Interlocked.Read, Exchange and CompareExchange
 * are used. Set swaps the bits and decodes the old pattern. Add, Subtract, Increment and Decrement
 * run a private compare-and-swap retry loop and return the new value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicDouble : IAtomic<double>
    {
        /// <summary>
        /// Holds BitConverter.DoubleToInt64Bits of the current value, never a numeric conversion,
        /// so 1.5 is stored as its bit pattern rather than as 1.
        /// </summary>
        private long _value;
        /// <summary>
        /// Instantiates the underlying 8-byte <see cref="System.Double"/> to 0.00.
        /// </summary>
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDouble() : this(0L)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDouble(double value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref this._value, BitConverter.DoubleToInt64Bits(value)));
        }
        #endregion
        #region public property Value
        public double Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _value)));
        }
        #endregion

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Add(double value) => AtomicAction(cur => cur + value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Subtract(double value) => AtomicAction(cur => cur - value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Decrement() => Subtract(1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Increment() => Add(1);

        /// <summary>
        /// The 0L argument converts to the double 0.0 before Set encodes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Reset() => this.Set(0L);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Set(double val) => BitConverter.Int64BitsToDouble(CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref this._value, BitConverter.DoubleToInt64Bits(val))));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private double AtomicAction(Func<double, double> func)
        {
            // Optimistic update: read the bits, compute a new value, then publish it only if the
            // field still holds the bits that were read. If another thread wrote in between,
            // CompareExchange returns different bits and the loop retries. Because of this, func
            // may run more than once and should have no side effects. Equality is tested on raw
            // bits, so each distinct pattern counts as a change.
            return CpuAbstraction.BusSync(this, () => {
                long localVal;
                double newCur;
                do
                {
                    localVal = 
                        Interlocked.Read(ref this._value);
                    double cur =
                        BitConverter.Int64BitsToDouble(localVal);
                    newCur = func(cur);
                } while (localVal != Interlocked.CompareExchange(
                    ref this._value, BitConverter.DoubleToInt64Bits(newCur), localVal));
                // Returns the value this call published, e.g. Add(0.5) on 2.0 returns 2.5.
                return newCur;
            });
        }

        #region operator
        /// <summary>
        /// Both operators mutate and return the same instance, so after a postfix 'd++' the
        /// expression's value already reads one higher.
        /// </summary>
        public static AtomicDouble operator --(AtomicDouble obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicDouble operator ++(AtomicDouble obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator double(AtomicDouble value) => value.Value;
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicDouble)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
