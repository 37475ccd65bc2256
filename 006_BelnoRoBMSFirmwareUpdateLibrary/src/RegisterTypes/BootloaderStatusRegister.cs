using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    /// <summary>
    /// Polled after each control command to learn whether the bootloader finished it.
    /// </summary>
    class BootloaderStatusRegister : ByteArrayRegister
    {
        internal BootloaderStatusRegister(IParentDevice dev) : base(dev, Registers.BootloaderStatus, CommandResponse.Size) { }

        internal bool Read(Action<object, CommandResponse> callback)
        {
            return base.Read((sender, args) => callback(sender, new CommandResponse(args)));
        }
    }
}
