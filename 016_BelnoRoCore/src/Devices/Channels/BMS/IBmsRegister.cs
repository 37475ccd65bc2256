/*
 * Contracts for BMS registers: the base exposes the address byte, length, raw read and write bytes
 * and a readable name and value, and the generic form adds callback-based read and write.
 */
#region + Imports +

using System;

#endregion

namespace BelnoRo.Core.Devices.Channels.BMS
{
    public interface IBmsRegisterBase
    {
        string Name { get; }
        byte Register { get; }
        byte Length { get; }
        byte[] RawReadValue { get; }
        byte[] RawWriteValue { get; }

        void MakeReadable(out string name, out string value);
        string PrintableValue { get; }
    }

    public interface IBmsRegister<T> : IBmsRegisterBase where T : IBMSResponse
    {
        bool Read(Action<object, T> callback);
        bool Write(byte[] value, Action<object, T> callback);
    }
}
