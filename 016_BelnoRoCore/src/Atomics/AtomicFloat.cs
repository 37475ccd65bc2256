/*
 * Holds a float that threads can update atomically, using the float overloads of
 * Interlocked.Exchange and CompareExchange directly on the field. Set and Reset swap the value and
 * return the old one. Add, Subtract, Increment and Decrement go through one compare-and-swap retry
 * loop and return the value they wrote. The ++ and -- operators change the instance in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    public class AtomicFloat : IAtomic<float>
    {
        /// <summary>
        /// Unlike the double and byte wrappers, the field keeps its own type, because Interlocked
        /// provides float overloads of Exchange and CompareExchange.
        /// </summary>
        private float _value;
        #region public constructors
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFloat() : this(0)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public AtomicFloat(float value)
        {
            Thread.VolatileWrite(ref _value, value);
        }
        #endregion
        #region public property Value
        public float Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => CpuAbstraction.BusSync(this, () => Thread.VolatileRead(ref _value));
        }
        #endregion

        #region public methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Add(float value) => AtomicAction(cur => cur + value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Subtract(float value) => AtomicAction(cur => cur - value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Decrement() => Subtract(1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Increment() => Add(1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Reset() => this.Set(0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Set(float val) => CpuAbstraction.BusSync(this, () => Interlocked.Exchange(ref _value, val));
        #region private methods
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private float AtomicAction(Func<float, float> func)
        {
            // Optimistic update: func is applied to a snapshot, then the result is stored only if
            // the field still holds that snapshot. A concurrent change makes CompareExchange
            // return something else and the loop recomputes, so func may run more than once.
            return CpuAbstraction.BusSync(this, () => {
                float localVal;
                float newCur;
                do
                {
                    localVal = this._value;
                    newCur = func(localVal);
                } while (!localVal.Equals(Interlocked.CompareExchange(ref this._value, newCur, localVal)));
                return newCur;
            });
        }
        #endregion

        #region operator
        /// <summary>
        /// Both operators mutate and return the same reference, so the object that 'f++' yields
        /// already holds the incremented value.
        /// </summary>
        public static AtomicFloat operator --(AtomicFloat obj)
        {
            obj.Decrement();
            return obj;
        }

        public static AtomicFloat operator ++(AtomicFloat obj)
        {
            obj.Increment();
            return obj;
        }

        public static implicit operator float(AtomicFloat value) => value.Value;
        #endregion
        #endregion

        #region ToString()
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => $"{nameof(AtomicFloat)} ({GetHashCode()}): {Value}";
        #endregion
    }
}
