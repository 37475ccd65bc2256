/*
 * Runs a background thread in batch latency mode that forces a blocking garbage collection about
 * every 10 ms. At application exit the handler releases a semaphore and waits for the thread to
 * end.
 */
using System;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Windows
{
    internal static class GarbageCollector
    {
        public static void Initialize()
        {
            Application.ApplicationExit += Application_ApplicationExit;
            _thread = Utils.StartGlobalThread(Run, "Garbage Collector", true, ApartmentState.MTA);
        }

        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            Exit.Release();
            _thread.Join();
        }

        private static void Run()
        {
            GCSettings.LatencyMode = GCLatencyMode.Batch;
            // Wait(10) serves both as the pause between collections and as the check for the exit
            // signal.
            while (!Exit.Wait(10)) {
                GC.Collect(5, GCCollectionMode.Forced, blocking: true);
            }
        }
        
        private static readonly SemaphoreSlim Exit = new SemaphoreSlim(0, 1);

        private static Thread _thread;
    }
}
