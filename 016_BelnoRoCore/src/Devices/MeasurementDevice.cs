using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Performance.GUI;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Base of every tester driver that DeviceManager creates and connects. The driver reports the
    /// authentication result through the callback given to Connect; timers and threads started
    /// through the device are disposed with it.
    /// </summary>
    public abstract class MeasurementDevice : IDevice
    {
        protected DeviceInfo _deviceInfo;

        private readonly ConcurrentDictionary<IJalmetecAsyncObject, bool> _asyncObjects = new ConcurrentDictionary<IJalmetecAsyncObject, bool>();
        private string _name;
        private double _vRefCorrection;

        protected MeasurementDevice(DeviceInfo deviceInfo, double vRefCorrection)
        {
            _deviceInfo = deviceInfo;
            _vRefCorrection = vRefCorrection;
        }

        #region Events

        public event Action<IDevice> NameChanged;
        public event Action<IDevice> VersionChanged;
        public event Action<IHardwareData> HardwareData;
        public event Action<string> DeviceLogMessage;
        public event Action<double> VRefCorrectionChanged;
        public event Action<string> InverterCommandSend;
        public event Action<InverterResponse> InverterResponseReceived;

        protected void OnVersionChanged() => VersionChanged?.Invoke(this);

        protected void OnHardwareData(IHardwareData data) => HardwareData?.Invoke(data);

        public void OnInverterCommandSend(string command) => InverterCommandSend?.Invoke(command);

        public void OnInverterResponseReceived(InverterResponse response) => InverterResponseReceived?.Invoke(response);

        #endregion

        #region Driver contract

        /// <summary>
        /// Opens the device at the path; the result of the authentication is handed to the
        /// callback, possibly later and from another thread.
        /// </summary>
        public abstract void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> connected);

        protected abstract void Disconnect(string source);
        protected abstract void DriverReset(bool hardwareReset);
        protected abstract void SetSimulationMode(bool enabled);
        protected abstract void DoUpdateTester();
        protected abstract void DoUpdateInverter();
        protected abstract void Dispose(bool disposing);
        protected abstract bool CanReconnect { get; }

        /// <summary>
        /// Called by a driver when its connection came back (connecting false) or was first
        /// established (connecting true); the channels report it to their handlers.
        /// </summary>
        protected virtual bool Reconnect(bool connecting)
        {
            if (!CanReconnect) return false;
            NotifyChannels(channel => { if (connecting) channel.NotifyConnected(); else channel.NotifyReconnected(); });
            return true;
        }

        #endregion

        #region Control

        public void Disconnected(string source)
        {
            Debug(Source.DeviceManager, "Disconnected ({0})", source);
            _deviceInfo.IsConnected = false;
            Disconnect(source);
            NotifyChannels(channel => channel.NotifyDisconnected());
        }

        public void NotifyConnectionFailed(string errorMessage)
        {
            NotifyChannels(channel => channel.NotifyConnectionFailed(errorMessage));
        }

        /// <summary>
        /// The channels' handlers are set only once the device is connected, so a failing
        /// notification is logged and the others still run.
        /// </summary>
        private void NotifyChannels(Action<MeasurementChannel> notify)
        {
            foreach (var channel in MeasurmentChannels.OfType<MeasurementChannel>())
            {
                try
                {
                    notify(channel);
                }
                catch (Exception exception)
                {
                    LogException(Source.DeviceManager, exception, "Channel notification failed", Level.Debug);
                }
            }
        }

        public void Reset(bool hardwareReset) => DriverReset(hardwareReset);

        public void SimulationMode(bool enabled)
        {
            _deviceInfo.IsSimulating = enabled;
            SetSimulationMode(enabled);
        }

        public void DebugTrace(bool enabled) => _deviceInfo.DebugTracing = enabled;

        public void UpdateTesterFirmware() => DoUpdateTester();

        public void UpdateInverterFirmware() => DoUpdateInverter();

        public virtual void ResetDeviceStats()
        {
        }

        public virtual void PollDischarger()
        {
        }

        /// <summary>
        /// Devices without a DAC output measurement start none.
        /// </summary>
        public virtual bool DoDacOutputMeasurement(Action<AnalogOffsetValues> callback) => false;

        public abstract AdcChannel[] Channels { get; }

        public abstract void StartRawSampleDump(AdcChannel channelA, AdcChannel channelB, string filePath = null, Func<List<ushort[]>, bool> dataCallback = null);
        public abstract void StoreRawLabel(bool valueItem, string label);
        public abstract void StopRawSampleDump();

        #endregion

        #region Timers and threads

        public JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name) => StartJalmetecTimer(dueTime, Timeout.Infinite, callback, name);

        public JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name) => new JalmetecTimer(this, dueTime, period, callback, name);

        public JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name) => new JalmetecThread(this, run, name);

        internal void Attache(IJalmetecAsyncObject asyncObject) => _asyncObjects.TryAdd(asyncObject, true);

        internal void Detache(IJalmetecAsyncObject asyncObject) => _asyncObjects.TryRemove(asyncObject, out _);

        #endregion

        #region Versions and licence

        public abstract DeviceVersion DeviceVersion { get; }
        public abstract DeviceValidity DeviceAuthentication { get; }
        public abstract DeviceRatings DeviceRatings { get; }
        public abstract DeviceLicense License { get; }
        public abstract ICalibrationData CalibrationData { get; }

        #endregion

        #region Identity

        /// <summary>
        /// The location description that the user gives the device.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                NameChanged?.Invoke(this);
            }
        }

        public string FullName => string.IsNullOrEmpty(Name) ? UniqueIdentifier : Utils.Format("{0} ({1})", UniqueIdentifier, Name);
        public string UniqueIdentifier => _deviceInfo.UniqueKey;
        public abstract string ScannedSerial { get; }
        public abstract string LicenseSerial { get; }
        public abstract string DeviceTypeName { get; }
        public IDeviceInfo DeviceInfo => _deviceInfo;

        #endregion

        #region Statistics

        public virtual DeviceUsbStatistics LastUsbStatistics { get; } = new DeviceUsbStatistics();
        public virtual DeviceBmsStatistics LastBmsStats { get; } = new DeviceBmsStatistics();
        public virtual DeviceIrqStatistics LastIrqStatistics { get; } = new DeviceIrqStatistics();
        public virtual TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics { get; } = new TransactionManagerStatistics<BaseInverterTransaction>();
        public virtual StreamStatisticsManager LocalUsbStatistics { get; } = new StreamStatisticsManager();
        public virtual OrderedObjectQueueStatistics DataPacketStatistics { get; } = new OrderedObjectQueueStatistics();
        public virtual StatisticsListViewManager InverterStatisticsManager => null;
        public virtual DeviceErrorStatsNative LastErrorStats { get; } = new DeviceErrorStatsNative();
        public virtual IDischargerStatus LastInverterStatus => null;

        #endregion

        #region Capabilities

        public abstract IMeasurementChannel[] MeasurmentChannels { get; }
        public abstract double BoardTemperatureNoDischarge { get; }

        public double VRefCorrection
        {
            get => _vRefCorrection;
            set
            {
                _vRefCorrection = value;
                VRefCorrectionChanged?.Invoke(value);
            }
        }

        public bool IsBusy => MeasurmentChannels.Any(channel => channel.IsBusy);

        public abstract bool IsDemoDevice { get; }
        public abstract bool CanCharge { get; }
        public abstract bool CanMeasureChargeCurrent { get; }
        public abstract bool CanDischarge { get; }
        public abstract bool IsConfigurableLoad { get; }
        public virtual bool CanMultiplyAdcBufferSize => false;
        public abstract bool CanAccessBMS { get; }
        public abstract bool DoesAutonomeStatusUpdate { get; }
        public abstract bool IsBootloader { get; }

        #endregion

        #region ILogger

        /// <summary>
        /// Lines go to the program log under the device's identifier; while debug tracing is on
        /// they are also raised as DeviceLogMessage for the slots.
        /// </summary>
        internal void Trace(string line, Action<string> listeners)
        {
            if (_deviceInfo.DebugTracing) listeners?.Invoke(line);
        }

        private string Prefix(string text) => UniqueIdentifier + ": " + text;

        public void Debug(Source source, string format, params object[] args) => Trace(Logger.Debug(source, Prefix(format), args), DeviceLogMessage);
        public void Info(Source source, string format, params object[] args) => Trace(Logger.Info(source, Prefix(format), args), DeviceLogMessage);
        public void Warning(Source source, string format, params object[] args) => Trace(Logger.Warning(source, Prefix(format), args), DeviceLogMessage);
        public void Error(Source source, string format, params object[] args) => Trace(Logger.Error(source, Prefix(format), args), DeviceLogMessage);
        public void LogException(Source source, Exception exception) => LogException(source, exception, "");
        public void LogException(Source source, Exception exception, string message) => LogException(source, exception, message, Level.Error);
        public void LogException(Source source, Exception exception, string message, Level level) => Trace(Logger.Log(source, exception, Prefix(message), level), DeviceLogMessage);

        public LogFilter Filter { get; set; }

        #endregion

        #region IDisposable

        /// <summary>
        /// Stops the timers and threads of the device before the driver releases its resources.
        /// </summary>
        public void Dispose()
        {
            foreach (var asyncObject in _asyncObjects.Keys.ToArray())
            {
                try
                {
                    asyncObject.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    // already stopped by its owner
                }
            }
            _asyncObjects.Clear();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
