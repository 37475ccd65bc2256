using System;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Holds the device's firmware version
    /// </summary>
    public class MultiChannelDeviceVersion : ICloneable<MultiChannelDeviceVersion>
    {
        /// <summary>
        /// Gets the bootloader version
        /// </summary>
        public Version BootloaderVersion => new Version(RawBootloaderVersion >> 8, RawBootloaderVersion & 0xFF);

        /// <summary>
        /// Gets the raw bootloader version
        /// </summary>
        public ushort RawBootloaderVersion { get; set; }

        /// <summary>
        /// Gets the firmware version
        /// </summary>
        public Version FirmwareVersion => new Version(RawFirmwareVersion >> 8, RawFirmwareVersion & 0xFF);

        /// <summary>
        /// Gets the raw firmware version
        /// </summary>
        public ushort RawFirmwareVersion { get; set; }

        /// <summary>
        /// Gets the firmware check sum
        /// </summary>
        public UInt32 FirmwareCheckSum { get; set; }

        /// <summary>
        /// Gets a value indicating whether the device got the charge pump circuit 
        /// </summary>
        public bool GotChargePumpCircuit { get; set; }

        /// <summary>
        /// Gets a value indicating whether the device got the charge current sense
        /// </summary>
        public bool GotChargeCurrentSense { get; set; }

        /// <summary>
        /// Gets the hardware revision
        /// </summary>
        public Version HardwareRevision => new Version(RawHardwareRevision, 0);

        /// <summary>
        /// Gets the raw hardware revision
        /// </summary>
        public Byte RawHardwareRevision { get; set; }

        /// <summary>
        /// Gets a value indicating whether this channel is in the simulation mode
        /// </summary>
        public bool SimulationMode { get; set; }

        /// <inheritdoc />
        public MultiChannelDeviceVersion Clone()
        {
            // Shallow copy is enough because every field is a value type; the derived Version
            // objects are rebuilt on each read. A raw version 0x0203 reads as 2.3, with the high
            // byte as major and the low byte as minor.
            return (MultiChannelDeviceVersion)this.MemberwiseClone();
        }
    }
}
