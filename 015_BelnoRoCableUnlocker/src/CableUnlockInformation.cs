using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker
{
    /// <summary>
    /// The outcome of an unlock, poll or lock of the cable adapter, with the cable's status as it
    /// stood then.
    /// </summary>
    public class CableUnlockInformation
    {
        internal CableUnlockInformation(bool success, DeviceUnlocker unlocker, IBMSResponse response)
        {
            Success = success;
            Response = response;
            CanStatus = unlocker.CanStatus;
            HsiStatus = unlocker.HsiStatus;
            FirmwareInformation = unlocker.FirmwareInformation;
        }

        public bool Success { get; }

        /// <summary>
        /// The last response of the cable.
        /// </summary>
        public IBMSResponse Response { get; }

        public CanStatus CanStatus { get; }

        public HsiStatus HsiStatus { get; }

        public IFirmwareInformation FirmwareInformation { get; }

        public override string ToString() => Response?.ToString() ?? "no response";
    }
}
