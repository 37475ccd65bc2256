using System;
using System.Linq;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2
{
    /// <summary>
    /// The last eight bytes of the application region: the firmware version (major, minor), two
    /// reserved bytes and the firmware checksum (little endian), as the inverter reports them in
    /// its version reply. Erased flash (all 0xFF) means no firmware.
    /// </summary>
    public class FirmwareInformation
    {
        public const int Length = 8;

        public FirmwareInformation(byte[] data)
        {
            HasFirmware = data.Any(b => b != 0xFF);
            FirmwareVersion = new Version(data[0], data[1]);
            Checksum = BitConverter.ToUInt32(data, 4);
        }

        public bool HasFirmware { get; }
        public Version FirmwareVersion { get; }
        public uint Checksum { get; }
    }
}
