/*
 * Holds one delegate in a slot that threads can read, replace, compare-and-swap or take-and-run,
 * with one class for a parameterless Action and one each for Actions of two, three and four
 * arguments. Each class keeps the delegate in an object field that is written only through
 * Interlocked.Exchange or CompareExchange and read through Volatile.Read. Every access is passed
 * as a lambda to CpuAbstraction.BusSync, and its result is returned. Set, CompareSet and Reset
 * return the delegate that was there before, and InvokeAndClear uses that to take the delegate out
 * before running it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    #region Delegate

    /// <summary>
    /// Wraps a parameterless Action; the generic AtomicAction classes below repeat the same members
    /// for two to four arguments.
    /// </summary>
    public class AtomicDelegate : IAtomic<Action>
    {
        #region Atomic data u. access

        /// <summary>
        /// Typed as object because the Interlocked and Volatile overloads used here take a ref
        /// object. Reads cast back with as, and since only the constructor, Set and CompareSet
        /// write it, the cast yields the stored Action or null.
        /// </summary>
        private object _value;

        #endregion Atomic data u. access

        #region Init

        /// <summary>
        /// Starts with an empty slot, so Invoke does nothing and InvokeAndClear returns false until
        /// a delegate is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDelegate() : this(null)
        { }

        /// <summary>
        /// The initial delegate goes in through the same Interlocked.Exchange path as Set; the
        /// replaced value is null in a new object and is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicDelegate(Action value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        /// <summary>
        /// Reads Value once and runs that delegate without removing it, so the same delegate can
        /// run again later or on several threads at once; an empty slot is a no-op.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke()
        {
            Value?.Invoke();
        }

        /// <summary>
        /// Swaps null in before running, so when several threads call this together only one
        /// receives the delegate and runs it; the rest get null and return false. If the delegate
        /// throws, the slot stays cleared. Example: the slot holds a; the first call runs a and
        /// returns true, the second returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear()
        {
            var tmp = Set(null);
            tmp?.Invoke();
            return tmp != null;
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value capsulation

        /// <summary>
        /// A snapshot: another thread may replace the delegate right after the read, so keep the
        /// result in a local rather than reading Value twice.
        /// </summary>
        public Action Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Action);

        #endregion Value capsulation

        #region Value swap

        /// <summary>
        /// Returns the delegate that was replaced, or null if the slot was empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action Set(Action value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Action);
        }

        /// <summary>
        /// Stores value only when the slot holds the very same reference as challenge, because
        /// Interlocked compares object references and not delegate equality; it returns the
        /// previous content in either case. Success means the result is reference-equal to
        /// challenge. Example: the slot holds a; CompareSet(b, a) stores b and returns a, while
        /// CompareSet(b, c) leaves a and returns a.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action CompareSet(Action value, Action challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Action);
        }

        /// <summary>
        /// Empties the slot and returns the delegate it held, exactly as Set(null).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        /// <summary>
        /// Reads Value, so the result is a snapshot; converting a null AtomicDelegate throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator Action(AtomicDelegate value)
        {
            return value.Value;
        }

        /// <summary>
        /// The hash code tells instances apart; an empty slot prints null.
        /// </summary>
        public override string ToString()
        {
            return $"{ nameof(AtomicDelegate) } ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    #endregion Delegate

    #region AtomicAction

    /// <summary>
    /// Two-argument form with the same members as AtomicDelegate; Invoke and InvokeAndClear pass
    /// their arguments to the stored delegate.
    /// </summary>
    public class AtomicAction<T, T1> : IAtomic<Action<T, T1>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        /// <summary>
        /// Value is read once, so the delegate checked for null is the one that runs; an empty slot
        /// ignores a and b.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b)
        {
            Value?.Invoke(a, b);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value capsulation

        public Action<T, T1> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Action<T, T1>);

        #endregion Value capsulation

        #region Invoke and set

        /// <summary>
        /// Null is swapped in first, so of concurrent callers at most one runs the delegate with
        /// its own arguments, and only that caller gets true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2)
        {
            var tmp = Set(null);
            tmp?.Invoke(arg1, arg2);
            return tmp != null;
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> Set(Action<T, T1> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Action<T, T1>);
        }

        /// <summary>
        /// Reference comparison against challenge, as in AtomicDelegate.CompareSet.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> CompareSet(Action<T, T1> value, Action<T, T1> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Action<T, T1>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Action<T, T1>(AtomicAction<T, T1> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{ typeof(T) }, { typeof(T1) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    /// <summary>
    /// Three-argument form with the same members and the same rules as the two-argument class.
    /// </summary>
    public class AtomicAction<T, T1, T2> : IAtomic<Action<T, T1, T2>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1, T2> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b, T2 c)
        {
            Value?.Invoke(a, b, c);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value capsulation

        public Action<T, T1, T2> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Action<T, T1, T2>);

        #endregion Value capsulation

        #region Invoke and set

        /// <summary>
        /// Takes the delegate out before running it, so it runs at most once per Set even under
        /// concurrent calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2, T2 arg3)
        {
            var tmp = Set(null);
            tmp?.Invoke(arg1, arg2, arg3);
            return tmp != null;
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> Set(Action<T, T1, T2> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Action<T, T1, T2>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> CompareSet(Action<T, T1, T2> value, Action<T, T1, T2> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Action<T, T1, T2>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Action<T, T1, T2>(AtomicAction<T, T1, T2> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{ typeof(T) }, { typeof(T1) }, { typeof(T2) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    /// <summary>
    /// Four-argument form with the same members and the same rules as the two-argument class.
    /// </summary>
    public class AtomicAction<T, T1, T2, T3> : IAtomic<Action<T, T1, T2, T3>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T, T1, T2, T3> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a, T1 b, T2 c, T3 d)
        {
            Value?.Invoke(a, b, c, d);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value capsulation

        public Action<T, T1, T2, T3> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Action<T, T1, T2, T3>);

        #endregion Value capsulation

        #region Invoke and set

        /// <summary>
        /// Takes the delegate out before running it; the result is false when the slot was already
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1, T1 arg2, T2 arg3, T3 arg4)
        {
            var tmp = Set(null);
            tmp?.Invoke(arg1, arg2, arg3, arg4);
            return tmp != null;
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> Set(Action<T, T1, T2, T3> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Action<T, T1, T2, T3>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> CompareSet(Action<T, T1, T2, T3> value, Action<T, T1, T2, T3> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Action<T, T1, T2, T3>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T, T1, T2, T3> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Action<T, T1, T2, T3>(AtomicAction<T, T1, T2, T3> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicAction<{ typeof(T) }, { typeof(T1) }, { typeof(T2) }, { typeof(T3) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    #endregion AtomicAction
}
