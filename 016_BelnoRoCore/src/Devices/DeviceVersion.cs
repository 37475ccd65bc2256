using System;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Versions read from a tester: bootloader, firmware with its checksum, hardware revision,
    /// the reset count and flags of its last start, and the inverter with its checksum (0 when no
    /// discharger answered).
    /// </summary>
    public class DeviceVersion
    {
        public DeviceVersion(Version bootloader, Version firmware, uint firmwareChecksum, int resetCount, string resetFlags, string revision, Version inverter, uint inverterChecksum)
        {
            Bootloader = bootloader;
            Firmware = firmware;
            FirmwareChecksum = firmwareChecksum;
            ResetCount = resetCount;
            ResetFlags = resetFlags;
            RevisionString = revision;
            Inverter = inverter;
            InverterChecksum = inverterChecksum;
        }

        public static DeviceVersion CreateEmptyDeviceVersion() => new DeviceVersion(new Version(0, 0), new Version(0, 0), 0, 0, "", "", new Version(0, 0), 0);

        public Version Bootloader { get; }
        public Version Firmware { get; }
        public uint FirmwareChecksum { get; }
        public int ResetCount { get; }
        public string ResetFlags { get; }
        public string RevisionString { get; }
        public Version Inverter { get; }
        public uint InverterChecksum { get; }

        public string BootloaderString => "v" + Bootloader;
        public string FirmwareString => "v" + Firmware;
        public string FirmwareFullString => Utils.Format("{0} (0x{1:X8})", FirmwareString, FirmwareChecksum);
        public string Discharger => "v" + Inverter;
        public string InverterFullString => Utils.Format("{0} (0x{1:X8})", Discharger, InverterChecksum);

        public override string ToString() => Utils.Format("bootloader {0}, firmware {1}, revision {2}, inverter {3}", BootloaderString, FirmwareFullString, RevisionString, InverterFullString);
    }
}
