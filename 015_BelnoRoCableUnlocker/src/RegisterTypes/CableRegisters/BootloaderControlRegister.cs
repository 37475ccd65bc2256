using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The bootloader's control register; the cable's application takes only the command that
    /// starts its bootloader.
    /// </summary>
    [Serializable]
    internal class BootloaderControlRegister : ByteArrayRegister
    {
        /// <summary>
        /// The command code of the firmware update library's bootloader protocol.
        /// </summary>
        private const byte GotoBootloaderCommand = 0x06;

        internal BootloaderControlRegister(IParentDevice dev) : base(dev, Registers.BootloaderControl) { }

        /// <summary>
        /// The callback runs when the write is acknowledged; the cable then restarts in its
        /// bootloader.
        /// </summary>
        internal bool GotoBootloader(Action<object, ISBSResponse> callback)
        {
            return Write(new[] { GotoBootloaderCommand }, callback);
        }
    }
}
