using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.ConverterRegisters
{
    public class SettingsRegister : DataRegister
    {
        internal SettingsRegister(IParentDevice dev)
            : base(dev, DataRegisters.Settings)
        {
        }

        /// <summary>
        /// The command is sent as a single byte; callback must not be null when the write
        /// completes.
        /// </summary>
        public bool SendCommand(Commands command, Action<ISBSResponse> callback)
        {
            return Write(new byte[] { (byte)command }, (o,response) => {
                callback.Invoke(response);
            });
        }
    }
}
