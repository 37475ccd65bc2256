using System;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    /// <summary>
    /// Describes a data buffer for reading and writing raw SBS/SMBus registers.
    /// </summary>
    public abstract class BMSBufferAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BMSBufferAction"/> class.
        /// </summary>
        /// <param name="deviceAddress">Device Address.</param>
        /// <param name="address">Register Address.</param>
        protected BMSBufferAction(byte deviceAddress, byte address)
        {
            // Both addresses are fixed at construction and never change afterwards, so one buffer
            // object always relates to one device and one register.
            DeviceAddress = deviceAddress;
            Address = address;
        }

        /// <summary>
        /// Gets the device address of the device this object relates to.
        /// </summary>
        public Byte DeviceAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the read/write address of the buffer.
        /// </summary>
        public Byte Address { get; }
    }
}
