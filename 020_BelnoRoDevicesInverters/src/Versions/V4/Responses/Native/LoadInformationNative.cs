using System.Runtime.InteropServices;

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses.Native
{
    /// <summary>
    /// One load in the status reply: connected flag, fan tacho frequency in hundredths of a hertz
    /// and its two NTCs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LoadInformationNative
    {
        public ushort Connected;
        public ushort FanFrequency;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public NtcInfo[] Ntc;
    }
}
