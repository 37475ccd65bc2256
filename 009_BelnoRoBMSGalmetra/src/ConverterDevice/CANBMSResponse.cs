/*
 * Wraps a lower-level BMS response together with the CAN frame decoded from it. Channel, Register,
 * Data, Success, BusData and ChannelConfiguration pass through to the wrapped response, while
 * Action and FailureCode are held by this object.
 */
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;
using System;
using System.Linq;

namespace BelnoRo.BMS.Galmetra.ConverterDevice
{
    /// <summary>
    /// Response to CAN_DEV_RCV_REQ
    /// </summary>
    internal class CANBMSResponse : EventArgs, IBMSResponse
    {
        IBMSResponse _data; // from I2CDevice layer, original response
        /// <summary>
        /// This constructor leaves _data null, so every pass-through property needs the
        /// two-argument constructor.
        /// </summary>
        internal CANBMSResponse() {}

        public CanMessage Msg { get; private set; }

        internal CANBMSResponse(CanMessage msg, IBMSResponse data)
        {
            this.Msg = msg;
            this._data = data;
        }

        public BMSAction Action { get; set; }
        public Channel Channel
        {
            get
            {
                return this._data.Channel;
            }
        }
        public int Register
        {
            get
            {
                return this._data.Register;
            }
        }
        public byte[] Data
        {
            get { return this._data.Data; }
        }
        public bool Success { get { return this._data.Success; } }
        public FailureCode FailureCode { get; set; }
        public byte[] BusData { get { return this._data.BusData; } }
        public BMSChannelConfiguration ChannelConfiguration { get { return this._data.ChannelConfiguration; } }

        public override string ToString()
        {
            // Data is printed as one run of lowercase hex pairs; for example, bytes 0x0A and 0xFF
            // give "0aff".
            return string.Format("error: {0} - address: {1:X2} - register: {2:X2} - length: {3} - data: {4}",
                FailureCode,
                ChannelConfiguration.Address,
                Register,
                Data.Length,
                string.Join("", Data.Select(b => b.ToString("x2"))));
        }
    }
}
