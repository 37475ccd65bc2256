/*
 * Serializable exception whose constructors each compose a fixed English message from a device or
 * from device keys; the parameter types pick the message. The device overloads read the device
 * while the message is built.
 */
using System;
using BelnoRo.Core.Devices;

namespace BelnoRo.Core
{
    [Serializable]
    public class InvalidDeviceException : Exception
    {
        public InvalidDeviceException(IDevice dev)
            : base(Utils.Format("can't create a managed measurement device from this device driver type: {0}", dev.GetType()))
        { }

        /// <summary>
        /// Uses the charge message when expect differs from CanCharge, otherwise the discharge
        /// message with CanDischarge. Expect true with CanCharge false reports "can charge but it
        /// can't"; expect true with CanCharge true reports on discharge.
        /// </summary>
        public InvalidDeviceException(IDevice dev, bool expect)
            : base(expect != dev.CanCharge ? Utils.Format("invalid management device selected. The management device expect the device {0} charge but it {1}", expect ? "can" : "can't", dev.CanCharge ? "can" : "can't")
                                           : Utils.Format("invalid management device selected. The management device expect the device {0} discharge but it {1}", expect ? "can" : "can't", dev.CanDischarge ? "can" : "can't"))
        { }

        public InvalidDeviceException(string key)
            : base(Utils.Format("can't find device with key '{0}' in our device list, while it should be here", key))
        { }

        /// <summary>
        /// The bool is not used in the message; it only separates this overload from the single-key
        /// one.
        /// </summary>
        public InvalidDeviceException(string key, bool dubble)
            : base(Utils.Format("the device with key '{0}' is already in our list, while it's not suppose to be there", key))
        { }

        public InvalidDeviceException(string neededKey, string receivedKey)
            : base(Utils.Format("invalid device received, expected device with key '{0}' but got device with key '{1}'", neededKey, receivedKey))
        { }
    }
}
