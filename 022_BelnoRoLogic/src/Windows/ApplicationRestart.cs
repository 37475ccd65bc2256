using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace BelnoRo.Logic.Windows
{
    /// <summary>
    /// Provides Windows Error Reporting API functionality for application restart registration.
    /// 
    /// Failing Win32 calls raise a Win32Exception.
    /// </summary>
    public static class ApplicationRestart
    {
        #region Constants

        /// <summary>
        /// Gets the windows Vista version number with wich the application
        /// restart is supported.
        /// </summary>
        private const int WindowsVista = 6;

        /// <summary>
        /// Gets the DateTime the program was started.
        /// </summary>
        private static readonly DateTime StartTime = DateTime.UtcNow;

        /// <summary>
        /// Gets the Ticks that need to pass before a restart is supported
        /// </summary>
        private static readonly long TicksRestartPossible = TimeSpan.FromSeconds(60).Ticks;

        /// <summary>
        /// Restart registration exists on Windows from Vista on. Another host (Mono on Linux)
        /// reports its kernel version here, so the platform is checked first.
        /// </summary>
        private static bool IsRestartSupported => Environment.OSVersion.Platform == PlatformID.Win32NT &&
                                                  Environment.OSVersion.Version.Major >= WindowsVista;

        #endregion Constants

        #region Methods

        /// <summary>
        /// Tries to register for an Application Restart with the given command line arguments
        /// and sets the error mode to use with unhandled exceptions.
        /// </summary>
        /// <param name="restartArguments">
        /// Command Line string excluding path to executable and without restart identifier:
        /// "Argument1 Argument2 Argument3"
        /// </param>
        /// <param name="mode">Unhandled Exception Mode</param>
        public static void TryRegisterApplicationRestart(string restartArguments, UnhandledExceptionMode mode)
        {
            // Older Windows versions return without registering and without changing the exception
            // mode.
            if (!IsRestartSupported)
            {
                // Restart only supported with Windows Vista and up.
                return;
            }

            // A null argument string is sent as empty.
            var result = NativeMethods.RegisterApplicationRestart(restartArguments ?? "", 0);
            // A failed registration throws here, so the unhandled exception mode is not set.
            CheckWin32Result(result);

            Application.SetUnhandledExceptionMode(mode);
        }

        /// <summary>
        /// Returns if the remaining session of windows will allow restart
        /// </summary>
        /// <returns></returns>
        public static bool WillRestart()
        {
            // Windows restarts a crashed process only after it has run 60 seconds, so before that
            // this reports false.
            if (DateTime.UtcNow.Subtract(StartTime).Ticks < TicksRestartPossible)
                return false;

            if (!IsRestartSupported)
                return false;

            return true;
        }

        /// <summary>
        /// Tries to unregister for an Application Restart and its Command Line.
        /// </summary>
        public static void TryUnRegisterApplicationRestart()
        {
            if (!IsRestartSupported)
            {
                // Restart only supported with Windows Vista and up.
                return;
            }

            var result = NativeMethods.UnregisterApplicationRestart();
            CheckWin32Result(result);
        }

        #endregion Methods

        #region Property Utils

        /// <summary>
        /// Checks the Win32 Error Code.
        /// </summary>
        /// <param name="result">Result of a Win32 Function</param>
        private static void CheckWin32Result(int result)
        {
            // These functions return an HRESULT; anything other than 0 is turned into a
            // Win32Exception.
            if (result != 0)
            {
                // Convert error code to Win32 exception.
                throw new Win32Exception(result);
            }
        }

        #endregion Property Utils

        #region Inner Types

        /// <summary>
        /// Native kernel32 methods.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetApplicationRestartSettings(
                IntPtr process,
                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder commandLine,
                ref uint size,
                out uint flags);

            /// <summary>
            /// No CharSet is given here; the parameter is marshaled as a wide string by its
            /// MarshalAs attribute.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern int RegisterApplicationRestart(
                [MarshalAs(UnmanagedType.LPWStr)] string commandLineArgs,
                uint flags);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern int UnregisterApplicationRestart();
        }

        #endregion Inner Types
    }
}
