using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Communication
{
    /// <summary>
    /// Communication endpoint that exposes its identity and measurement channels, and can log.
    /// </summary>
    public interface ICommInterface: ILogger
    {
        string Name { get; }

        /// <summary>
        /// Gets this device's scanned prefixed serial.
        ///  Version info is always included.
        /// </summary>
        string ScannedSerial { get; }

        /// <summary>
        /// Gets this device's scanned prefixed serial number as passed to
        ///  the device. Version info is always included.
        /// </summary>
        string LicenseSerial { get; }

        string DeviceTypeString { get; }

        /// <summary>
        /// The name is spelled this way and is the same member as in IDevice; keep the spelling.
        /// </summary>
        IMeasurementChannel[] MeasurmentChannels { get; }
    }
}
