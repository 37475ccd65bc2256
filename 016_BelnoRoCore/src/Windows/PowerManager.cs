/*
 * Keeps Windows from sleeping while the application asks for it. The static constructor starts a
 * dedicated thread that calls SetThreadExecutionState with the current flags every 30 seconds. It
 * also calls it right away whenever KeepComputerAlive releases the semaphore. The flags sit in an
 * atomic, so callers and the thread share them without a lock. On application exit the running
 * flag is cleared, the semaphore is released and the thread is joined.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Windows
{
    internal static class PowerManager
    {
        static PowerManager()
        {
            Application.ApplicationExit += Application_ApplicationExit;

            _running.Set(true);
            Semaphore = new SemaphoreSlim(0, 1);
            // Execution state is tracked per thread, so every call is made from this one thread.
            Thread = Utils.StartGlobalThread(PowerManagerThread, "Prevent Windows Sleep/Shutdown Thread", false, ApartmentState.STA);
        }

        private static void Application_ApplicationExit(object sender, EventArgs args)
        {
            _running.Set(false);
            Semaphore.Release();
            Thread.Join();
        }

        internal static void KeepComputerAlive(bool enabled)
        {
            try
            {
                if (enabled)
                {
                    Logger.Debug(Source.Global, "Blocking windows power safe features");
                    // Adds the system-required and away-mode bits to the continuous bit. Disabling
                    // keeps only the continuous bit, which withdraws the earlier request.
                    _flags.Set(NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED | NativeMethods.ES_AWAYMODE_REQUIRED);
                }
                else
                {
                    Logger.Debug(Source.Global, "Resume original windows power safe features");
                    _flags.Set(NativeMethods.ES_CONTINUOUS);
                }
                // Wakes the thread so the new flags apply at once. The semaphore's maximum is 1,
                // so a release before the thread has taken the previous one throws
                // SemaphoreFullException. In that case the new flags are still applied on the next
                // pass.
                Semaphore.Release();
            }
            catch (SemaphoreFullException)
            {
                // This happens is the thread died somehow
            }
        }

        private static void PowerManagerThread()
        {
            Logger.Debug(Source.Global, "Starting system keep alive thread");
            try
            {
                // The call runs on every 30 s timeout and on every wake while still running. The
                // loop ends only when a wake finds _running already cleared by the exit handler.
                while (!Semaphore.Wait(KEEP_ALIVE_TRIGGER_INTERVAL) || _running)
                {
                    NativeMethods.SetThreadExecutionState(_flags);
                }
            }
            catch (ThreadAbortException ex) {
                Logger.Log(Source.Global, ex);
            }
            catch (ThreadStateException ex) {
                Logger.Log(Source.Global, ex);
            }
            Logger.Debug(Source.Global, "Stopped the system keep alive thread");
        }

        const int KEEP_ALIVE_TRIGGER_INTERVAL = 30000;

        private static readonly Thread Thread;
        private static readonly SemaphoreSlim Semaphore;
        private static readonly AtomicBool _running = new AtomicBool(false);
        private static readonly AtomicUInt _flags = new AtomicUInt(NativeMethods.ES_CONTINUOUS);
    }
}
