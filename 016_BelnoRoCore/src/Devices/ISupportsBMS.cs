#region + Imports +

using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using System;

#endregion

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Device-level access to the battery management bus; each call names the channel and its
    /// configuration and reports the result through the callback.
    /// </summary>
    public interface ISupportsBMS : ILogger
    {
        /// <summary>
        /// The return value only says whether the request was accepted; the outcome arrives later
        /// in the callback response.
        /// </summary>
        bool BMSWrite(Channel channel, BMSChannelConfiguration channelConfig, int register, byte[] data, Action<object, IBMSResponse> callback);
        bool BMSRead(Channel channel, BMSChannelConfiguration channelConfig, int register, int length, Action<object, IBMSResponse> callback);
        bool BMSWriteRead(Channel channel, BMSChannelConfiguration channelConfig, int register, byte[] writeData, int readLength, Action<object, IBMSResponse> callback);
    }
}
