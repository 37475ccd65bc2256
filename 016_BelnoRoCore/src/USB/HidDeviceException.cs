/*
 * Exception type for HID device failures. Its factory methods put a Win32 error code into both the
 * message and the Win32ErrorCode property. The code is read with Marshal.GetLastWin32Error, so a
 * factory must be called straight after the failing native call, before another call replaces the
 * last error.
 */
using System;
using System.Runtime.InteropServices;
using BelnoRo.Core.Helpers;

namespace BelnoRo.Core.USB
{
    [Serializable]
    public class HidDeviceException : ApplicationException
    {
        public HidDeviceException(string strMessage)
            : base(strMessage)
        { }

        public HidDeviceException(string strMessage, Exception innerException)
            : base(strMessage, innerException)
        {}
        
        public static HidDeviceException GenerateWithWinError(string strMessage)
        {
            return GenerateWithWinError(strMessage, null);
        }
        
        public static HidDeviceException GenerateWithWinError(string strMessage, Exception ex)
        {
            var error = Marshal.GetLastWin32Error();

            return GenerateWithWinError(strMessage, (Win32ErrorCodes) error, ex);
        }

        public static HidDeviceException GenerateWithWinError(string strMessage, Win32ErrorCodes error, Exception ex)
        {
            var exception = new HidDeviceException($"Msg: {strMessage} WinEr:{error}", ex) {Win32ErrorCode = error};

            return exception;
        }

        /// <summary>
        /// Leaves Win32ErrorCode at its default value, for failures that carry no Win32 error.
        /// </summary>
        public static HidDeviceException GenerateError(string strMessage)
        {
            return new HidDeviceException($"Msg: {strMessage}");
        }

        public Win32ErrorCodes Win32ErrorCode { get; private set; }
    }
}
