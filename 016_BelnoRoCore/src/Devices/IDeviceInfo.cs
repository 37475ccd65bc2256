/*
 * Read-only description of a device: driver info, path, serial string, unique key, and flags for
 * connection, simulation, debug tracing and production use.
 */
#region + Imports +

using BelnoRo.Core.Devices.Drivers;

#endregion

namespace BelnoRo.Core.Devices
{
    public interface IDeviceInfo
    {
        DriverInfo DriverInfo { get; }
        string DevicePath { get; }
        string SerialString { get; }
        string UniqueKey { get; }
        bool IsConnected { get; }
        bool IsSimulating { get; }
        bool DebugTracing { get; }
        bool RunningInProductionApplication { get; }

    }
}
