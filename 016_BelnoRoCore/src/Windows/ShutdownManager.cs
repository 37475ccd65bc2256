/*
 * Prevents Windows from shutting down while the application is busy, on Vista and later. A polling
 * thread checks every 5 seconds whether a device channel is active or any object is marked busy.
 * On each change it creates or destroys a shutdown block reason for the main window, invoking on
 * that window's thread when needed. MustBlockMessage lets the window procedure swallow end-session
 * messages while a channel is active. Stopping clears the running flag, and the thread exits after
 * its current sleep, removing any block it holds.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Windows
{
    public static class ShutdownManager
    {
        public static readonly Version WindowsXP = new Version(5, 1);
        public static readonly Version WindowsVista = new Version(6, 0);
        const int KEEP_ALIVE_TRIGGER_INTERVAL = 5000;

        private const int WM_QUERYENDSESSION = 0x0011;
        private const int WM_ENDSESSION = 0x0016;

        public static void StartShutdownBlocking(IntPtr mainWindowHandle)
        {
            // The block-reason functions require Vista, so nothing is started on older systems.
            if (Environment.OSVersion.Version < WindowsVista)
            {
                return;
            }
            _mainWindowHandle = mainWindowHandle;
            _running.Set(true);
            _thread = Utils.StartGlobalThread(ShutdownBlockerThread, "Shutdown Blocker Thread", false, ApartmentState.STA);
        }

        public static void StopShutdownBlocking()
        {
            // The thread notices on its next pass, up to 5 seconds later, and its finally block
            // releases any block it holds.
            _running.Reset();
        }

        public static bool MustBlockMessage(ref Message message)
        {
            var isShutdown = (message.Msg == WM_QUERYENDSESSION) || (message.Msg == WM_ENDSESSION);
            // Only an active device channel blocks these messages. Objects marked busy only affect
            // the block reason.
            return isShutdown && DeviceManager.HasActiveChannel;
        }

        public static void MarkBusy(object obj)
        {
            // Entries are keyed by the object itself. Marking the same object twice counts once,
            // and a single MarkFinished clears it.
            _shutdownPreventers.TryAdd(obj, true);
        }

        public static void MarkFinished(object obj)
        {
            bool value;
            _shutdownPreventers.TryRemove(obj, out value);
        }

        private static void ShutdownBlockerThread()
        {
            var inBlock = false;
            Logger.Debug(Source.Global, "Starting system shutdown block thread");
            try
            {
                while (_running)
                {
                    var mustBlock = DeviceManager.HasActiveChannel;
                    mustBlock |= !_shutdownPreventers.IsEmpty;

                    // The API is called only on transitions, for example when the first busy
                    // object appears, not on every 5 second pass.
                    if (mustBlock != inBlock)
                    {
                        // opposite because there is an if before
                        inBlock = !inBlock;
                        var block = inBlock;
                        var success = InvokeOnWindowThread(() => block ? NativeMethods.ShutdownBlockReasonCreate(_mainWindowHandle, "Windows can't shutdown when the test battery analyzer application is busy with a measurement") : NativeMethods.ShutdownBlockReasonDestroy(_mainWindowHandle));
                        Logger.Debug(Source.Global, "ShutdownManager has {0} blocking windows shutdowns (success: {1})", inBlock ? "started" : "stopped", success);
                    }
                    Thread.Sleep(KEEP_ALIVE_TRIGGER_INTERVAL);
                }
            }
            catch (ThreadAbortException ex)
            {
                Logger.Log(Source.Global, ex);
            }
            catch (ThreadStateException ex)
            {
                Logger.Log(Source.Global, ex);
            }
            finally
            {
                if (inBlock)
                {
                    // Ensures no block is left behind when the loop ends or the thread is aborted.
                    InvokeOnWindowThread(() => NativeMethods.ShutdownBlockReasonDestroy(_mainWindowHandle));
                }
                Logger.Debug(Source.Global, "Stopped the system shutdown block thread");
            }
        }

        private static bool InvokeOnWindowThread(Func<bool> call)
        {
            // Calls directly when the handle has no managed control, the control is disposed, or
            // this already is its thread.
            var control = Control.FromHandle(_mainWindowHandle);
            if (control != null && !control.IsDisposed && control.InvokeRequired)
            {
                return (bool)control.Invoke(call);
            }
            return call();
        }

        /// <summary>
        /// Inside ShutdownManager this nested class hides the outer NativeMethods, so NativeMethods
        /// here means only these two imports.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool ShutdownBlockReasonCreate(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)]string reason);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool ShutdownBlockReasonDestroy(IntPtr hwnd);
        }

        private static readonly ConcurrentDictionary<object, bool> _shutdownPreventers = new ConcurrentDictionary<object, bool>();
        private static IntPtr _mainWindowHandle = IntPtr.Zero;
        private static Thread _thread;
        private static AtomicBool _running = new AtomicBool();
    }
}
