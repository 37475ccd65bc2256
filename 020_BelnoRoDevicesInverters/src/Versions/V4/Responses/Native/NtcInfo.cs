/*
 * Packed four-byte pair of 16-bit signed values: Temperature, then NtcValue.
 */
using System.Runtime.InteropServices;

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NtcInfo
    {
        public short Temperature;
        public short NtcValue;
    }
}
