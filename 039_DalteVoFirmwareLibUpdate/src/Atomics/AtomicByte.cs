using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicByte : IAtomic<byte>
    {
        int _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicByte()
            : this(0)
        {

        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicByte(byte value)
        {
            _value = value;
            Thread.MemoryBarrier();
        }


        public byte Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                Thread.MemoryBarrier();
                return (byte)_value;
            }
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Add(byte value)
        {
            return (byte)Interlocked.Add(ref _value, value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Subtract(byte value)
        {
            return (byte)Interlocked.Add(ref _value, -value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Decrement()
        {
            return (byte)Interlocked.Decrement(ref _value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Increment()
        {
            return (byte)Interlocked.Increment(ref _value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Reset()
        {
            return Set(0);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte Set(byte val)
        {
            return (byte)Interlocked.Exchange(ref _value, val);
        }


        public static AtomicByte operator --(AtomicByte obj)
        {
            obj.Decrement();
            return obj;
        }
        public static AtomicByte operator ++(AtomicByte obj)
        {
            obj.Increment();
            return obj;
        }
        public static implicit operator byte(AtomicByte value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicByte ({GetHashCode()}): {Value}";
        }
    }
}
