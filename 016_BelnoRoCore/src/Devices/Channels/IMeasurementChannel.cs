/*
 * Measuring channel contract: initialized with a measurement handler, it reports busy state, sets
 * its LED, stops, exposes analog data and raises log messages as an event.
 */
#region + Imports +

using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using System;

#endregion

namespace BelnoRo.Core.Devices.Channels
{
    public interface IMeasurementChannel : IChannel, ILogger, IDisposable
    {
        event Action<string> ChannelLogMessage;

        void Initialize(IMeasurementHandler channelHandler);

        bool IsBusy { get; }

        void SetLedState(LedState state, LedColor color);

        void Stop();

        IChannelData AnalogDataValues { get; }
    }
}
