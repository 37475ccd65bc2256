/*
 * Carries the result of one register-set walk: the bus response and whether the walk succeeded,
 * both fixed at construction.
 */
using System;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.Briletec
{
    public class BmsRegisterReadArgs : EventArgs
    {
        public BmsRegisterReadArgs(IBMSResponse resp, bool success)
        {
            Response = resp;
            Success = success;
        }

        public IBMSResponse Response { get; }
        public bool Success { get; private set; }
    }
}
