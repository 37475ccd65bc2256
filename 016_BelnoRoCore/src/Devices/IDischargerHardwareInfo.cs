/*
 * Cloneable discharger response with hardware and bootloader versions, vendor and product IDs,
 * production year, week and date, the bootloader checksum and validity.
 */
#region + Imports +

using BelnoRo.Core.Data;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    public interface IDischargerHardwareInfo : ICloneable<IDischargerHardwareInfo>, IDischargerResponse
    {
        Version HardwareVersion { get; }
        Version BootloaderVersion { get; }
        ushort VendorID { get; }
        ushort ProductID { get; }
        int ProductionYear { get; }
        int ProductionWeek { get; }
        DateTime ProductionDate { get; }
        uint BootloaderChecksum { get; }
        bool Valid { get; }

    }
}
