using System;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    /// <summary>
    /// The registers read on each poll. They are the unlocker's own registers, so a poll refreshes
    /// the state and status the unlocker reports.
    /// </summary>
    [Serializable]
    internal class DevPollRegisterSet : IRegisterSet
    {
        internal BmsStateRegister State;
        internal CanStatusRegister CanStatus;
        internal HsiStatusRegister HsiStatus;
        internal AnalogDataRegister AnalogData;

        /// <summary>
        /// Without the status registers only the state is read.
        /// </summary>
        internal DevPollRegisterSet(DeviceUnlocker dev, bool withStatus)
        {
            State = dev.Registers.State;
            if (withStatus)
            {
                CanStatus = dev.Registers.CanStatus;
                HsiStatus = dev.Registers.HsiStatus;
                AnalogData = dev.Registers.AnalogData;
            }
        }

        public void StartingReadout()
        {
        }

        public void FinishedReadaout(IBMSResponse response)
        {
        }
    }
}
