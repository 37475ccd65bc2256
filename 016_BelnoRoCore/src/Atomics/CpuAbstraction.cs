using System;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BelnoRo.Core.Atomics
{
    /// <summary>
    /// Chooses between plain calls and locking depending on the processor count read once at type
    /// initialisation.
    /// </summary>
    public static class CpuAbstraction
    {
        public static readonly int NumberOfPhysicalCpus;
        private static readonly Lazy<object> InitLock;

        static CpuAbstraction()
        {
            // The lock object is only used inside this static constructor.
            InitLock = new Lazy<object>(() => new object(), LazyThreadSafetyMode.ExecutionAndPublication);

            lock (InitLock.Value)
            {
                var nr = 0;

                try
                {
                    using var win32Proc = new ManagementObjectSearcher("Select * from Win32_ComputerSystem");
                    // Sums NumberOfLogicalProcessors over every returned Win32_ComputerSystem instance;
                    // int.Parse throws if the property is missing or not numeric.
                    foreach (var item in win32Proc.Get())
                        nr += int.Parse(item["NumberOfLogicalProcessors"].ToString());
                }
                catch (NotImplementedException)
                {
                    // No WMI (Mono): the processor count of the runtime.
                    nr = Environment.ProcessorCount;
                }

                NumberOfPhysicalCpus = nr;
            }
        }

        /// <summary>
        /// Default machine independent MemoryBarrier.
        /// No operations will be skipped or re-ordered on
        /// either side of this memory barrier.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void MemoryBarrier()
        {
            // The barrier is skipped when one processor is counted, and also when the count came
            // back as zero.
            if (NumberOfPhysicalCpus > 1) Thread.MemoryBarrier();
        }

        /// <summary>
        /// This lock locks between CPU's, as well as threads.
        /// No lock is taken if there's only one CPU being used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T BusSync<T,TY>(this IAtomic<TY> atomicObj, Func<T> func)
        {
            // With exactly one processor the function runs without a lock; a count of zero still
            // takes the lock.
            if (NumberOfPhysicalCpus == 1)
                return func.Invoke();

            // Locks the atomic instance itself, so outside code locking the same instance contends
            // with these operations.
            lock (atomicObj)
                return func.Invoke();
        }
    }
}
