/*
 * Parses the discharger's version reply into hardware and firmware versions, a firmware checksum
 * and two 64-bit serials, each built from four hexadecimal 16-bit fields. A failure reading the
 * required fields yields an instance from the false-only constructor, whose Valid is false and
 * InverterType null.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;

namespace BelnoRo.Devices.Inverters.Versions.V3.Responses
{
    public class DischargeVersion : InverterResponse, IDischargerVersion
    {
        const int HARDWARE_VERSION = 0;
        const int FIRMWARE_VERSION = 1;
        const int FIRMWARE_SERIAL = 2;
        const int TESTER_SERIAL = 6;
        const int FIRMWARE_CHECKSUM = 10;

        /// <summary>
        /// Accepts only false, so this failure instance cannot be made valid; Valid keeps its
        /// default false.
        /// </summary>
        private DischargeVersion(bool valid)
        {
            CheckSum = 0x00;
            McuSerial = 0;
            SerialNumber = 0;
            RawFirmwareVersion = 0;
            InverterType = null;
            RawHardwareVersion = 0;
            if (valid)
                throw new ArgumentException("cannot be true", nameof(valid));
        }

        private DischargeVersion(ushort hardwareVersion, ushort firmwareVersion, ulong serialNumber, ulong mcuNumber, uint checkSum, string inverterType)
        {
            RawHardwareVersion = hardwareVersion;
            RawFirmwareVersion = firmwareVersion;
            SerialNumber = mcuNumber;
            McuSerial = serialNumber;
            CheckSum = checkSum;
            InverterType = inverterType;
            Valid = true;
        }

        public static DischargeVersion ParseInverterResponse(string message)
        {
            DischargeVersion device;
            var s = GetValues(message);
            try
            {
                // The version and checksum fields must parse. Reading the checksum at index 10
                // also needs at least 11 fields; otherwise the outer catch returns the invalid
                // instance.
                var hardwareVersion = Convert.ToUInt16(s[HARDWARE_VERSION], 16);
                var firmwareVersion = Convert.ToUInt16(s[FIRMWARE_VERSION], 16);
                var checkSum = Convert.ToUInt32(s[FIRMWARE_CHECKSUM], 16);
                
                ulong serial = 0;
                for (var idx = FIRMWARE_SERIAL; idx < TESTER_SERIAL; idx++)
                {
                    ushort value = 0;
                    // An unparsable serial word becomes 0 instead of failing the whole reply.
                    try
                    {
                        value = Convert.ToUInt16(s[idx], 16);
                    }
                    catch (Exception)
                    {
                    }
                    value = value.Swap();
                    // The shift is 16 × (idx + 2), i.e. 64, 80, 96 and 112. C# uses only the low
                    // six bits of a ulong shift count, so these act as 0, 16, 32 and 48, and field
                    // 2 lands in the lowest word.
                    serial = serial | ((((ulong)value)) << (0x10 * (5 - (3 - idx))));
                }

                ulong mcu = 0;
                for (var idx = TESTER_SERIAL; idx < FIRMWARE_CHECKSUM; idx++)
                {
                    ushort value = 0;
                    try
                    {
                        value = Convert.ToUInt16(s[idx], 16);
                    }
                    catch (Exception)
                    {
                    }
                    // The shift is 16 × (9 − idx), so field 6 fills the top word and field 9 the
                    // lowest. Unlike the first serial, these words are not passed through Swap.
                    mcu = mcu | (((ulong)value) << (0x10 * (FIRMWARE_CHECKSUM - 1 - idx)));
                }
                device = new DischargeVersion(hardwareVersion, firmwareVersion, serial, mcu, checkSum, "BA-750");
            }
            catch (Exception)
            {
                device = new DischargeVersion(false);
            }
            return device;
        }

        /// <summary>
        /// The high byte is the major part and the low byte the minor part; for example, 0x0203
        /// gives 2.3. FirmwareVersion splits its raw value the same way.
        /// </summary>
        public Version HardwareVersion => new Version((RawHardwareVersion & 0xff00) >> 8, RawHardwareVersion & 0xff);
        public ushort RawHardwareVersion { get; }
        public Version FirmwareVersion => new Version((RawFirmwareVersion & 0xff00) >> 8, RawFirmwareVersion & 0xff);
        public string InverterType { get; }
        public ushort RawFirmwareVersion { get; }
        public ulong SerialNumber { get; }
        public ulong McuSerial { get; }
        public uint CheckSum { get; }
        public override bool Valid { get; }

        public IDischargerVersion Clone()
        {
            return (IDischargerVersion)MemberwiseClone();
        }

        public override string ToString()
        {
            // {0:x2} prints the raw hardware value in lowercase hex with at least two digits.
            return Utils.Format("Hardware: {0:x2} Firmware: v{1} Serial: {2}", RawHardwareVersion, FirmwareVersion, SerialNumber);
        }
    }
}
