/*
 * Holds the idle instances of one pooled type plus a count of every instance the pool knows about,
 * so Used is that total minus the idle count. Pop reuses an idle instance or creates and counts a
 * new one, and Push returns one. CollectGarbage, called periodically by ObjectPool, drops part of
 * the idle stack and lowers the total to match.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using BelnoRo.Core.Data;
using BelnoRo.Core.Atomics;
using System;

namespace BelnoRo.Core
{
    internal sealed class ObjectStack
    {
        const int PoolMinimumThreshold = 100;
        const int PoolThresholdPercentage = 25;
        const int PoolThresholdMaximumHead = 250;
        const int PoolThresholdMaximumHeadLeave = 200;

        private readonly ConcurrentStack<APoolable> _pool;
        private readonly Type _poolType;
        private readonly AtomicInt _totalItems = new AtomicInt();

        internal ObjectStack(Type type)
        {
            _pool = new ConcurrentStack<APoolable>();
            _poolType = type;
        }
        
        internal int Available { get { return _pool.Count; } }
        internal int Total { get { return (int)_totalItems; } }
        internal int Used { get { return (int)_totalItems - _pool.Count; } }
        internal Type PoolType { get { return _poolType; } }
        internal String PoolName { get { return _poolType.ToString(); } }

        internal void Add(APoolable obj)
        {
            if (obj == null)
                return;

            _totalItems.Increment();
            obj.Added();
        }

        internal T Pop<T>() where T : APoolable, new()
        {
            APoolable obj;

            if (_pool.TryPop(out obj))
                return obj as T;

            _totalItems.Increment();
            return new T();
        }

        internal void Push(APoolable obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj", "Items added to a Pool cannot be null");
            
            _pool.Push(obj);

            // The check runs after the push, so an object pushed beyond the total is already on
            // the stack when the exception is thrown.
            if (_pool.Count > (int)_totalItems)
                throw new InvalidOperationException("Pool has a higher count than the total stack size");
        }

        internal void Clear()
        {
            _totalItems.Subtract(_pool.Count);
            _pool.Clear();
        }

        internal void CollectGarbage()
        {
            int objectsToTrash = CalculateObjectsToTrash();

            // Even when a trim count is computed, stacks with 100 or fewer idle objects are left
            // alone.
            if (objectsToTrash <= 0 || Available <= PoolMinimumThreshold)
                return;

            var objects = new APoolable[objectsToTrash];
            int actuallyPopped = _pool.TryPopRange(objects, 0, objectsToTrash);

            _totalItems.Subtract(actuallyPopped);
        }

        /// <summary>
        /// Example: 300 idle trims 100, leaving 200. Otherwise a trim happens only when idle
        /// exceeds 25% of the total: 200 idle of 400 is 50%, so 150 go; 120 idle of 1000 is 12%, so
        /// none.
        /// </summary>
        private int CalculateObjectsToTrash()
        {
            if (Available > PoolThresholdMaximumHead)
                return Available - PoolThresholdMaximumHeadLeave;

            if ((int)_totalItems <= 0)
                return 0;

            // PoolMinimumThreshold serves here as the 100 of a percentage, and integer division
            // rounds down.
            if (Available * PoolMinimumThreshold / (int)_totalItems > PoolThresholdPercentage)
                return (int)(Available * 0.75);

            return 0;
        }
    }
}
