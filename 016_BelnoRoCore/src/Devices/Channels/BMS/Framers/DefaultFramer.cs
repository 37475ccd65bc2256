/*
 * Pass-through framer: read lengths, transmit data and responses leave it unchanged, and BusData
 * only assembles the bytes it was given. Subclasses override single steps. The four-argument
 * BusData always calls the five-argument one with empty send data.
 */
using System;
using System.Linq;
using BelnoRo.Core.Communication;

namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    public class DefaultFramer : IFramer
    {
        public DefaultFramer(BMSChannelConfiguration config)
        {
            Config = config;
        }

        public virtual byte[] BusData(BMSAction action, int register, byte[] data, int length)
        {
            return BusData(action, register, data, new byte[0], length);
        }

        /// <summary>
        /// Read yields the received data, Write only the send bytes, and WriteRead the send bytes
        /// followed by the received data. Any other action throws NotSupportedException.
        /// </summary>
        public virtual byte[] BusData(BMSAction action, int register, byte[] data, byte[] usartSendData, int length)
        {
            switch (action)
            {
                case BMSAction.Read:
                    return data;
                case BMSAction.Write:
                    return usartSendData;
                case BMSAction.WriteRead:
                    return usartSendData.Concat(data).ToArray();
                default:
                    throw new NotSupportedException("This BMS Action is not implemented");
            }
        }

        public virtual int CalculateReadLength(int length)
        {
            return length;
        }

        public virtual byte[] FrameTransmitData(BMSAction action, int register, byte[] data)
        {
            return data;
        }

        public virtual IBMSResponse FrameResponse(IBMSResponse response)
        {
            return response;
        }

        public BMSChannelConfiguration Config { get; set; }
    }
}
