using System;
using System.Threading;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Performance.GUI;
using IDynamicDataProvider = BelnoRo.Core.Data.Dynamics.IDynamicDataProvider;

namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Tester device contract covering events, control, timers, version and licence data,
    /// statistics, and capability flags.
    /// </summary>
    public interface IDevice: ILogger, IDisposable
    {
        event Action<IDevice> NameChanged;
        event Action<IDevice> VersionChanged;
        event Action<IHardwareData> HardwareData;
        event Action<string> DeviceLogMessage;
        event Action<double> VRefCorrectionChanged;
        event Action<string> InverterCommandSend;
        event Action<InverterResponse> InverterResponseReceived;

        /// <summary>
        /// Performs a device reset.
        /// </summary>
        /// <param name="hardwareReset">Also reinitializes the low-level device.</param>
        void Reset(bool hardwareReset);

        void SimulationMode(bool enabled);
        void DebugTrace(bool enabled);
        void UpdateTesterFirmware();
        void UpdateInverterFirmware();
        void ResetDeviceStats();
        void PollDischarger();
        /// <summary>
        /// The bool tells whether the measurement started; the results arrive in the callback.
        /// </summary>
        bool DoDacOutputMeasurement(Action<AnalogOffsetValues> callback);

        AdcChannel[] Channels { get; }


        /// <summary>
        /// Dumps raw samples with their respective ADC values into files or memory.
        /// </summary>
        /// <param name="dataCallback">If null, data will be written to file. Otherwise, data will be written to ram, and the callback issued.
        /// Return false to abort sample dump.
        /// Format is ushort[3], where [0] is Value, and [1] contains the channel identifier [0 = Channel A, 1 = Channel B].</param>
        void StartRawSampleDump(AdcChannel channelA, AdcChannel channelB, string filePath = null, Func<System.Collections.Generic.List<ushort[]>, bool> dataCallback = null);
        /// <summary>
        /// valueItem is passed with the label for the raw dump.
        /// </summary>
        void StoreRawLabel(bool valueItem, string label);

        void StopRawSampleDump();

        /// <summary>
        /// Do not use, depecrated. 
        /// On a TBMS, use Battery.StartJalmetecTimer instead.
        /// </summary>
        JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name);
        /// <summary>
        /// Periodic overload; the overload without period runs once.
        /// </summary>
        JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name);

        /// <summary>
        /// Do not use, depecrated. 
        /// On a TBMS, use Battery.StartJalmetecThread instead.
        /// </summary>
        JalmetecThread StartJalmetecThread(Action<JalmetecThread> run, string name);

        #region Versions 

        DeviceVersion DeviceVersion { get; }

        /// <summary>
        /// Returns the validity state of this device.
        /// </summary>
        DeviceValidity DeviceAuthentication { get; }

        DeviceRatings DeviceRatings { get; }

        DeviceLicense License { get; }

        ICalibrationData CalibrationData { get; }

        #endregion

        string Name { get; set; }
        string FullName { get; }
        string UniqueIdentifier { get; }

        /// <summary>
        /// Gets this device's scanned prefixed serial.
        ///  Version info is always included.
        /// </summary>
        string ScannedSerial { get; }

        /// <summary>
        /// Gets this device's scanned prefixed serial number as passed to
        ///  the device. Version info is always included.
        /// </summary>
        string LicenseSerial { get; }

        string DeviceTypeName { get; }
        IDeviceInfo DeviceInfo { get; }
        DeviceUsbStatistics LastUsbStatistics { get; }
        DeviceBmsStatistics LastBmsStats { get; }
        DeviceIrqStatistics LastIrqStatistics { get; }
        TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics { get; }
        StreamStatisticsManager LocalUsbStatistics { get; }
        OrderedObjectQueueStatistics DataPacketStatistics { get; }
        StatisticsListViewManager InverterStatisticsManager { get; }
        DeviceErrorStatsNative LastErrorStats { get; }
        IDischargerStatus LastInverterStatus { get; }
        /// <summary>
        /// Spelled the same as ICommInterface.MeasurmentChannels.
        /// </summary>
        IMeasurementChannel[] MeasurmentChannels { get; }
        double BoardTemperatureNoDischarge { get; }
        /// <summary>
        /// Has a setter; VRefCorrectionChanged reports changes.
        /// </summary>
        double VRefCorrection { get; set; }

        bool IsDemoDevice { get; }
        bool CanCharge { get; }
        bool CanMeasureChargeCurrent { get; }
        bool CanDischarge { get; }
        bool IsConfigurableLoad { get; }
        bool CanMultiplyAdcBufferSize { get; }
        bool CanAccessBMS { get; }
        bool DoesAutonomeStatusUpdate { get; }

        /// <summary>
        /// When in bootloader mode, measurement members may not be usable.
        /// </summary>
        bool IsBootloader { get; }
    }
}
