/*
 * Cloneable discharger response with bootloader data: a message, fuse bytes, validity flags for
 * application, response and fuses, and a calculated checksum.
 */
#region + Imports +

using BelnoRo.Core.Data;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    public interface IDischargerBootloader : ICloneable<IDischargerBootloader>, IDischargerResponse
    {
        string Message { get; }
        byte[] Fuses { get; }
        bool ValidApplication { get; }
        bool Valid { get; }
        bool ValidFuses { get; }
        uint CalculatedChecksum { get; }

    }
}
