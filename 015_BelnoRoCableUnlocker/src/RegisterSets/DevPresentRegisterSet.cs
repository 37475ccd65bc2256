using System;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterSets
{
    /// <summary>
    /// The register that shows a cable adapter is present: its vendor ID.
    /// </summary>
    [Serializable]
    internal class DevPresentRegisterSet : IRegisterSet
    {
        internal FlagRegister VendorID;

        internal DevPresentRegisterSet(IParentDevice dev)
        {
            VendorID = new FlagRegister(dev, Registers.VendorID);
        }

        public void StartingReadout()
        {
        }

        public void FinishedReadaout(IBMSResponse response)
        {
        }
    }
}
