/*
 * Wraps a single driver device that must support both charging and discharging. It keeps the
 * device's identity, user-given name, and simulation and debug-trace switches across reconnects.
 * Each hook checks that the new instance reports the same unique identifier, then replays the
 * stored name and both flags onto it. Most members forward to the current device, and the
 * statistics fall back to empty objects while no device has been hooked.
 */
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Performance;

namespace BelnoRo.Logic.Devices
{
	internal class SingleMeasurementDevice : AManagedMeasurementDevice
	{
		/// <summary>
		/// Key under which the device name is persisted, one entry per unique identifier: LOC_
		/// followed by the identifier.
		/// </summary>
		private const string PersistentVariableLocationFormat = "LOC_{0}";
		/// <summary>
		/// Separate from the base class field of the same name. It is set only in PreHookDevice, so
		/// it stays null from construction until the first HookDevice call.
		/// </summary>
		private IDevice _device;
		private readonly string _uniqueIdentifier;
		/// <summary>
		/// Volatile, so a flag written on one thread is seen by reads on another. Both flags are
		/// replayed onto each newly hooked device.
		/// </summary>
		private volatile bool _deviceSimulation;
		private volatile bool _debugTracing;

		public SingleMeasurementDevice(IDevice dev)
		{
			// Devices lacking either direction are rejected before any slot is built.
			if(!dev.CanCharge || !dev.CanDischarge)
				throw new InvalidDeviceException(dev, true);

			_uniqueIdentifier = dev.UniqueIdentifier;
			CreateBatterySlots(dev);
		}

		protected override bool PreHookDevice(IDevice device)
		{
			// A new device instance is accepted only if it reports the identifier this wrapper was
			// built for; otherwise the exception stops the hook.
			if (!_uniqueIdentifier.Equals(device.UniqueIdentifier))
				throw new InvalidDeviceException(_uniqueIdentifier, device.UniqueIdentifier);

			_device = device;
			SetDeviceSettings();
			return true;
		}

		private void SetDeviceSettings()
		{
			// Restores the persisted name and then reapplies the last chosen modes, so settings
			// made before a reconnect survive it.
			_device.Name = GetStoredDeviceName();
			_device.SimulationMode(_deviceSimulation);
			_device.DebugTrace(_debugTracing);
		}

		private string GetStoredDeviceName()
		{
			return PersistentVariableHandler.GetValue(Utils.GetAssemblyGuid(), Utils.Format(PersistentVariableLocationFormat, UniqueIdentifier));
		}

		internal override void ResetDevices()
		{
			_device.Reset(false);
		}

	    public override string UniqueIdentifier => _uniqueIdentifier;

	    public override void Dispose()
		{
			base.Dispose();
			// The base disposes the slots first, then the device gets a reset with false; the null
			// check covers a device that was never hooked.
			_device?.Reset(false);
		}

	    public override void SimulationMode(bool enabled)
	    {
		    // The change must be read before the field is overwritten.
		    var changed = _deviceSimulation != enabled;
		    _deviceSimulation = enabled;
		    _device.SimulationMode(enabled);
		    OnSimulationModeChanged(changed);
	    }

	    public override void DebugTrace(bool enabled)
	    {
		    var changed = _debugTracing != enabled;
		    _debugTracing = enabled;
		    _device.DebugTrace(enabled);
		    OnDebugTracesChanged(changed);
		}

	    public override void UpdateTesterFirmware()
	    {
			_device.UpdateTesterFirmware();
	    }

	    public override void UpdateInverterFirmware()
	    {
			_device.UpdateInverterFirmware();
	    }

	    public override void HardReset()
	    {
			// Passes true, unlike the false used by ResetDevices and Dispose.
			_device.Reset(true);
	    }

	    public override DeviceVersion DeviceVersion => _device.DeviceVersion;

		public override DeviceValidity DeviceAuthentication => _device.DeviceAuthentication;

		public override DeviceRatings DeviceRatings => _device.DeviceRatings;

        public override DeviceLicense License => _device.License;

	    public override string Name
	    {
		    get => _device.Name;
		    set
		    {
			    // Compared before writing so the event fires only on a real change; the name is
			    // persisted even when it is unchanged.
			    var nameChanged = _device.Name != value;
			    _device.Name = value;
			    SaveDeviceName(value);
			    OnNameChanged(nameChanged);
		    }
	    }

	    private void SaveDeviceName(string value)
	    {
		    PersistentVariableHandler.TrySetValue(Utils.GetAssemblyGuid(), Utils.Format(PersistentVariableLocationFormat, UniqueIdentifier), value);
	    }

	    public override string FullName => _device.FullName;

		public override IDeviceInfo DeviceInfo => _device.DeviceInfo;

	    public override IDevice BaseDevice => _device;

	    /// <summary>
	    /// The ?? fallbacks give callers an empty statistics object instead of null before the
	    /// first hook.
	    /// </summary>
	    public override DeviceUsbStatistics LastUsbStatistics => _device?.LastUsbStatistics ?? new DeviceUsbStatistics();

		public override DeviceBmsStatistics LastBmsStats => _device?.LastBmsStats ?? new DeviceBmsStatistics();

	    public override DeviceIrqStatistics LastIrqStatistics => _device?.LastIrqStatistics ?? new DeviceIrqStatistics();

	    public override TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics => _device?.LastInverterCommStatistics ?? new TransactionManagerStatistics<BaseInverterTransaction>();

	    public override StreamStatisticsManager LocalUsbStatistics => _device?.LocalUsbStatistics ?? new StreamStatisticsManager();

	    public override DeviceErrorStatsNative LastErrorStats => _device?.LastErrorStats ?? new DeviceErrorStatsNative();

	    public override bool IsDemoDevice => _device.IsDemoDevice;

	    public override double BoardTemperatureNoDischarge => _device.BoardTemperatureNoDischarge;

	    public override double VRefCorrection
	    {
		    get { return _device.VRefCorrection; }
		    set { _device.VRefCorrection = value; }
	    }
    }
}
