using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate.Atomics
{
    public class AtomicAction<T>
    {
        private Action<T> _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction()
            : this(null)
        {

        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T> value)
        {
            Interlocked.Exchange(ref _value, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a)
        {
            Value?.Invoke(a);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1)
        {
            var action = Set(null);
            action?.Invoke(arg1);
            return action != null;
        }


        public Action<T> Value => _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> Set(Action<T> value)
        {
            return Interlocked.Exchange(ref _value, value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> CompareSet(Action<T> value, Action<T> challenge)
        {
            return Interlocked.CompareExchange(ref _value, value, challenge);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> Reset()
        {
            return Set(null);
        }


        public static implicit operator Action<T>(AtomicAction<T> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{typeof(T)}> ({GetHashCode()}): {Value?.ToString() ?? "null"}";
        }
    }


    public class AtomicAction<T, T1>
    {
        private Action<T, T1> _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction()
            : this(null)
        {

        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1> value)
        {
            Interlocked.Exchange(ref _value, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b)
        {
            Value?.Invoke(a, b);
        }
        public Action<T, T1> Value => _value;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2)
        {
            var action = Set(null);
            action?.Invoke(arg1, arg2);
            return action != null;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> Set(Action<T, T1> value)
        {
            return Interlocked.Exchange(ref _value, value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> CompareSet(Action<T, T1> value, Action<T, T1> challenge)
        {
            return Interlocked.CompareExchange(ref _value, value, challenge);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> Reset()
        {
            return Set(null);
        }


        public static implicit operator Action<T, T1>(AtomicAction<T, T1> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{typeof(T)}, {typeof(T1)}> ({GetHashCode()}): {Value?.ToString() ?? "null"}";
        }
    }

    public class AtomicAction<T, T1, T2>
    {
        private Action<T, T1, T2> _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction()
            : this(null)
        {

        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1, T2> value)
        {
            _value = value;
            Thread.MemoryBarrier();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b, T2 c)
        {
            Value?.Invoke(a, b, c);
        }
        public Action<T, T1, T2> Value
        {
            get
            {
                Thread.MemoryBarrier();
                return _value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2, T2 arg3)
        {
            var action = Set(null);
            action?.Invoke(arg1, arg2, arg3);
            return action != null;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> Set(Action<T, T1, T2> value)
        {
            return Interlocked.Exchange(ref _value, value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> CompareSet(Action<T, T1, T2> value, Action<T, T1, T2> challenge)
        {
            return Interlocked.CompareExchange(ref _value, value, challenge);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> Reset()
        {
            return Set(null);
        }


        public static implicit operator Action<T, T1, T2>(AtomicAction<T, T1, T2> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{typeof(T)}, {typeof(T1)}, {typeof(T2)}> ({GetHashCode()}): {Value?.ToString() ?? "null"}";
        }
    }

    public class AtomicAction<T, T1, T2, T3>
    {
        private Action<T, T1, T2, T3> _value;


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction()
            : this(null)
        {

        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1, T2, T3> value)
        {
            _value = value;
            Thread.MemoryBarrier();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b, T2 c, T3 d)
        {
            Value?.Invoke(a, b, c, d);
        }
        public Action<T, T1, T2, T3> Value
        {
            get
            {
                Thread.MemoryBarrier();
                return _value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2, T2 arg3, T3 arg4)
        {
            var action = Set(null);
            action?.Invoke(arg1, arg2, arg3, arg4);
            return action != null;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> Set(Action<T, T1, T2, T3> value)
        {
            return Interlocked.Exchange(ref _value, value);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> CompareSet(Action<T, T1, T2, T3> value, Action<T, T1, T2, T3> challenge)
        {
            return Interlocked.CompareExchange(ref _value, value, challenge);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> Reset()
        {
            return Set(null);
        }


        public static implicit operator Action<T, T1, T2, T3>(AtomicAction<T, T1, T2, T3> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{typeof(T)}, {typeof(T1)}, {typeof(T2)}, {typeof(T3)}> ({GetHashCode()}): {Value?.ToString() ?? "null"}";
        }
    }
}
