/*
 * SMBus PEC framer for the Briletec BMS: it removes the first two bytes of the bus data the base
 * framer builds, e.g. a 5-byte frame becomes 3 bytes, and leaves response framing to the base.
 */
using System.Linq;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;

namespace BelnoRo.BMS.Briletec
{
    class BriletecSbsFramer: SbsPecFramer
    {
        public BriletecSbsFramer(BMSChannelConfiguration config) : base(config)
        {
        }

        public override byte[] BusData(BMSAction action, int register, byte[] data, byte[] usartSendData, int length)
        {
           return base.BusData(action, register, data, usartSendData, length).Skip(2).ToArray();
        }

        public override IBMSResponse FrameResponse(IBMSResponse response)
        {
            return base.FrameResponse(response);
        }
    }
}
