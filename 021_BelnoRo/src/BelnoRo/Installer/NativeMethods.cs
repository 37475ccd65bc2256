using System;
using System.Runtime.InteropServices;

namespace BelnoRo.Installer
{
    /// <summary>
    /// P/Invoke declarations to hide the installer's console window.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
        internal static extern IntPtr GetConsoleWindow();
    }

    /// <summary>
    /// The nCmdShow values of ShowWindow.
    /// </summary>
    internal enum ShowWindowEnum
    {
        Hide = 0
    }
}
