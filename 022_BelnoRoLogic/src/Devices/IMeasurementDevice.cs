using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;

namespace BelnoRo.Logic.Devices
{
    /// <summary>
    /// An analyzer as the slots and the UI see it, with one battery slot per measurement channel
    /// (AManagedMeasurementDevice); analyzers sort by name (the support information lists them so).
    /// </summary>
    public interface IMeasurementDevice : ILogger, IComparable<IMeasurementDevice>
    {
        IBatterySlot[] BatterySlots { get; }

        event Action NameChanged;
        event Action DebugTracesChanged;
        event Action SimulationModeChanged;
        event Action<IHardwareData> HardwareDataUpdated;
        event Action<string> DeviceLogMessage;
        event Action<double> VRefCorrectionChanged;

        DeviceUsbStatistics LastUsbStatistics { get; }
        DeviceErrorStatsNative LastErrorStats { get; }
        DeviceBmsStatistics LastBmsStats { get; }
        DeviceIrqStatistics LastIrqStatistics { get; }
        TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics { get; }
        StreamStatisticsManager LocalUsbStatistics { get; }

        void SimulationMode(bool enabled);
        void DebugTrace(bool enabled);
        void UpdateTesterFirmware();
        void UpdateInverterFirmware();
        void HardReset();

        DeviceVersion DeviceVersion { get; }
        DeviceValidity DeviceAuthentication { get; }
        DeviceRatings DeviceRatings { get; }
        DeviceLicense License { get; }
        string Name { get; set; }
        string FullName { get; }
        string UniqueIdentifier { get; }
        IDeviceInfo DeviceInfo { get; }
        IDevice BaseDevice { get; }
        bool IsDemoDevice { get; }
        double BoardTemperatureNoDischarge { get; }
        double VRefCorrection { get; set; }
    }
}
