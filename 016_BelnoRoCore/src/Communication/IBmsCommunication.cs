/*
 * Register-level BMS transfers over a communication interface. Each call takes the channel and its
 * BMS configuration and returns a bool result; WriteRead sends data and then reads readLength
 * bytes.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Communication
{
    public interface IBmsCommunication: ICommInterface
    {
        bool BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data);

        bool BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length);

        bool BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte[] data, int readLength);
    }
}
