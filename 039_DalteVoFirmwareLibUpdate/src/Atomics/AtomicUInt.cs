/*
 * Keeps a uint in an int field so the int overloads of Interlocked can update it. Both types use
 * the same 32 bits, so addition and subtraction wrap identically. Value reinterprets the bits as
 * unsigned, while the Add, Subtract, Increment, Decrement, Set and Reset methods hand back the raw
 * signed int.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicUInt : IAtomic<uint>
    {
        /// <summary>
        /// Bit pattern of the uint; values above int.MaxValue appear here as negative numbers.
        /// </summary>
        private int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUInt() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicUInt(uint value)
        {
            _value = (int) value;
            Thread.MemoryBarrier();
        }

        public uint Value
        {
            get
            {
                Thread.MemoryBarrier();
                return unchecked((uint) _value);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Add(uint value)
        {
            // Example: from 2999999999, Add(1) returns -1294967296, while Value then reads
            // 3000000000.
            return Interlocked.Add(ref _value, unchecked((int) value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Subtract(uint value)
        {
            return Interlocked.Add(ref _value, -unchecked((int) value));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Decrement()
        {
            // From 0, Decrement stores -1 and returns -1, which Value reads as 4294967295.
            return Interlocked.Decrement(ref _value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Increment()
        {
            return Interlocked.Increment(ref _value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Reset()
        {
            return Set(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Set(uint val)
        {
            // Returns the previous bits as a signed int.
            return Interlocked.Exchange(ref _value, unchecked((int) val));
        }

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

        public static implicit operator uint(AtomicUInt value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicInt ({GetHashCode()}): {Value}";
        }
    }
}
