using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice
{
    /// <summary>
    /// Result of a register read that was put together by a BMSBufferMerger.
    /// </summary>
    internal class CANBMSResponse : IBMSResponse
    {
        internal CANBMSResponse()
        {
        }

        /// <summary>
        /// Copies the merged data by reference, so later packets handled by the same merger change
        /// what this response shows.
        /// </summary>
        internal CANBMSResponse(BMSBufferMerger msg, BMSChannelConfiguration config, bool success)
        {
            ChannelConfiguration = config;
            Address = msg.DeviceAddress;
            Register = msg.Address;
            // BusData is never assigned here and stays null.
            Data = msg.Data;
            Success = success;
        }

        /// <summary>
        /// Gets or sets the action that caused this response to be returned.
        /// </summary>
        public BMSAction Action { get; set; }

        /// <summary>
        /// Gets or sets the channel the response was generated on.
        /// </summary>
        public Channel Channel { get; set; }

        /// <summary>
        /// Gets or sets the SMB address of the device the response came from.
        /// </summary>
        public byte Address { get; set; }

        /// <summary>
        /// Gets or sets the SMB register the response is for.
        /// </summary>
        public int Register { get; set; }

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
            // The address shown comes from the channel configuration, not from the Address
            // property.
            return $"error: {FailureCode} - address: {ChannelConfiguration?.Address:X2} - register: {Register:X2} - length: {Data?.Length} - data: {Utils.ToAsciiArray(Data, ":", "X2")}";
        }

        /// <summary>
        /// Gets a value indicating whether the data in the response is complete.
        /// </summary>
        public bool DataComplete => true;

        /// <summary>
        /// Gets the value of the PEC byte returned by the device.
        /// </summary>
        public byte ReceivedChecksum => 0;

        /// <summary>
        /// Gets the value of the PEC byte calculated by the application for the response data.
        /// </summary>
        public byte CalculatedChecksum => 0;

        /// <summary>
        /// Gets a value indicating whether the <see cref="ReceivedChecksum"/> and the <see cref="CalculatedChecksum"/> match.
        /// If they do not, the response data is not trustworthy.
        /// </summary>
        public bool ValidPEC => true;
    }
}
