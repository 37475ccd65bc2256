using System;
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// Polled after each control command to learn whether the bootloader finished it.
    /// </summary>
    class BootloaderStatusRegister : ByteArrayRegister
    {
        internal BootloaderStatusRegister(IParentDevice dev) : base(dev, Registers.BootloaderStatus, CommandResponse.Size) { }

        internal bool Read(Action<object, CommandResponse> callback)
        {
            return base.Read((sender, args) => callback(sender, LastResponse = new CommandResponse(args)));
        }

        internal CommandResponse LastResponse { get; private set; }
    }
}
