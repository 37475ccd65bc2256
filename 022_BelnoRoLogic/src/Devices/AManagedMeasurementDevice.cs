/*
 * Base for a measurement device that wraps a driver-level IDevice and exposes one BatterySlot per
 * measurement channel. A subclass must call CreateBatterySlots first and then HookDevice for each
 * connected device instance. HookDevice asks the subclass through PreHookDevice whether to accept
 * the instance; if it does, the existing slots are reconnected to the new channels. Logging, the
 * filter and the hardware, log and VRef events go to the last hooked device. The name, trace and
 * simulation events fire only when a subclass reports a real change.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;

namespace BelnoRo.Logic.Devices
{
	internal abstract class AManagedMeasurementDevice : IMeasurementDevice, ILogger, IComparable<IMeasurementDevice>, IDisposable, IComparable<AManagedMeasurementDevice>
	{
		/// <summary>
		/// Indexed like the device's MeasurmentChannels, so a slot keeps its position across
		/// reconnects.
		/// </summary>
		private BatterySlot[] _batterySlots;
		/// <summary>
		/// Set by CreateBatterySlots and replaced on each accepted HookDevice; every forwarding
		/// member below reads it.
		/// </summary>
		private IDevice _device;

		protected abstract bool PreHookDevice(IDevice device);

		internal abstract void ResetDevices();

		protected void CreateBatterySlots(IDevice device)
		{
			if(device == null)
				throw new ArgumentNullException("device");

			_device = device;
			// One slot per channel: a device with four measurement channels gets slots 0 to 3,
			// each created for the channel at the same index.
			_batterySlots = new BatterySlot[device.MeasurmentChannels.Length];
			for (int i = 0; i < device.MeasurmentChannels.Length; i++)
			{
				_batterySlots[i] = BatterySlot.CreateDeviceBatterySlot(this, device.MeasurmentChannels[i]);
			}
		}

		internal void HookDevice(IDevice device)
		{
			// The loop below indexes into existing slots, so the slot array has to be built before
			// any hook.
			if (_batterySlots == null)
				throw new Exception("No battery slots created before HookDevice has been called (See CreateBatterySlots(IDevice))");

			// If the subclass refuses the device, nothing changes and the slots stay bound to the
			// previous device.
			var switchOK = PreHookDevice(device);
			if (switchOK)
			{
				_device = device;
				for (int i = 0; i < _batterySlots.Length; i++)
				{
					// Null entries are skipped. Each remaining slot is attached to the channel at
					// its own index, taken as ICombinedChannel; the as cast yields null for any
					// other channel type.
					if (_batterySlots[i] != null)
						_batterySlots[i].Connected(this, device.MeasurmentChannels[i] as ICombinedChannel);
				}
			}
		}

		internal void UpdateBatterySlot(BatterySlot slot, IChannel channel)
		{
			// The channel ID serves as the array index, so IDs must match channel positions and
			// fall within the slot array.
			_batterySlots[(int)channel.ID] = slot;
		}

		public IBatterySlot[] BatterySlots { get { return _batterySlots; } }

		public event Action NameChanged;

		/// <summary>
		/// Subclasses pass whether the value really changed, so rewriting the same value notifies
		/// no one.
		/// </summary>
		protected virtual void OnNameChanged(bool changed)
		{
			if (changed)
				NameChanged?.Invoke();
		}

		public event Action DebugTracesChanged;

		protected virtual void OnDebugTracesChanged(bool changed)
		{
			if (changed)
				DebugTracesChanged?.Invoke();
		}

		public event Action SimulationModeChanged;

		protected virtual void OnSimulationModeChanged(bool changed)
		{
			if (changed)
				SimulationModeChanged?.Invoke();
		}

		/// <summary>
		/// Subscriptions go straight to the base device last hooked; a listener subscribed before a
		/// reconnect stays with the earlier instance.
		/// </summary>
		public event Action<IHardwareData> HardwareDataUpdated
		{
			add { _device.HardwareData += value; }
			remove { _device.HardwareData -= value; }
		}

		public event Action<string> DeviceLogMessage
		{
			add { _device.DeviceLogMessage += value; }
			remove { _device.DeviceLogMessage -= value; }
		}

		public event Action<double> VRefCorrectionChanged
		{
			add { _device.VRefCorrectionChanged += value; }
			remove { _device.VRefCorrectionChanged -= value; }
		}

		public virtual DeviceUsbStatistics LastUsbStatistics { get; }
		public virtual DeviceErrorStatsNative LastErrorStats { get; }
		
		internal bool DischargerLocked { get; set; }

		public abstract void SimulationMode(bool enabled);

		public abstract void DebugTrace(bool enabled);

		public abstract void UpdateTesterFirmware();

		public abstract void UpdateInverterFirmware();

		public abstract void HardReset();

		public virtual void Dispose()
		{
			// Disposes every slot; what happens to the wrapped device is left to subclasses.
			foreach (var slot in _batterySlots)
				slot.Dispose();
		}
	
		public abstract DeviceVersion DeviceVersion { get; }

	    public abstract DeviceValidity DeviceAuthentication { get; }

        public abstract DeviceRatings DeviceRatings { get; }

		public abstract DeviceLicense License { get; }

		public abstract string Name { get; set; }

		public abstract string FullName { get; }

		public abstract string UniqueIdentifier { get; }

		public abstract IDeviceInfo DeviceInfo { get; }

		public abstract IDevice BaseDevice { get; }
		
		public virtual DeviceBmsStatistics LastBmsStats { get; } =new DeviceBmsStatistics();

		public virtual DeviceIrqStatistics LastIrqStatistics { get; }=new DeviceIrqStatistics();

		public abstract TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics { get; }

		public abstract StreamStatisticsManager LocalUsbStatistics { get; }

		public abstract bool IsDemoDevice { get; }
		public abstract double BoardTemperatureNoDischarge { get; }
		public abstract double VRefCorrection { get; set; }

		/// <summary>
		/// Sorts devices by name; a device without one (the default) comes first.
		/// </summary>
		public int CompareTo(AManagedMeasurementDevice other) => string.Compare(Name, other.Name);
		public int CompareTo(IMeasurementDevice other) => string.Compare(Name, other.Name);

		/// <summary>
		/// Each logging call goes to the currently hooked device, so messages follow a reconnect.
		/// </summary>
		public void Debug(Source source, string format, params object[] args) => _device.LogDebug(source, format, args);

		public void Info(Source source, string format, params object[] args) => _device.LogInfo(source, format, args);

		public void Warning(Source source, string format, params object[] args) => _device.LogWarning(source, format, args);

		public void Error(Source source, string format, params object[] args) => _device.LogError(source, format, args);

		public void LogException(Source source, Exception exception) => _device.Log(source, exception);

		public void LogException(Source source, Exception exception, string message) => _device.Log(source, exception, message);

		public void LogException(Source source, Exception exception, string message, Level level) => _device.Log(source, exception, message, level);

		public LogFilter Filter { get { return _device.Filter; } set { _device.Filter = value; } }
	}
}
