using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    // ReSharper disable once InconsistentNaming
    public class AtomicBool : IAtomic<bool>
    {
        int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicBool()
            : this(false)
        {

        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicBool(bool value)
        {
            _value = value ? 1 : 0;
            Thread.MemoryBarrier();
        }


        public bool Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return _value == 1; }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set()
        {
            return Set(true);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Set(bool value)
        {
            return Interlocked.Exchange(ref _value, value ? 1 : 0) == 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Update(bool value)
        {
            var nv = value ? 1 : 0;
            return Interlocked.Exchange(ref _value, nv) != nv;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Reset()
        {
            return Set(false);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator bool(AtomicBool value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicBool ({GetHashCode()}): {Value}";
        }
    }
}
