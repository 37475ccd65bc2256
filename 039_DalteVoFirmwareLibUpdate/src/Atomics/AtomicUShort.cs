/*
 * Keeps a ushort in an int field so the int overloads of Interlocked can update it, cutting
 * results down to their low 16 bits on every read and return. Arithmetic methods return the
 * truncated new value, and Set and Reset return the truncated previous value. The constructor and
 * Value use full memory barriers.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicUShort : IAtomic<ushort>
    {
        /// <summary>
        /// Never masked after updates, so it can move outside 0 to 65535; only its low 16 bits
        /// count.
        /// </summary>
        private int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUShort() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUShort(ushort value)
        {
            _value = value;
            Thread.MemoryBarrier();
        }

        public ushort Value
        {
            get
            {
                Thread.MemoryBarrier();
                return unchecked((ushort) _value);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Add(ushort value)
        {
            // Example: from 65535, Add(1) stores 65536 and returns 0, and Value also reads 0.
            return unchecked((ushort) Interlocked.Add(ref _value, unchecked((int) value)));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Subtract(ushort value)
        {
            // The ushort is promoted to int before negation, so from 0, Subtract(1) stores -1 and
            // returns 65535.
            return unchecked((ushort) Interlocked.Add(ref _value, -value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Decrement()
        {
            return unchecked((ushort) Interlocked.Decrement(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Increment()
        {
            return unchecked((ushort) Interlocked.Increment(ref _value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Reset()
        {
            // Returns the previous value truncated to 16 bits.
            return Set(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort Set(ushort val)
        {
            return unchecked((ushort) Interlocked.Exchange(ref _value, unchecked((int) val)));
        }

        public static AtomicUShort operator --(AtomicUShort obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicUShort operator ++(AtomicUShort obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator ushort(AtomicUShort value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicUShort ({GetHashCode()}): {Value}";
        }
    }
}
