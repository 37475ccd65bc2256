using System;
using System.Threading;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Core.Devices.Channels
{
    /// <summary>
    /// Base of the measurement channels of a device; the channel number is its Channel (0 is A).
    /// Logging goes through the parent device with the channel named in each line.
    /// </summary>
    public abstract class MeasurementChannel : IMeasurementChannel
    {
        private readonly MeasurementDevice _device;

        protected MeasurementChannel(int id, MeasurementDevice device)
        {
            ChannelID = (Channel)id;
            _device = device;
        }

        public event Action<string> ChannelLogMessage;

        public IDevice Parent => _device;
        public Channel ChannelID { get; }
        public Channel ID => ChannelID;
        public string ChannelString => ChannelID.ToString();
        public string Name => Utils.Format("{0} {1}", _device.Name ?? _device.UniqueIdentifier, ChannelString);
        public string FullName => Utils.Format("{0} {1}", _device.FullName, ChannelString);

        public JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name) => _device.StartJalmetecTimer(dueTime, callback, ChannelString + " " + name);

        public JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name) => _device.StartJalmetecTimer(dueTime, period, callback, ChannelString + " " + name);

        public JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name) => _device.StartJalmetecThread(run, ChannelString + " " + name);

        #region Channel contract

        public abstract void Initialize(IMeasurementHandler channelHandler);
        public abstract bool IsBusy { get; }
        public abstract void SetLedState(LedState state, LedColor color);
        public abstract void Stop();
        public abstract IChannelData AnalogDataValues { get; }
        public abstract TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics { get; }

        /// <summary>
        /// Called by the device driver when the device is gone; the channel ends its work.
        /// </summary>
        public abstract void Disconnected(string source);

        /// <summary>
        /// The notifications tell the channel's handler what happened to the device.
        /// </summary>
        public abstract void NotifyConnected();
        public abstract void NotifyDisconnected();
        public abstract void NotifyReconnected();
        public abstract void NotifyConnectionFailed(string errorMessage);

        #endregion

        #region ILogger

        private string Prefix(string text) => _device.UniqueIdentifier + " " + ChannelString + ": " + text;

        public void Debug(Source source, string format, params object[] args) => _device.Trace(Logger.Debug(source, Prefix(format), args), ChannelLogMessage);
        public void Info(Source source, string format, params object[] args) => _device.Trace(Logger.Info(source, Prefix(format), args), ChannelLogMessage);
        public void Warning(Source source, string format, params object[] args) => _device.Trace(Logger.Warning(source, Prefix(format), args), ChannelLogMessage);
        public void Error(Source source, string format, params object[] args) => _device.Trace(Logger.Error(source, Prefix(format), args), ChannelLogMessage);
        public void LogException(Source source, Exception exception) => LogException(source, exception, "");
        public void LogException(Source source, Exception exception, string message) => LogException(source, exception, message, Level.Error);
        public void LogException(Source source, Exception exception, string message, Level level) => _device.Trace(Logger.Log(source, exception, Prefix(message), level), ChannelLogMessage);

        public LogFilter Filter { get; set; } = new LogFilter();

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
