/*
 * Detects a second running instance with a global named semaphore keyed by the assembly GUID. A
 * second instance can ask the first one to come forward. Start reports whether this process
 * created the semaphore, and if not, it can broadcast a registered message. The first instance
 * recognises that message through IsShowWindowBroadcast. Stop releases and disposes the semaphore,
 * ignoring errors.
 */
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.Core.Windows
{
    public static class SingleInstance
    {
        public static bool Start(bool showFirstInstance)
        {
            bool result;
            // result is true only when this call created the semaphore. The Global prefix makes
            // the name visible across user sessions.
            _semaphore = new Semaphore(1, 1, Utils.Format("Global\\BatteryAnalyser-{0}", Utils.GetAssemblyGuid()), out result);
            if (!result && showFirstInstance)
            {
                ShowFirstInstance();
            }
            return result;
        }

        public static void ShowFirstInstance()
        {
            // Posted to all top-level windows, but only a window whose procedure checks
            // IsShowWindowBroadcast reacts to it.
            NativeMethods.PostMessage((System.IntPtr)NativeMethods.HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        public static bool IsShowWindowBroadcast(ref Message m)
        {
            return m.Msg == WM_SHOWFIRSTINSTANCE;
        }

        public static void Stop()
        {
            try
            {
                if (_semaphore != null)
                {
                    try
                    {
                        _semaphore.Release();
                    }
                    catch (System.Exception)
                    {
                    }
                    _semaphore.Dispose();
                }

                _semaphore = null;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Every instance registers the same formatted name, so all of them get the same message
        /// id.
        /// </summary>
        private static readonly int WM_SHOWFIRSTINSTANCE = NativeMethods.RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|{0}", Utils.GetAssemblyGuid());

        private static Semaphore _semaphore;
    }
}
