/*
 * Keeps a float for lock-free use by many threads, relying on the float overloads of
 * Interlocked.Exchange and CompareExchange. Reads go through a full memory barrier. Add and
 * Subtract build on the AtomicAction retry loop and return the new value, while Set and Reset
 * return the value they replaced.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicFloat : IAtomic<float>
    {
        /// <summary>
        /// Written only through Interlocked or after a barrier; a 32-bit float read is atomic by
        /// itself.
        /// </summary>
        private float _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFloat() : this(0F)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFloat(float value)
        {
            Interlocked.Exchange(ref _value, value);
        }

        public float Value
        {
            get
            {
                // The full fence keeps this read from moving ahead of earlier memory operations,
                // so it sees the latest published value.
                Thread.MemoryBarrier();
                return _value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Add(float value)
        {
            return AtomicAction(cur => cur + value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Subtract(float value)
        {
            return AtomicAction(cur => cur - value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Decrement()
        {
            return Subtract(1F);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Increment()
        {
            return Add(1F);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Reset()
        {
            return Set(0F);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Set(float val)
        {
            return Interlocked.Exchange(ref _value, val);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private float AtomicAction(Func<float, float> func)
        {
            // CompareExchange on floats compares the stored bits; the loop test uses Equals so a
            // NaN sample still counts as a match once the exchange has taken place.
            float sample;
            float calc;
            do
            {
                Thread.MemoryBarrier();
                sample = _value;
                // func may run several times when threads contend, so it should only compute the
                // result from the sample.
                calc = func.Invoke(sample);
            } while (!sample.Equals(Interlocked.CompareExchange(ref _value, calc, sample)));

            // Returns the value that was stored, for example 2.5 after Add(1) on 1.5.
            return calc;
        }

        /// <summary>
        /// Changes this instance in place and returns the same object.
        /// </summary>
        public static AtomicFloat operator --(AtomicFloat obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicFloat operator ++(AtomicFloat obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator float(AtomicFloat value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicFloat ({GetHashCode()}): {Value}";
        }
    }
}
