/*
 * Keeps one stack of reusable objects per type and hands objects out and takes them back. New pops
 * from or grows the type's stack and then calls IntNew. Delete calls IntDelete and pushes the
 * object back, and it only works once a stack exists for the object's runtime type. Swap and
 * ClearList exchange or drop IPoolable objects through Take and Release. A thread started in the
 * static constructor trims every stack every ten seconds until application exit signals the
 * semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core
{
    public static class ObjectPool
    {
        const int GCPoolIntervalMilliseconds = 10000;

        private static readonly ConcurrentDictionary<Type, ObjectStack> Pools;
        private static readonly SemaphoreSlim Semaphore;
        private static readonly Thread Thread;

        static ObjectPool()
        {
            Pools = new ConcurrentDictionary<Type, ObjectStack>();
            Application.ApplicationExit += Application_ApplicationExit;
            // Starts at zero with a maximum of one, so the trimming loop's Wait only succeeds
            // after the exit handler releases it.
            Semaphore = new SemaphoreSlim(0, 1);
            Thread = Utils.StartGlobalThread(ObjectPoolGc, "Memory Pool Garbage-Collector", true, ApartmentState.MTA);
        }
        
        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            Semaphore.Release();
            // Join holds up exit until any running trim pass finishes and the loop sees the
            // signal.
            Thread.Join();
        }

        /// <summary>
        /// Two threads missing the same type at once can both create a stack; the one whose TryAdd
        /// loses uses the stored stack.
        /// </summary>
        private static ObjectStack getStack(Type type)
        {
            ObjectStack pool;
            if (Pools.TryGetValue(type, out pool))
                return pool;

            pool = new ObjectStack(type);
            if (!Pools.TryAdd(type, pool))
                pool = Pools[type];

            return pool;
        }

        #region New
        public static T New<T>() where T : APoolable, new()
        {
            ObjectStack pool = getStack(typeof(T));
            // On an empty stack Pop constructs a new T and counts it in the stack's total.
            T obj = pool.Pop<T>();

            obj.IntNew();
            return obj;
        }
        #endregion
        #region Add / Delete
        /// <summary>
        /// Adds an object to the Pool. This method should be used for object produced managed by another pool structure
        /// </summary>
        /// <param name="obj">Item to be added to the Pool</param>
        public static void Add<T>(T obj) where T : APoolable
        {
            if (obj == null) return;

            ObjectStack pool = getStack(typeof(T));
            pool.Add(obj);
        }

        internal static void Delete(APoolable obj)
        {
            ObjectStack pool;
            // Stacks are keyed by runtime type, and a type with no stack yet means the object
            // never went through New or Add.
            if (!Pools.TryGetValue(obj.GetType(), out pool))
                throw new Exception("ObjectPool.Delete can not be called for object which is not created using ObjectPool.New");

            // IntDelete completes before Push, so it has finished before another thread can pop
            // the object.
            obj.IntDelete();
            pool.Push(obj);
        }
        #endregion
        #region Swap
        /// <summary>
        /// Replaces the old object for the new one, checking for concurrent execution and releasing the old one
        /// </summary>
        /// <param name="oldObject">The object that will be replaced and released</param>
        /// <param name="newObject">The new object</param>
        public static void Swap<T>(ref T oldObject, T newObject) where T : class, IPoolable, new()
        {
            // With a single physical CPU the lock is skipped; the exchange itself is still atomic.
            if (CpuAbstraction.NumberOfPhysicalCpus > 1)
            {
                lock (SwapLock)
                {
                    // Take on the new value comes before Release on the old, so swapping an object
                    // for itself takes it before releasing it.
                    newObject?.Take();
                    var old = Interlocked.Exchange(ref oldObject, newObject);
                    old?.Release();
                }
            }
            else
            {
                newObject?.Take();
                var old = Interlocked.Exchange(ref oldObject, newObject);
                old?.Release();
            }
        }
        private static readonly AtomicBool SwapLock = new AtomicBool();

        public static void Swap<T>(AtomicObject<T> oldObject, T newObject) where T: class, IPoolable, new()
        {
            newObject?.Take();
            var old = oldObject.Set(newObject);
            old?.Release();
        }

        public static void ClearList<T>(List<T> list) where T : class, IPoolable
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));            

            // The list is copied and cleared first, so it is already empty while Release runs on
            // each element.
            T[] objList = list.ToArray();
            list.Clear();
            foreach(T obj in objList)
                obj.Release();            
        }
        #endregion
        #region Memory Garbage Collect
        private static void ObjectPoolGc()
        {
            try
            {
                // Wait times out after ten seconds and returns false, which triggers a trim pass;
                // the exit handler's Release makes it return true and ends the loop.
                while (!Semaphore.Wait(GCPoolIntervalMilliseconds))
                {
                    // Enumerating the ConcurrentDictionary tolerates stacks added by other threads
                    // during the pass.
                    foreach(var pool in Pools.Values)
                        pool.CollectGarbage();
                }
            }
            catch (ThreadAbortException tae) { Logger.Log(Source.ObjectPool, tae); }
            catch (ThreadStateException tse) { Logger.Log(Source.ObjectPool, tse); }
        }
        #endregion
    }
}
