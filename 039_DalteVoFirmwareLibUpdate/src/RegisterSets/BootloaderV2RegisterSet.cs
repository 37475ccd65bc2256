using DalteVo.Firmware.LibUpdate.RegisterTypes;
using System;

namespace DalteVo.Firmware.LibUpdate.RegisterSets
{
    [Serializable]
    public class BootloaderV2RegisterSet : BootloaderV1RegisterSet
    {
        /// <summary>
        /// Adds authentication registers on top of the V1 set.
        /// </summary>
        internal AuthenticationControlRegister AuthControlRegister;
        internal ByteArrayRegister AuthDataRegister;

        public BootloaderV2RegisterSet(IParentDevice dev) : base(dev)
        {
            AuthControlRegister = new AuthenticationControlRegister(dev);
            // The data register comes from the control register, not a new instance, so both use
            // one object and the block readers and writers stay tied to it.
            AuthDataRegister = AuthControlRegister.DataRegister;
        }
    }
}
