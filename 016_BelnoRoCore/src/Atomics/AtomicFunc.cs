/*
 * Holds one Func delegate in a slot that threads can read, replace, compare-and-swap or
 * take-and-run, in four classes for zero to three arguments, with the result type as the last type
 * parameter T as in Func. The delegate lives in an object field written only by
 * Interlocked.Exchange or CompareExchange and read by Volatile.Read, each access passed as a
 * lambda to CpuAbstraction.BusSync. Invoke and InvokeAndClear return the delegate's result, or
 * default(T) when the slot is empty, so a zero or null result alone does not show whether anything
 * ran. Set, CompareSet and Reset return the replaced delegate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    /// <summary>
    /// Parameterless form; the three classes below repeat its members for one to three arguments.
    /// </summary>
    public class AtomicFunc<T> : IAtomic<Func<T>>
    {
        #region Atomic data u. access

        /// <summary>
        /// Typed as object for the ref object overloads of Interlocked and Volatile. Only the
        /// constructor, Set and CompareSet write it, so the as cast on each read yields the stored
        /// Func&lt;T&gt; or null.
        /// </summary>
        private object _value;

        #endregion Atomic data u. access

        #region Init

        /// <summary>
        /// Starts with an empty slot, so Invoke and InvokeAndClear return default(T) until a
        /// delegate is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc() : this(null)
        { }

        /// <summary>
        /// The initial delegate is stored through the same Interlocked.Exchange path as Set; the
        /// replaced null is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc(Func<T> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        /// <summary>
        /// Value is read once, so the delegate that was checked is the one that runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Invoke()
        {
            var tmp = Value;
            if (tmp != null)
                return tmp();

            // Empty slot: no delegate runs and the caller gets default(T), e.g. 0 for int or null
            // for a reference type.
            return default(T);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value access

        /// <summary>
        /// A snapshot that another thread may replace right after the read; keep it in a local when
        /// it is needed more than once.
        /// </summary>
        public Func<T> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Func<T>);

        /// <summary>
        /// Makes its own read of Value, so the slot can change between a HasValue check and a later
        /// Invoke; to act on one delegate, read Value once into a local.
        /// </summary>
        public bool HasValue => Value != null;

        #endregion Value access

        #region Invoke and set

        /// <summary>
        /// Takes the delegate out with Set(null) before running it, so of concurrent callers only
        /// the one that got it runs it and receives its result; the others get default(T). Example
        /// with an int result: the slot holds () =&gt; 5; the first call returns 5 and empties the
        /// slot, the second returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T InvokeAndClear()
        {
            var tmp = Set(null);
            if (tmp != null)
                return tmp();

            return default(T);
        }

        #endregion Invoke and set

        #region Value swap

        /// <summary>
        /// Returns the delegate that was replaced, or null if the slot was empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T> Set(Func<T> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Func<T>);
        }

        /// <summary>
        /// Stores value only when the slot holds the same reference as challenge, since Interlocked
        /// compares references and not delegate equality; it returns the previous content in either
        /// case. Success means the result is reference-equal to challenge.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T> CompareSet(Func<T> value, Func<T> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Func<T>);
        }

        /// <summary>
        /// Same as Set(null): empties the slot and returns what it held.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        /// <summary>
        /// Reads Value, so the result is a snapshot; converting a null AtomicFunc&lt;T&gt; throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator Func<T>(AtomicFunc<T> value)
        {
            return value.Value;
        }

        /// <summary>
        /// The hash code tells instances apart; an empty slot prints null.
        /// </summary>
        public override string ToString()
        {
            return $"AtomicFunc<{ typeof(T) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    /// <summary>
    /// One-argument form: T1 is the argument and T, last, the result, as in Func&lt;T1, T&gt;.
    /// </summary>
    public class AtomicFunc<T1, T> : IAtomic<Func<T1, T>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc(Func<T1, T> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Invoke(T1 a1)
        {
            // Value is read once, so the checked delegate is the one called.
            var tmp = Value;
            if (tmp != null)
                return tmp(a1);

            // Empty slot: a1 is ignored and default(T) is returned.
            return default(T);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value access

        public Func<T1, T> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Func<T1, T>);

        public bool HasValue => Value != null;

        #endregion Value access

        #region Invoke and set

        /// <summary>
        /// Taken out before the call, so at most one concurrent caller runs it; the others get
        /// default(T).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T InvokeAndClear(T1 a1)
        {
            var tmp = Set(null);
            if (tmp != null)
                return tmp(a1);

            return default(T);
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T> Set(Func<T1, T> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Func<T1, T>);
        }

        /// <summary>
        /// Reference comparison against challenge, as in AtomicFunc&lt;T&gt;.CompareSet.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T> CompareSet(Func<T1, T> value, Func<T1, T> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Func<T1, T>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Func<T1, T>(AtomicFunc<T1, T> value)
        {
            return value.Value;
        }


        public override string ToString()
        {
            return $"AtomicFunc<{ typeof(T1) }, { typeof(T) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    /// <summary>
    /// Two-argument form with the same members and the same empty-slot and take-and-run rules.
    /// </summary>
    public class AtomicFunc<T1, T2, T> : IAtomic<Func<T1, T2, T>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc(Func<T1, T2, T> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Invoke(T1 a1, T2 a2)
        {
            // Value is read once, so the checked delegate is the one called.
            var tmp = Value;
            if (tmp != null)
                return tmp(a1, a2);

            return default(T);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value access

        public Func<T1, T2, T> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Func<T1, T2, T>);

        public bool HasValue => Value != null;

        #endregion Value access

        #region Invoke and set

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T InvokeAndClear(T1 a1, T2 a2)
        {
            // Clearing happens before the call, so a throwing delegate still leaves the slot
            // empty.
            var tmp = Set(null);
            if (tmp != null)
                return tmp(a1, a2);

            return default(T);
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T> Set(Func<T1, T2, T> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Func<T1, T2, T>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T> CompareSet(Func<T1, T2, T> value, Func<T1, T2, T> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Func<T1, T2, T>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Func<T1, T2, T>(AtomicFunc<T1, T2, T> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicFunc<{ typeof(T1) }, { typeof(T2) }, { typeof(T) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }

    /// <summary>
    /// Three-argument form with the same members and the same empty-slot and take-and-run rules.
    /// </summary>
    public class AtomicFunc<T1, T2, T3, T> : IAtomic<Func<T1, T2, T3, T>>
    {
        #region Atomic data u. access

        private object _value;

        #endregion Atomic data u. access

        #region Init

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc() : this(null)
        { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFunc(Func<T1, T2, T3, T> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }

        #region Delegate invocation

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Invoke(T1 a1, T2 a2, T3 a3)
        {
            // Value is read once, so the checked delegate is the one called.
            var tmp = Value;
            if (tmp != null)
                return tmp(a1, a2, a3);

            return default(T);
        }

        #endregion Delegate invocation

        #endregion Init

        #region Value access

        public Func<T1, T2, T3, T> Value => CpuAbstraction.BusSync(this, () => Volatile.Read(ref _value) as Func<T1, T2, T3, T>);

        public bool HasValue => Value != null;

        #endregion Value access

        #region Invoke and set

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T InvokeAndClear(T1 a1, T2 a2, T3 a3)
        {
            // Taken out before the call; an empty slot returns default(T) without using a1 to a3.
            var tmp = Set(null);
            if (tmp != null)
                return tmp(a1, a2, a3);

            return default(T);
        }

        #endregion Invoke and set

        #region Value swap

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T3, T> Set(Func<T1, T2, T3, T> value)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value) as Func<T1, T2, T3, T>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T3, T> CompareSet(Func<T1, T2, T3, T> value, Func<T1, T2, T3, T> challenge)
        {
            return CpuAbstraction.BusSync(this, () => Interlocked.CompareExchange(ref _value, value, challenge) as Func<T1, T2, T3, T>);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Func<T1, T2, T3, T> Reset()
        {
            return Set(null);
        }

        #endregion Value swap

        public static implicit operator Func<T1, T2, T3, T>(AtomicFunc<T1, T2, T3, T> value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return $"AtomicFunc<{ typeof(T1) }, { typeof(T2) }, { typeof(T3) }, { typeof(T) }> ({ GetHashCode() }): { Value?.ToString() ?? "null" }";
        }
    }
}
