/*
 * SBS framer for the PEC mode. The CRC byte itself comes from SbsFramer, which appends it when
 * SoftwareExtension is SbsWithPec.
 */
namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    public class SbsPecFramer : SbsFramer
    {
        public SbsPecFramer(BMSChannelConfiguration config)
            : base(config)
        {
        }

        public override byte[] FrameTransmitData(Communication.BMSAction action, int register, byte[] data)
        {
            if (data == null)
                return null;

            return base.FrameTransmitData(action, register, data);
        }
    }
}
