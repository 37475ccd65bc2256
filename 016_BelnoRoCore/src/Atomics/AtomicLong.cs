using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    /// <summary>
    ///     Represents a 64-bit signed integer that can be accessed atomically.
    /// </summary>
    /// <seealso cref="BelnoRo.Core.Atomics.IAtomic{System.Int64}"/>
    public class AtomicLong : IAtomic<long>
    {
        #region Fields (1)

        private long _value;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        ///     Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicLong()
            :
            this(0L) { }
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="value">Value to be contained by this class.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicLong(long value)
        {
            Thread.VolatileWrite(ref _value, value);
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        ///     Gets the long value.
        /// </summary>
        /// <value>The long value.</value>
        public long Value
        {
            get
            {
                // Interlocked.Read keeps the 64-bit read whole on 32-bit processes, where a plain
                // long read can mix halves of two writes.
                return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Read(ref _value));
            }
        }

        #endregion Properties

        #region Methods (6)

        // Public Methods (6) 

        /// <summary>
        ///     Add a set amount to the value of the instance atomically.
        /// </summary>
        /// <param name="value">The value to add to the current value.</param>
        /// <returns>The value after the operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Add(long value)
        {
            // Returns the sum after the update. Overflow wraps rather than throwing, so
            // long.MaxValue plus 1 gives long.MinValue.
            return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Add(ref _value, value));
        }
        /// <summary>
        ///     Subtracts a set amount from the value of the instance atomically.
        /// </summary>
        /// <param name="value">The value to subtract from the current value.</param>
        /// <returns>The value after the operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Subtract(long value)
        {
            // The amount is negated and added. Negating long.MinValue in an unchecked context
            // gives long.MinValue again, so Subtract(long.MinValue) adds long.MinValue.
            return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Add(ref _value, -value));
        }
        /// <summary>
        ///     Decrements the value of the instance atomically.
        /// </summary>
        /// <returns>The value after the operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Decrement()
        {
            return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Decrement(ref _value));
        }
        /// <summary>
        ///     Increments the value of the instance atomically.
        /// </summary>
        /// <returns>The value after the operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Increment()
        {
            return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Increment(ref _value));
        }
        /// <summary>
        ///     Resets the instance.
        /// </summary>
        /// <returns>Returned the value before the reset operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Reset()
        {
            // Because Set returns the old value, Reset hands back the count that was cleared.
            return Set(0L);
        }
        /// <summary>
        ///     Sets the combined value of the instance atomically.
        /// </summary>
        /// <param name="val">The value of which should be exchanged with the current value of this instance.</param>
        /// <returns>Returned the value before the set operation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long Set(long val)
        {
            // Exchange returns the previous value, unlike Add, Increment and Decrement, which
            // return the new one.
            return CpuAbstraction.BusSync<long, long>(this, () => Interlocked.Exchange(ref _value, val));
        }

        #endregion Methods

        #region Operator Overloadings (3)

        /// <summary>
        ///     Decrement operator --.
        /// </summary>
        /// <param name="obj">The instance in which to decrement the value of.</param>
        /// <returns>Returns an atomic long containing the new value after the operation.</returns>
        public static AtomicLong operator --(AtomicLong obj)
        {
            // The same instance is changed and returned, so both x-- and --x leave x pointing at
            // the decremented object. A postfix result does not keep the old number.
            obj.Decrement();
            return obj;
        }
        /// <summary>
        ///     Increment operator ++.
        /// </summary>
        /// <param name="obj">The instance in which to increment the value of.</param>
        /// <returns>Returns an atomic long containing the new value after the operation.</returns>
        public static AtomicLong operator ++(AtomicLong obj)
        {
            // As with --, postfix x++ yields the already incremented instance, not a copy of the
            // old value.
            obj.Increment();
            return obj;
        }
        /// <summary>
        ///     Long cast operator.
        /// </summary>
        /// <param name="value">AtomicLong instance.</param>
        /// <returns>Returns the long value contained by the given AtomicLong instance.</returns>
        public static implicit operator long(AtomicLong value)
        {
            // A null instance throws NullReferenceException here instead of converting to 0.
            return value.Value;
        }

        #endregion Operator Overloadings

        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
        ///     Gets the atomic long state in a human readable format.
        /// </summary>
        /// <returns>Returns a string representation of this atomic object.</returns>
        public override string ToString()
        {
            // The hash code tells instances apart in diagnostics. Value is read once, so the
            // printed number is a single snapshot.
            return $"AtomicLong ({GetHashCode()}): {Value}";
        }

        #endregion Methods
    }

}
