/*
 * Stores an enum value of type TEnum in a long, so flag bits can be set, masked and cleared
 * atomically through Interlocked. Expression trees are compiled, once per closed TEnum, into
 * delegates that convert between TEnum and long and that do OR, AND and complement on the widened
 * value. This is needed because C# generics cannot apply casts or bitwise operators to an
 * unconstrained enum. OrSet, AndSet and Clear share one compare-and-swap retry loop and return the
 * new value. The plain Set returns the old value, and the two-argument Set reports whether its
 * conditional swap happened.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicEnum<TEnum> : IAtomic<TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Compiled on first use into a delegate equivalent to '(long)value', so any underlying
        /// enum type widens into the long field. Passing true to Lazy makes the first compile
        /// thread-safe, and because the field is static each TEnum pays that cost once.
        /// </summary>
        private static readonly Lazy<Func<TEnum, long>> ConvertToLong = new Lazy<Func<TEnum, long>>(() =>
        {
            var valueParameter = Expression.Parameter(typeof(TEnum));
            var innerCast = Expression.Convert(valueParameter, typeof(long));
            var lambda = Expression.Lambda<Func<TEnum, long>>(innerCast, valueParameter);
            return lambda.Compile();
        }, true);

        /// <summary>
        /// The reverse cast from the stored long back to TEnum, used by every read and by the
        /// results of each operation.
        /// </summary>
        private static readonly Lazy<Func<long, TEnum>> ConvertFromLong = new Lazy<Func<long, TEnum>>(() =>
        {
            var valueParameter = Expression.Parameter(typeof(long));
            var innerCast = Expression.Convert(valueParameter, typeof(TEnum));
            var lambda = Expression.Lambda<Func<long, TEnum>>(innerCast, valueParameter);
            return lambda.Compile();
        }, true);

        /// <summary>
        /// Bitwise OR on the value widened to long and converted back; Expression.Or defines no
        /// operator for enum operands.
        /// </summary>
        private static readonly Lazy<Func<TEnum, TEnum, TEnum>> EnumOr = new Lazy<Func<TEnum, TEnum, TEnum>>(() =>
        {
            var xParameter = Expression.Parameter(typeof(TEnum));
            var yParameter = Expression.Parameter(typeof(TEnum));
            var innerCast = Expression.Convert(Expression.Or(Expression.Convert(xParameter, typeof(long)), Expression.Convert(yParameter, typeof(long))), typeof(TEnum));
            var lambda = Expression.Lambda<Func<TEnum, TEnum, TEnum>>(innerCast, xParameter, yParameter);
            return lambda.Compile();
        }, true);

        /// <summary>
        /// Bitwise AND done the same way as EnumOr: both operands are widened to long, ANDed and
        /// then cast back to TEnum.
        /// </summary>
        private static readonly Lazy<Func<TEnum, TEnum, TEnum>> EnumAnd = new Lazy<Func<TEnum, TEnum, TEnum>>(() =>
        {
            var xParameter = Expression.Parameter(typeof(TEnum));
            var yParameter = Expression.Parameter(typeof(TEnum));
            var innerCast = Expression.Convert(Expression.And(Expression.Convert(xParameter, typeof(long)), Expression.Convert(yParameter, typeof(long))), typeof(TEnum));
            var lambda = Expression.Lambda<Func<TEnum, TEnum, TEnum>>(innerCast, xParameter, yParameter);
            return lambda.Compile();
        }, true);

        /// <summary>
        /// This is bitwise complement, computed on the value widened to long and converted back, so
        /// the resulting mask clears exactly the bits set in the value.
        /// </summary>
        private static readonly Lazy<Func<TEnum, TEnum>> EnumNeg = new Lazy<Func<TEnum, TEnum>>(() =>
        {
            var xParameter = Expression.Parameter(typeof(TEnum));
            var innerCast = Expression.Convert(Expression.Not(Expression.Convert(xParameter, typeof(long))), typeof(TEnum));
            var lambda = Expression.Lambda<Func<TEnum, TEnum>>(innerCast, xParameter);
            return lambda.Compile();
        }, true);

        #region private field
        /// <summary>
        /// Holds the current value widened to long; the whole class shares only this field across
        /// threads.
        /// </summary>
        private long _value;

        #endregion

        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicEnum() : this(default(TEnum))
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicEnum(TEnum value)
        {
            // The constraint 'struct, IConvertible' still admits types like int or double, so the
            // enum check is made at runtime; it runs before ConvertToLong is first used.
            if (!typeof(TEnum).IsEnum) throw new ArgumentException(nameof(TEnum));
            Thread.VolatileWrite(ref this._value, ConvertToLong.Value(value));
        }
        #endregion
        #region public property Value
        public TEnum Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => ConvertFromLong.Value(Interlocked.Read(ref this._value)));
        }
        #endregion

        #region public methods
        #region public method - OrSet
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum OrSet(TEnum value) => AtomicAction(cur => EnumOr.Value(cur, value));
        #endregion

        #region public method - AndSet
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum AndSet(TEnum value) => AtomicAction(cur => EnumAnd.Value(cur, value));
        #endregion

        #region public method - Clear
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Clear(TEnum value) => AtomicAction(cur => EnumAnd.Value(cur, EnumNeg.Value(value)));

        #endregion

        #region public method - Reset

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Reset() => Set(default(TEnum));
        #endregion

        #region public method - Set
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Set(TEnum val) => CpuAbstraction.BusSync(this, () => {
            // Returns the previous value converted back to TEnum; Reset uses this to hand back
            // what it replaced.
            var ovalue = Interlocked.Exchange(ref this._value, ConvertToLong.Value(val));
            return ConvertFromLong.Value(ovalue);
        });

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set(TEnum val, TEnum when) => CpuAbstraction.BusSync(this, () => {
            // Conditional replacement: val is stored only if the field currently equals when.
            // CompareExchange always returns the prior long, so the comparison with when tells
            // whether the swap took place.
            var true_set = ConvertToLong.Value(when);
            var was = Interlocked.CompareExchange(ref this._value, ConvertToLong.Value(val), true_set);
            return (true_set == was);
        });
        #endregion
        #region integer based accessors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private TEnum AtomicAction(Func<TEnum, TEnum> func)
        {
            // Retry loop: the stored long is decoded, func is applied, the result is re-encoded
            // and published only if the field is unchanged since the read. func may run several
            // times under contention, so the delegates passed in do pure bit arithmetic.
            return CpuAbstraction.BusSync(this, () => {
                long localValue, newValue;
                do
                {
                    localValue =
                        Interlocked.Read(ref this._value);
                    TEnum cur =
                        ConvertFromLong.Value(localValue);
                    TEnum @new = func(cur);
                    newValue =
                        ConvertToLong.Value(@new);
                } while (localValue != Interlocked.CompareExchange(
                    ref this._value, newValue, localValue));
                // The value returned is the one this thread wrote, not a fresh read, so a later
                // change by another thread is not reflected in it.
                return ConvertFromLong.Value(newValue);
            });
        }
        #endregion

        #region operator
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator TEnum(AtomicEnum<TEnum> value) => value.Value;
        #endregion
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"AtomicEnum ({GetHashCode()}): {Value}";
        #endregion
    }
}
