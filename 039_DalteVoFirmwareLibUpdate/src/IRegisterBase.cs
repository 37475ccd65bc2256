/*
 * Describes a register by name, one-byte address and 16-bit length, with raw read and write byte
 * arrays.
 */
using System;

namespace DalteVo.Firmware.LibUpdate
{
    public interface IRegisterBase
    {
        string Name { get; }
        byte RegAddress { get; }
        UInt16 Length { get; }

        byte[] RawReadValue { get; }

        byte[] RawWriteValue { get; }
    }
}
