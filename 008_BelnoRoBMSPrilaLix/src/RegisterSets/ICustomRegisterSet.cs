/*
 * Lets a register set prepare its own channel readout and report the response through a handler.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using System;

namespace BelnoRo.BMS.PrilaLix.RegisterSets {
    public interface ICustomRegisterSet : IRegisterSet {
        bool PrepareRegisterSetReadout(IBMSChannel channel, EventHandler<IBMSResponse> ready);
    }
}
