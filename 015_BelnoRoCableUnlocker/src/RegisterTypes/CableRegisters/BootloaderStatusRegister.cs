using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// Reads the bootloader status and maps its bytes onto a CommandResponse.
    /// </summary>
    internal class BootloaderStatusRegister : ByteArrayRegister
    {
        private Action<object, CommandResponse> _callback;

        private CommandResponse _status;

        internal BootloaderStatusRegister(IParentDevice dev)
            : base(dev, Registers.BootloaderStatus)
        {
        }

        public override byte Length => 5;

        public CommandResponse LastResponse => _status;

        public BootloaderResponse Status => _status.Status;

        internal bool Read(Action<object, CommandResponse> callback)
        {
            _callback = callback;
            return Read(ReceivedBootloaderStatus);
        }

        private void ReceivedBootloaderStatus(object sender, ISBSResponse args)
        {
            Action<object, CommandResponse> cb = _callback;
            _callback = null;
            // The default status stays in place when the read fails, so callers always get a
            // status.
            _status = new CommandResponse {Status = BootloaderResponse.CommunicationError};
            if (args.Success)
            {
                Utils.ByteArrayToStructure(Value, out _status);
            }
            cb?.Invoke(this, _status);
        }
    }
}
