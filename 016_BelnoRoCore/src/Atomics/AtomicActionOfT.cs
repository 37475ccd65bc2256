/*
 * Holds one Action<T> that threads can swap, compare-and-swap, clear and invoke without locks. The
 * delegate is kept in an object field so that the Interlocked object-reference overloads can be
 * used. Reads and writes are passed to CpuAbstraction.BusSync together with this instance. Set,
 * CompareSet and Reset return the delegate that was stored before the call. InvokeAndClear builds
 * on Set so that a stored delegate is taken out and run by at most one caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicAction<T> : IAtomic<Action<T>>
    {
        /// <summary>
        /// Typed as object, not Action&lt;T&gt;, so that Interlocked.Exchange and CompareExchange
        /// accept it by reference; every read casts back with 'as', which yields null when the
        /// field is empty.
        /// </summary>
        private object _value;
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction() : this(null)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicAction(Action<T> value)
        {
            CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Invoke(T a)
        {
            // Value is read once and the null-conditional uses that single snapshot, so a
            // concurrent Reset between the check and the call cannot cause a null invocation.
            this.Value?.Invoke(a);
        }
        #region public property Value
        [SuppressMessage("Minor Code Smell", "S2365:Properties should not make collection or array copies", Justification = "<Pending>")]
        [SuppressMessage("Globalization", "CA1819:Properties should not return arrays", Justification = "<Pending>")]
        public Action<T> Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => Thread.VolatileRead(ref _value) as Action<T>);
        }
        #endregion
        #region public method - InvokeAndClear
        /// <summary>
        /// Invokes the stored <see cref="Action"/> object if there is one there
        /// and then clears it. The underlying exchange is atomic.
        /// </summary>
        /// <returns><see langword="true" /> if an <see cref="Action"/> object existed
        /// and was invoked. <see langword="false" /> if there was nothing to do.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InvokeAndClear(T arg1)
        {
            // Clearing first and running second makes the swap decide ownership: when two threads
            // race, one receives the delegate and the other receives null and returns false.
            var action = Set(null);

            action?.Invoke(arg1);

            return action != null;
        }
        #endregion
        #region public method - Set

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> Set(Action<T> value)
        {
            return CpuAbstraction.BusSync(this, () => {
               // Exchange returns the reference that was there before, so callers get the replaced
               // delegate, or null if the field was empty.
               return Interlocked.Exchange(ref this._value, value) as Action<T>; 
            });
        }
        #endregion

        #region public method - CompareSet
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> CompareSet(Action<T> value, Action<T> challenge)
        {
            return CpuAbstraction.BusSync(this, () => {
                // Replaces the stored delegate only when it is the same reference as challenge.
                // The previous value is always returned, so the swap succeeded exactly when the
                // result is reference-equal to challenge.
                return Interlocked.CompareExchange(ref this._value, value, challenge) as Action<T>;
            });
        }
        #endregion

        #region public method - Reset
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Action<T> Reset() => Set(null);
        #endregion

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator Action<T>(AtomicAction<T> value) => value.Value;
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"AtomicAction<{typeof(T)}> ({GetHashCode()}): {(Value?.ToString() ?? "null")}";
        #endregion
    }
}
