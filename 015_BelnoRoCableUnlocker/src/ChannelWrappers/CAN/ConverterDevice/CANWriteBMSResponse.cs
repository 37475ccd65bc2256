using System;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    /// <summary>
    /// Result of a register write; it echoes the data that was sent.
    /// </summary>
    internal class CANWriteBMSResponse : IBMSResponse
    {
        internal CANWriteBMSResponse()
        {
        }

        internal CANWriteBMSResponse(BMSBufferSplitter msg, BMSChannelConfiguration config)
        {
            Action = BMSAction.Write;
            // Address comes from the channel configuration here, while the read response takes it
            // from the merger.
            Address = config.Address;
            ChannelConfiguration = config;
            Register = msg.Address;
            // BusData and Success are not set here, so they keep their defaults of null and false.
            Data = msg.Data;
        }

        /// <summary>
        /// Gets or sets the action that caused this response to be returned.
        /// </summary>
        public BMSAction Action { get; set; }

        /// <summary>
        /// Reading Channel always throws NotSupportedException.
        /// </summary>
        public Channel Channel => throw new NotSupportedException();

        /// <summary>
        /// Gets or sets the SMB register the response is for.
        /// </summary>
        public int Register { get; set; }

        /// <summary>
        /// Gets or sets the SMB address of the device the response came from.
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Gets the bytes of the response packet.
        /// </summary>
        public Byte[] Data { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the requested action was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the failure code for why the action was not successful.
        /// </summary>
        public FailureCode FailureCode { get; set; }

        /// <summary>
        /// Gets the raw bus data returned from the hardware.
        /// </summary>
        public Byte[] BusData
        {
            get; private set;
        }

        /// <summary>
        /// Gets the configuration for the channel the response is from.
        /// </summary>
        public BMSChannelConfiguration ChannelConfiguration { get; private set; }

        public override string ToString()
        {
            return $"error: {FailureCode} - address: {ChannelConfiguration?.Address:X2} - register: {Register:X2} - length: {Data?.Length} - data: {Utils.ToAsciiArray(Data, ":", "X2")}";
        }
    }
}
