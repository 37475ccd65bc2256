/*
 * Keeps a double that many threads can read and change without locks by storing its IEEE 754 bit
 * pattern in a long. Every access then goes through the 64-bit Interlocked calls, which stay
 * atomic even in 32-bit processes. Add and Subtract pass a lambda to AtomicAction, a
 * compare-and-swap retry loop, and return the new value. Set and Reset swap in a value and return
 * the previous one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicDouble : IAtomic<double>
    {
        /// <summary>
        /// Bit pattern of the current double, written and read only through Interlocked so no
        /// access sees half of a 64-bit value.
        /// </summary>
        private long _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDouble() : this(0D)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDouble(double value)
        {
            Interlocked.Exchange(ref _value, BitConverter.DoubleToInt64Bits(value));
        }

        public double Value => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Add(double value)
        {
            return AtomicAction(cur => cur + value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Subtract(double value)
        {
            return AtomicAction(cur => cur - value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Decrement()
        {
            return Subtract(1D);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Increment()
        {
            return Add(1D);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Reset()
        {
            return Set(0D);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double Set(double val)
        {
            // Exchange hands back the old bits, which are turned back into the double that was
            // replaced.
            return BitConverter.Int64BitsToDouble(Interlocked.Exchange(ref _value, BitConverter.DoubleToInt64Bits(val)));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private double AtomicAction(Func<double, double> func)
        {
            long sample;
            double calc;
            do
            {
                // Each pass takes a fresh snapshot, so func may run several times under contention
                // and should only compute its result.
                sample = Interlocked.Read(ref _value);
                var current = BitConverter.Int64BitsToDouble(sample);
                calc = func.Invoke(current);
            } while (sample != Interlocked.CompareExchange(ref _value, BitConverter.DoubleToInt64Bits(calc), sample));

            return calc;
        }

        /// <summary>
        /// Changes the instance in place and returns the same object, so obj-- is seen by every
        /// holder of this reference.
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

        public static implicit operator double(AtomicDouble value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicDouble ({GetHashCode()}): {Value}";
        }
    }
}
