using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.ConverterRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.ConverterRegisters
{
    internal class CanDataRegister : DataRegister
    {
        internal CanDataRegister(IParentDevice dev)
            : base(dev, DataRegisters.Settings)
        {
        }

        /// <summary>
        /// Sends the command as a single byte to the settings register and reports just the
        /// response.
        /// </summary>
        public bool SendCommand(CableRegisters.Commands command, Action<ISBSResponse> callback)
        {
            return Write(new byte[] { (byte)command }, (o, response) =>
            {
                callback.Invoke(response);
            });
        }
    }
}
