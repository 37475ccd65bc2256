/*
 * Reduces IO exceptions, Win32 exceptions and raw integers to Win32ErrorCodes values and checks
 * them against a list of candidates, with each IsErrorCode overload ending in one Contains test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelnoRo.Core.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Keeps the low 16 bits of the HRESULT, so 0x80070005 masked with 0xFFFF yields 5.
        /// </summary>
        public static Win32ErrorCodes GetErrorCode(this IOException ex) => (Win32ErrorCodes)(Marshal.GetHRForException(ex) & ((1 << 16) - 1));

        public static bool TestErrorCode(this IOException ex, params Win32ErrorCodes[] challenges) =>
            ex.GetErrorCode().IsErrorCode(challenges);

        // ReSharper disable once CA1707, IDE1006
        public static bool IsErrorCode(this Win32Exception ex, params Win32ErrorCodes[] challenges) =>
            ex.NativeErrorCode.IsErrorCode(challenges);

        public static bool IsErrorCode(this int win32ErrorCode, params Win32ErrorCodes[] challenges) =>
            ((Win32ErrorCodes)win32ErrorCode).IsErrorCode(challenges);

        /// <summary>
        /// An empty challenge list always yields false.
        /// </summary>
        public static bool IsErrorCode(this Win32ErrorCodes win32ErrorCode, params Win32ErrorCodes[] challenges) =>
            challenges.Contains(win32ErrorCode);

        public static bool Equals(this Win32ErrorCodes errorCode, int error) => (int) errorCode == error;
    }
}
