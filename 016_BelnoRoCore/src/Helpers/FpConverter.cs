/*
 * Converts doubles to and from fixed-point integers by scaling with a power of two, 2^15 by
 * default, which gives 15 fractional bits.
 */
using System;
using System.Linq;

namespace BelnoRo.Core.Helpers
{
#pragma warning disable CA1707

    public static class FpConverter
    {
        /// <summary>
        /// Holds 2^0 through 2^31, so fpFactor must lie in 0..31 or indexing throws.
        /// </summary>
        public static readonly double[] FixedPointTable = Enumerable.Range(0, 32).Select(i => Math.Pow(2, i)).ToArray();

        /// <summary>
        /// Multiplies by 2^fpFactor. With the default, 1.5 becomes 1.5 × 32768 = 49152, and without
        /// rounding any fraction is truncated toward zero.
        /// </summary>
        public static uint ToFixedPoint(this double value, bool round, int fpFactor = 15)
        {
            if (!round)
                return (uint)(value * FixedPointTable[fpFactor]);
            // Math.Round without a mode rounds midpoints to even, so 2.5 with fpFactor 0 gives 2.
            return (uint)Math.Round(value * FixedPointTable[fpFactor], 0);
        }

        public static int ToSignedFixedPoint(this double value, bool round, int fpFactor = 15)
        {
            if (!round)
                return (int)(value * FixedPointTable[fpFactor]);
            return (int)Math.Round(value * FixedPointTable[fpFactor], 0);
        }

        /// <summary>
        /// Divides by the same power of two, so 49152 returns to 1.5; the overloads below differ
        /// only in input type.
        /// </summary>
        public static double FromFixedPoint(this ulong value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

        public static double FromFixedPoint(this uint value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

        public static double FromFixedPoint(this ushort value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

        public static double FromFixedPoint(this long value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

        public static double FromFixedPoint(this int value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

        public static double FromFixedPoint(this short value, int fpFactor = 15)
        {
            return value / FixedPointTable[fpFactor];
        }

    }
}
