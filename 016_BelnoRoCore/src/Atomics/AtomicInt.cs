/*
 * Wraps an int so that each read and update runs inside CpuAbstraction.BusSync, which locks on
 * this instance around the volatile or Interlocked call unless exactly one processor was counted.
 * Add, Subtract, Increment and Decrement return the value after the change, while Set and Reset
 * return the value before it. The ++ and -- operators change this same instance, so every holder
 * of the reference sees the new number.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    /// <summary>
    /// Library independent implementation of an atomic integer value.
    /// </summary>
    public class AtomicInt : IAtomic<int>
    {
        private int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicInt() 
            : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicInt(int value)
        {
            Thread.VolatileWrite(ref _value, value);
        }

        /// <summary>
        /// Gets the current value of this object.
        /// </summary>
        public int Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, ()=> Thread.VolatileRead(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Add(int value)
        {
            // Interlocked.Add returns the sum and wraps on overflow. For example, a value of 5
            // with Add(3) becomes 8, and 8 is returned.
            return CpuAbstraction.BusSync(this, () => Interlocked.Add(ref _value, value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Subtract(int value)
        {
            // Subtraction adds the negated argument. Because -int.MinValue wraps back to
            // int.MinValue, that argument is added unchanged.
            return CpuAbstraction.BusSync(this, () => Interlocked.Add(ref _value, -value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Decrement()
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Decrement(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Increment()
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Increment(ref _value));
        }

        /// <summary>
        /// Sets the value to 0.
        /// </summary>
        /// <returns>Previous value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Reset()
        {
            return Set(0);
        }

        /// <summary>
        /// Sets the value to the specified value and returns the old non atomic value.
        /// </summary>
        /// <param name="val">New value to come.</param>
        /// <returns>Previous value.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Set(int val)
        {
            // Interlocked.Exchange returns the prior value. For example, if the value is 7, Set(0)
            // stores 0 and returns 7.
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, val));
        }

        /// <summary>
        /// The operator changes obj in place and returns that same object, so both the old and new
        /// value of x-- refer to one instance showing the decremented number.
        /// </summary>
        public static AtomicInt operator --(AtomicInt obj)
        {
            obj.Decrement();

            return obj;
        }

        public static AtomicInt operator ++(AtomicInt obj)
        {
            obj.Increment();

            return obj;
        }

        /// <summary>
        /// The conversion reads through Value, so converting a null reference throws.
        /// </summary>
        public static implicit operator int(AtomicInt value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicInt ({GetHashCode()}): {Value}";
        }
    }
}
