/*
 * Keeps an enum value, often a flag set, in a long so threads can set, combine and clear flags
 * without locks. Conversions between TEnum and long, and bitwise Or, And and Not, are built as
 * compiled expression trees behind static thread-safe Lazy fields, because C# cannot apply these
 * operators to a generic parameter directly. OrSet, AndSet and Clear run through the AtomicAction
 * compare-and-swap loop and return the new value. Set returns the previous value, and the
 * two-argument Set succeeds only when the stored value equals the expected one. The operators read
 * a snapshot and build a new instance.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicEnum<TEnum> : IAtomic<TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Underlying integer of the enum widened to long, so enums of any integral base size fit
        /// in one Interlocked slot.
        /// </summary>
        private long _value;

        /// <summary>
        /// Passing true makes Lazy thread-safe, so racing first uses compile the delegate only
        /// once. Because the field is static in a generic class, each TEnum gets its own copy.
        /// </summary>
        private static readonly Lazy<Func<TEnum, long>> ConvertToLong = new Lazy<Func<TEnum, long>>(() =>
        {
            var n = Expression.Parameter(typeof(TEnum));
            var c = Expression.Convert(n, typeof(long));
            return Expression.Lambda<Func<TEnum, long>>(c, n).Compile();
        }, true);

        private static readonly Lazy<Func<long, TEnum>> ConvertFromLong = new Lazy<Func<long, TEnum>>(() =>
        {
            var n = Expression.Parameter(typeof(long));
            var c = Expression.Convert(n, typeof(TEnum));
            return Expression.Lambda<Func<long, TEnum>>(c, n).Compile();
        }, true);

        private static readonly Lazy<Func<TEnum, TEnum, TEnum>> EnumOr = new Lazy<Func<TEnum, TEnum, TEnum>>(() =>
        {
            var n = Expression.Parameter(typeof(TEnum));
            var m = Expression.Parameter(typeof(TEnum));
            var c = Expression.Convert(Expression.Or(Expression.Convert(n, typeof(long)), Expression.Convert(m, typeof(long))), typeof(TEnum));
            return Expression.Lambda<Func<TEnum, TEnum, TEnum>>(c, n, m).Compile();
        }, true);

        private static readonly Lazy<Func<TEnum, TEnum, TEnum>> EnumAnd = new Lazy<Func<TEnum, TEnum, TEnum>>(() =>
        {
            var n = Expression.Parameter(typeof(TEnum));
            var m = Expression.Parameter(typeof(TEnum));
            var c = Expression.Convert(Expression.And(Expression.Convert(n, typeof(long)), Expression.Convert(m, typeof(long))), typeof(TEnum));
            return Expression.Lambda<Func<TEnum, TEnum, TEnum>>(c, n, m).Compile();
        }, true);

        /// <summary>
        /// Expression.Not over the underlying integer gives the bitwise complement of the
        /// value.
        /// </summary>
        private static readonly Lazy<Func<TEnum, TEnum>> EnumNeg = new Lazy<Func<TEnum, TEnum>>(() =>
        {
            var n = Expression.Parameter(typeof(TEnum));
            var c = Expression.Convert(Expression.Not(Expression.Convert(n, typeof(long))), typeof(TEnum));
            return Expression.Lambda<Func<TEnum, TEnum>>(c, n).Compile();
        }, true);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicEnum() : this(default(TEnum))
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicEnum(TEnum value)
        {
            // The constraints also admit non-enum structs such as int, so this runtime check
            // rejects any TEnum that is not an enum with ArgumentException.
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException(nameof(TEnum));
            // Stores the widened underlying value; a member whose underlying value is 4 is stored
            // as 4L.
            _value = ConvertToLong.Value(value);
        }

        public TEnum Value => ConvertFromLong.Value(Interlocked.Read(ref _value));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum OrSet(TEnum value)
        {
            // Example: with stored flags 2 and value 1, the loop writes 3 and returns 3.
            return AtomicAction(cur => EnumOr.Value(cur, value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum AndSet(TEnum value)
        {
            // And keeps only the bits present in both; stored 3 with value 1 leaves 1.
            return AtomicAction(cur => EnumAnd.Value(cur, value));
        }

        /// <summary>
        /// Example: with stored 7 and value 2, the complement of 2 keeps bits 1 and 4, so 5 is
        /// stored and returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Clear(TEnum value)
        {
            // Combines the current value with the complemented mask through And, using the EnumNeg
            // delegate.
            return AtomicAction(cur => EnumAnd.Value(cur, EnumNeg.Value(value)));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Reset()
        {
            return Set(default(TEnum));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TEnum Set(TEnum val)
        {
            // Exchange returns the old long, which is converted back so the caller sees the value
            // that was replaced.
            var ret = Interlocked.Exchange(ref _value, ConvertToLong.Value(val));
            return ConvertFromLong.Value(ret);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set(TEnum val, TEnum when)
        {
            var w = ConvertToLong.Value(when);
            // Stores val only when the current long equals the one for when. CompareExchange
            // returns what was stored before, so equality with w means the swap happened.
            var ret = Interlocked.CompareExchange(ref _value, ConvertToLong.Value(val), w);
            return w == ret;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private TEnum AtomicAction(Func<TEnum, TEnum> func)
        {
            long sample;
            long calc;
            do
            {
                sample = Interlocked.Read(ref _value);
                var current = func(ConvertFromLong.Value(sample));
                calc = ConvertToLong.Value(current);
            } while (sample != Interlocked.CompareExchange(ref _value, calc, sample));

            // Returns the value just written, not the one it replaced.
            return ConvertFromLong.Value(calc);
        }

        /// <summary>
        /// Reads obj once and returns a fresh instance holding the result. obj itself is left
        /// unchanged, so this is not an atomic update of obj.
        /// </summary>
        public static AtomicEnum<TEnum> operator |(AtomicEnum<TEnum> obj, TEnum val)
        {
            return new AtomicEnum<TEnum>(EnumOr.Value(obj.Value, val));
        }

        public static AtomicEnum<TEnum> operator |(AtomicEnum<TEnum> obj, AtomicEnum<TEnum> val)
        {
            // The cast goes through the implicit conversion below and reads val's current value.
            return new AtomicEnum<TEnum>(EnumOr.Value(obj.Value, (TEnum) val));
        }

        public static AtomicEnum<TEnum> operator &(AtomicEnum<TEnum> obj, TEnum val)
        {
            return new AtomicEnum<TEnum>(EnumAnd.Value(obj.Value, val));
        }

        public static AtomicEnum<TEnum> operator &(AtomicEnum<TEnum> obj, AtomicEnum<TEnum> val)
        {
            return new AtomicEnum<TEnum>(EnumAnd.Value(obj.Value, (TEnum) val));
        }

        public static AtomicEnum<TEnum> operator ~(AtomicEnum<TEnum> obj)
        {
            // Uses EnumNeg, so it flips the bits of the value.
            return new AtomicEnum<TEnum>(EnumNeg.Value(obj));
        }

        /// <summary>
        /// Returns a snapshot through Value; later changes to the instance do not affect it.
        /// </summary>
        public static implicit operator TEnum(AtomicEnum<TEnum> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicEnum ({GetHashCode()}): {Value}";
        }
    }
}
