/*
 * Byte-exact layout of a V4 discharger status reply, for marshalling between raw bytes and managed
 * fields. With sequential layout and Pack = 1, each field follows the previous one with no
 * padding. Field order and widths must therefore match the byte format, and the fields other than
 * LoadInfo take 40 bytes.
 */
using System.Runtime.InteropServices;

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DischargerStatusNative
    {
        /// <summary>
        /// Single-bit masks sized for the uint ErrorStatus; bits 0 to 9 are assigned in order.
        /// </summary>
        public const uint ERR_FLAG_AC_ERROR = 1<<0;
        public const uint ERR_FLAG_DC_ERROR = 1<<1;
        public const uint ERR_FLAG_GENERAL_ERROR = 1<<2;
        public const uint ERR_FLAG_POWER_CLIPPING = 1<<3;
        public const uint ERR_FLAG_TEMPERATURE = 1<<4;
        public const uint ERR_FLAG_NTC_ERROR = 1<<5;
        public const uint ERR_FLAG_CURRENT_CTRL_ERROR = 1<<6;
        public const uint ERR_FLAG_NTC_OFFSET_ERROR = 1<<7;
        public const uint ERR_FLAG_LOADS_MISSING_ERROR = 1<<8;
        public const uint ERR_FLAG_NTC_READOUT_TIMEOUT_ERROR = 1<<9;
        /// <summary>
        /// No constant uses bits 10 to 15; the last two flags sit at bits 16 and 17.
        /// </summary>
        public const uint ERR_FLAG_DC_POWER_CLIPPING = 1<<16;
        public const uint ERR_FLAG_FAN_ON = 1<<17;

        public uint ErrorStatus;
        public ushort Frequency;
        public ushort CurrentDacValue;
        public ushort HouseFanPwmValue;
        public ushort LoadFanPwmValue;
        /// <summary>
        /// ByValArray with SizeConst 1 stores one LoadInformationNative inline rather than as a
        /// pointer, which keeps the later fields at fixed offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public LoadInformationNative[] LoadInfo; // array with 1 element
        public uint DcVoltage;
        public uint DcCurrent;
        public uint DcPower;
        public ushort DcPowerIntegrator;
        public byte FanMode;
        public byte MaximumTemperature;
        public uint AppliedDcCurrent;
        public int TemperatureDelta;
        public int TemperatureDeltaDiff;
    }
}
