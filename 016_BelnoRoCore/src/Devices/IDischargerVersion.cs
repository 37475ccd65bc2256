#region + Imports +

using BelnoRo.Core.Data;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Version reply; SerialNumber and McuSerial are separate identifiers, and Valid marks a usable
    /// reply.
    /// </summary>
    public interface IDischargerVersion : ICloneable<IDischargerVersion>, IDischargerResponse
    {
        Version HardwareVersion { get; }
        Version FirmwareVersion { get; }
        string InverterType { get; }
        ulong SerialNumber { get; }
        ulong McuSerial { get; }
        uint CheckSum { get; }
        bool Valid { get; }

    }
}
