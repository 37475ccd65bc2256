using System;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses
{
    /// <summary>
    /// Version reply of the V4 inverter, little endian: hardware and firmware version (16 bits
    /// each, major in the high byte), serial number and MCU serial (64 bits each), checksum (32
    /// bits), then the inverter type as ASCII text up to the end or a NUL.
    /// </summary>
    public class DischargeVersion : InverterResponse, IDischargerVersion
    {
        private const int TypeOffset = 24;

        private DischargeVersion()
        {
        }

        /// <summary>
        /// A reply too short for the numbers gives an invalid version.
        /// </summary>
        public static DischargeVersion ParseInverterResponse(DischargerPacket packet)
        {
            var data = packet.Data;
            if (data.Length < TypeOffset)
                return new DischargeVersion();

            return new DischargeVersion
            {
                RawHardwareVersion = BitConverter.ToUInt16(data, 0),
                RawFirmwareVersion = BitConverter.ToUInt16(data, 2),
                SerialNumber = BitConverter.ToUInt64(data, 4),
                McuSerial = BitConverter.ToUInt64(data, 12),
                CheckSum = BitConverter.ToUInt32(data, 20),
                InverterType = Encoding.ASCII.GetString(data, TypeOffset, data.Length - TypeOffset).Split('\0')[0],
                _valid = true
            };
        }

        public Version HardwareVersion => new Version(RawHardwareVersion >> 8, RawHardwareVersion & 0xff);
        public ushort RawHardwareVersion { get; private set; }
        public Version FirmwareVersion => new Version(RawFirmwareVersion >> 8, RawFirmwareVersion & 0xff);
        public ushort RawFirmwareVersion { get; private set; }
        public string InverterType { get; private set; } = string.Empty;
        public ulong SerialNumber { get; private set; }
        public ulong McuSerial { get; private set; }
        public uint CheckSum { get; private set; }
        public override bool Valid => _valid;
        private bool _valid;

        public IDischargerVersion Clone()
        {
            return (IDischargerVersion)MemberwiseClone();
        }

        public override string ToString()
        {
            return Utils.Format("Hardware: {0} Firmware: v{1} Checksum: {2:X8} Type: {3} Serial: {4}", HardwareVersion, FirmwareVersion, CheckSum, InverterType, SerialNumber);
        }
    }
}
