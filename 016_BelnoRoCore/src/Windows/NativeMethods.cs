/*
 * Win32 interop for power state, window messages, window activation and redraw suppression, plus
 * small helpers built on them. The Show helpers change a window's show state and then bring it to
 * the foreground. The formatting overload of RegisterWindowMessage builds the name before
 * registering it. SuspendDrawing and ResumeDrawing switch WM_SETREDRAW off and on, and
 * ResumeDrawing also repaints the control. Both ignore any exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelnoRo.Core.Windows
{
    public static class NativeMethods
    {
        // ES_CONTINUOUS is required for all reactions, so just always keep it on
        public const uint ES_CONTINUOUS = 0x80000000;

        public const uint ES_SYSTEM_REQUIRED = 0x00000001;

        public const uint ES_AWAYMODE_REQUIRED = 0x00000040;

        /// <summary>
        /// Posting to this handle delivers the message to all top-level windows.
        /// </summary>
        internal const int HWND_BROADCAST = 0xffff;

        internal const int SW_SHOWNORMAL = 1;

        internal const int SW_SHOW = 5;

        internal const int SW_RESTORE = 9;

        private const int WM_SETREDRAW = 0x0b;

        /// <summary>
        /// Returns the previous execution state, or 0 when the call fails.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        internal static extern uint SetThreadExecutionState(uint esFlags);

        [DllImport("user32", CharSet = CharSet.Unicode, EntryPoint = "RegisterWindowMessage")]
        internal static extern int RegisterWindowMessage([MarshalAs(UnmanagedType.LPWStr)] string message);

        [DllImport("user32", EntryPoint = "PostMessage")]
        internal static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        internal static extern bool ShowWindowAsync(System.IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr handle, uint message, IntPtr wparam, IntPtr lparam);

        internal static int RegisterWindowMessage(string format, params object[] args)
        {
            string msg = Utils.Format(format, args);
            // Windows returns the same id for the same string in every process, so separate
            // instances can agree on one message.
            return NativeMethods.RegisterWindowMessage(msg);
        }

        public static void ShowToFront(IntPtr window)
        {
            ShowWindow(window, SW_SHOW);
            SetForegroundWindow(window);
        }

        public static void ShowNormal(System.IntPtr window)
        {
            ShowWindow(window, SW_SHOWNORMAL);
            SetForegroundWindow(window);
        }

        public static void ShowRestore(IntPtr window)
        {
            // The async variant returns without waiting for the target window's thread to carry
            // out the restore.
            ShowWindowAsync(window, SW_RESTORE);
            SetForegroundWindow(window);
        }

        public static void ShowForeground(IntPtr window)
        {
            SetForegroundWindow(window);
        }

        /// <summary>
        /// A non-zero wParam for WM_SETREDRAW turns redrawing back on.
        /// </summary>
        private static readonly IntPtr TRUE = new IntPtr(1);

        public static void SuspendDrawing(Control parent)
        {
            try
            {
                // A wParam of zero stops the control from redrawing until ResumeDrawing is called.
                SendMessage(parent.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }
            catch (System.Exception)
            {
                // We mostly don't care about this method failing
            }
        }

        public static void ResumeDrawing(Control parent)
        {
            try
            {
                SendMessage(parent.Handle, WM_SETREDRAW, TRUE, IntPtr.Zero);
                // Refresh repaints the control, because changes made while redraw was off were not
                // drawn.
                parent.Refresh();
            }
            catch (System.Exception)
            {
                // We mostly don't care about this method failing
            }
        }
    }
}
