using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Queue;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Performance;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.BA1000.Channels;
using BelnoRo.Devices.BA1000.Communication;
using BelnoRo.Devices.BA1000.Controller;
using BelnoRo.Devices.Inverters;
using DalteVo.Firmware.LibUSB;
using MadWizard.WinUSBNet;

namespace BelnoRo.Devices.BA1000
{
	/// <summary>
	/// The BA1000 analyzer on its WinUSB interface. Vendor control requests, named by their
	/// <see cref="DeviceSelect"/> code, read its version, calibration and licence, write its
	/// registers and carry the commands for its inverter and BMS bus; its bulk IN pipe delivers
	/// the channel reports and the inverter, BMS and raw sample replies (see DataReceived).
	/// </summary>
	public class Device : MeasurementDevice, IInverterComm, IBmsCommunication
	{
		internal const int VendorID = 0x088D;
		internal const int ProductID = 0x0026;
		private const string TypeName = "BA1000";
		private const int MaxChannels = 2;
		private const int InverterRetryCount = 2;
		private const int InverterTimeoutMs = 500;
		private const int BmsRetryCount = 2;
		private const int BmsTimeoutMs = 500;
		private const int MaxPacketBacklog = 8;
		private const int ReportBufferLength = 512;
		private const int VersionLength = 10;
		private const int CalibrationLength = 64;
		private const int LicenseLength = 18;
		private const int RawSampleRate = 10000;
		private const int BootloaderWaitSeconds = 30;
		private const string FirmwareFileExtension = ".fwbin";

		private const byte InverterResponseReport = 0x02;
		private const byte InverterAsyncReport = 0x03;
		private const byte BmsReport = 0x04;
		private const byte RawSamplesReport = 0x05;

		// The full scale of the 12-bit converter is 3.3 V; its 2.5 V reference reads 3103.03 counts.
		private const double AdcFullScale = 4096.0;
		private const double AdcVoltage = 3.3;
		private const double ReferenceVoltage = 2.5;
		private const double BatteryVoltageDivider = 30.0;
		private const double InverterHighVoltageDivider = 6.0;
		private const double InverterLowVoltageDivider = 2.0;
		private const double ChargeCurrentFullScale = 10.0;
		private const double DischargeCurrentFullScale = 50.0;

		private readonly DeviceChannel[] _channels = new DeviceChannel[MaxChannels];
		internal readonly BMSCommunication[] _bmsInterface = new BMSCommunication[MaxChannels];
		private readonly int[,] _shadowRegisters = new int[MaxChannels, 2];
		private readonly int?[,] _sentRegisters = new int?[MaxChannels, 2];
		private readonly InverterCommunication _inverterComm;
		private readonly OrderedObjectQueue<ChannelDataArray> _dataQueue;

		private WinUSBDevice _usb;
		private CalibrationData _calibration = new CalibrationData(TypeName, TypeName);
		private DeviceVersion _version = DeviceVersion.CreateEmptyDeviceVersion();
		private DeviceLicense _license = DeviceLicense.CreateEmptyLicense();
		private AuthenticationResult? _authentication;
		private AuthenticationResult? _inverterAuthentication;
		private string _inverterValidationError;
		private IDischargerVersion _inverterVersion;
		private byte? _resetCounter;
		private double _boardTemperature;
		private bool _disposed;

		private Func<List<ushort[]>, bool> _rawSamples;
		private WAVGenrator _rawFile;
		private LableTrackGenerator _rawLabels;

		public Device(DeviceInfo deviceInfo) : base(deviceInfo, 0.0)
		{
			_inverterComm = new InverterCommunication(InverterRetryCount, InverterTimeoutMs, this);
			Inverter = DischargerVersion.V4.GetDriver(_inverterComm);
			Inverter.ValidationError += message =>
			{
				_inverterValidationError = message;
				Warning(Source.InverterCommunication, message);
			};
			_dataQueue = new OrderedObjectQueue<ChannelDataArray>(MaxPacketBacklog, byte.MaxValue, ProcessDataArray, array => array.Release(), array => array.Release());

			for (int c = 0; c < MaxChannels; c++)
			{
				_bmsInterface[c] = new BMSCommunication(BmsRetryCount, BmsTimeoutMs, this);
				_channels[c] = new DeviceChannel(c, this);
				_channels[c].SetCalibrationData(_calibration);
			}
		}

		#region Connection

		/// <summary>
		/// Opens the device and checks its calibration; only a calibrated device starts its
		/// reports and has its inverter authenticated, against the allowed inverter versions.
		/// </summary>
		public override void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> connected)
		{
			var usbDevice = USBDevice.GetDevices(ZalbenoBootloader.Guid).First(info => string.Equals(info.DevicePath, devicePath, StringComparison.OrdinalIgnoreCase));
			_usb = new WinUSBDevice(usbDevice);
			_deviceInfo.Reset(devicePath);

			_authentication = Authenticate();
			if (_authentication == AuthenticationResult.Successful)
			{
				StartJalmetecThread(ReadReports, TypeName + " reports");
				Inverter.Authenticate(InverterAuthenticated);
			}

			connected(this, _authentication.Value);
			if (_authentication == AuthenticationResult.Successful)
			{
				Reconnect(true);
			}
		}

		/// <summary>
		/// The version block holds the bootloader and firmware versions (major, minor), the
		/// firmware checksum and the hardware revision (major, minor); the licence block whether a
		/// licence is set and whether it is damaged, then its name.
		/// </summary>
		private AuthenticationResult Authenticate()
		{
			var version = ReadVendorCommand(DeviceSelect.GetVersionAndChecksum, 0, 0, VersionLength);
			var eeprom = ReadVendorCommand(DeviceSelect.EEPROM, 0, 0, CalibrationLength);
			var license = ReadVendorCommand(DeviceSelect.AuthenticationTransfe, 0, 0, LicenseLength);
			var resetCause = ReadRegister(Channel.A, RegisterIndex.ResetCause);
			var resetCount = ReadRegister(Channel.A, RegisterIndex.ResetCount);
			if (version?.Length != VersionLength || eeprom == null || license?.Length != LicenseLength || resetCause == null || resetCount == null)
			{
				return AuthenticationResult.AuthenticationTimedOut;
			}

			_version = new DeviceVersion(new Version(version[0], version[1]), new Version(version[2], version[3]), BitConverter.ToUInt32(version, 4),
										 resetCount.Value, ((ResetCause)resetCause).ToString(), "v" + new Version(version[8], version[9]).ToString(2), null, 0);
			_license = new DeviceLicense(license.Skip(2).ToArray(), license[0] != 0, license[1] != 0, SpecialFeatures.None, DeviceRatings);

			var calibration = new CalibrationData(TypeName, TypeName);
			var calibrated = calibration.Load(eeprom);
			_calibration = calibration;
			foreach (var channel in _channels)
			{
				channel.SetCalibrationData(calibration);
			}

			return calibrated ? AuthenticationResult.Successful : AuthenticationResult.CalibrationLost;
		}

		/// <summary>
		/// An inverter that is not allowed gets no discharge limits, so no discharge starts on it.
		/// </summary>
		private void InverterAuthenticated(AuthenticationResult result)
		{
			_inverterAuthentication = result;
			if (result == AuthenticationResult.Successful)
			{
				Info(Source.InverterCommunication, "Inverter authenticated: {0}", Inverter.Version);
				return;
			}

			foreach (var channel in _channels)
			{
				channel.InverterInitializeFailed(_inverterValidationError ?? result.ToString());
			}
		}

		private void ReadReports(JalmetecThread thread)
		{
			var usb = _usb;
			var buffer = new byte[ReportBufferLength];
			try
			{
				while (thread.Sleep(0))
				{
					if (usb.Interfaces[0].InPipe.Read(buffer) > 0)
					{
						DataReceived(buffer);
					}
				}
			}
			catch (Exception) when (!_deviceInfo.IsConnected)
			{
				// The device was closed under the pending read.
			}
		}

		/// <summary>
		/// One transfer of the bulk IN pipe; its first byte tells the report: a channel report, an
		/// inverter reply or asynchronous status ([type, packet ID, follow ID, length, data]), a BMS
		/// reply ([type, channel, action, register, count, result, data]) or raw samples ([type,
		/// count, two spare bytes, then count pairs of 16-bit samples of the two raw channels]).
		/// </summary>
		internal void DataReceived(byte[] report)
		{
			switch (report[0])
			{
				case ChannelReportPacket.ReportType:
					var packet = new ChannelReportPacket(report);
					if (_resetCounter.HasValue && _resetCounter != packet.ResetCounter)
					{
						// The firmware restarted: its packet counter and sums start again.
						_dataQueue.Reset();
						Reconnect(false);
						foreach (var channel in _channels)
						{
							channel.Reconnected(true);
						}
					}
					_resetCounter = packet.ResetCounter;

					var receivedTime = DateTime.UtcNow;
					var array = ObjectPool.New<ChannelDataArray>();
					array.SetData(ref receivedTime, packet);
					_dataQueue.Add(array);
					break;
				case InverterResponseReport:
				case InverterAsyncReport:
					var inverterPacket = new InverterDataPacket(report[0] == InverterResponseReport ? DischargerCommType.Response : DischargerCommType.AsyncStatus,
																report[1], report[2], report.Skip(4).Take(report[3]).ToArray());
					if (_inverterComm.IsSanit(inverterPacket))
					{
						Inverter.ProcessData(inverterPacket);
					}
					break;
				case BmsReport:
					var reply = new DataPacket { nDevice = report[1], nReadWrite = report[2], nStartAddress = report[3], nCount = report[4], ErrorCode = (FailureCode)report[5] };
					reply.Data = reply.nCount > 0 ? report.Skip(6).Take(reply.nCount).ToArray() : new[] { report[5] };
					var bmsChannel = reply.nDevice & ~0x20;
					if (bmsChannel < MaxChannels)
					{
						_bmsInterface[bmsChannel].Response(reply);
					}
					break;
				case RawSamplesReport:
					var samples = Enumerable.Range(0, report[1]).Select(i => new[] { BitConverter.ToUInt16(report, 4 + i * 4), BitConverter.ToUInt16(report, 6 + i * 4) }).ToList();
					if (_rawSamples?.Invoke(samples) == false)
					{
						StopRawSampleDump();
					}
					break;
			}
		}

		private void ProcessDataArray(ChannelDataArray array, bool outOfOrder)
		{
			try
			{
				var points = array.Channels;
				_boardTemperature = points[0].BoardTemperature;
				for (int c = 0; c < MaxChannels; c++)
				{
					_channels[c].AddDataPoint(points[c]);
				}
			}
			finally
			{
				array.Release();
			}
		}

		protected override void Disconnect(string source)
		{
			Inverter.Offline();
			foreach (var channel in _channels)
			{
				channel.Disconnected(source);
			}
			Interlocked.Exchange(ref _usb, null)?.Dispose();
		}

		protected override void DriverReset(bool hardwareReset)
		{
			foreach (var channel in _channels)
			{
				channel.Stop();
			}
			if (hardwareReset)
			{
				SendVendorCommand(DeviceSelect.RebootDevice, 0, 0, null);
			}
		}

		protected override void SetSimulationMode(bool enabled)
		{
			// The analyzer has no simulation of its own.
		}

		protected override bool CanReconnect => true;

		/// <summary>
		/// The firmware restarts as its WinUSB bootloader, found by the vendor ID and the serial;
		/// the update takes the newest file of the firmware folder.
		/// </summary>
		protected override void DoUpdateTester()
		{
			var serial = DeviceInfo.SerialString;
			if (!SendVendorCommand(DeviceSelect.RebootToBootloader, 0, 0, null))
			{
				return;
			}

			Utils.StartGlobalThread(() =>
			{
				for (int second = 0; second < BootloaderWaitSeconds; second++)
				{
					Thread.Sleep(1000);
					var found = ZalbenoBootloader.GetBootloaders(VendorID);
					var communication = found.FirstOrDefault(b => b.SerialNumber == serial);
					foreach (var other in found.Where(b => b != communication))
					{
						other.Dispose();
					}
					if (communication == null) continue;

					var bootloader = new JalmetecWinUsbBootloader(Path.Combine(Utils.ApplicationPath, "FirmwareFiles"), FirmwareFileExtension, communication);
					bootloader.Update(bootloader.CreateProgressMonitor(TypeName + " " + serial), (result, information) =>
					{
						Logger.Info(Source.BootloaderCommunication, "{0} {1} firmware update: {2}", TypeName, serial, result);
						bootloader.Dispose();
					});
					return;
				}
				Logger.Error(Source.BootloaderCommunication, "{0} {1}: no bootloader appeared", TypeName, serial);
			}, TypeName + " firmware update");
		}

		protected override void DoUpdateInverter()
		{
			if (!Inverter.UpdateFirmware(() => Info(Source.InverterCommunication, "Inverter firmware updated")))
			{
				Warning(Source.InverterCommunication, "The inverter takes no firmware update");
			}
		}

		protected override void Dispose(bool disposing)
		{
			_disposed = true;
			StopRawSampleDump();
			Interlocked.Exchange(ref _usb, null)?.Dispose();
			_inverterComm.Dispose();
			foreach (var bms in _bmsInterface)
			{
				bms.Dispose();
			}
			foreach (var channel in _channels)
			{
				channel.Dispose();
			}
		}

		/// <summary>
		/// Reports are only processed while the device lives and its calibration can be used.
		/// </summary>
		internal bool IsValid() => !_disposed && _calibration.IsValid;

		#endregion

		#region Transfers

		private bool SendVendorCommand(DeviceSelect request, int value, int index, byte[] data)
		{
			var usb = _usb;
			try
			{
				usb?.ControlOut(WinUSBDevice.VENDOR_REQUEST, (byte)request, value, index, data ?? new byte[0]);
				return usb != null;
			}
			catch (Exception exception)
			{
				LogException(Source.DeviceManager, exception, Utils.Format("{0} ({1}, {2}) failed", request, value, index));
				return false;
			}
		}

		private byte[] ReadVendorCommand(DeviceSelect request, int value, int index, int length)
		{
			try
			{
				return _usb?.ControlIn(WinUSBDevice.IN_REQUEST | WinUSBDevice.VENDOR_REQUEST, (byte)request, value, index, length);
			}
			catch (Exception exception)
			{
				LogException(Source.DeviceManager, exception, Utils.Format("{0} ({1}, {2}) failed", request, value, index));
				return null;
			}
		}

		/// <summary>
		/// A register of a channel is a 16-bit word, addressed by its index and the channel.
		/// </summary>
		private bool WriteRegister(Channel channel, RegisterIndex register, int value) =>
			SendVendorCommand(DeviceSelect.ChannelRegister, (int)register, (int)channel, BitConverter.GetBytes((ushort)value));

		private int? ReadRegister(Channel channel, RegisterIndex register)
		{
			var data = ReadVendorCommand(DeviceSelect.ChannelRegister, (int)register, (int)channel, 2);
			return data?.Length == 2 ? BitConverter.ToUInt16(data, 0) : (int?)null;
		}

		#endregion

		#region Registers

		/// <summary>
		/// Relays and LEDs are kept in shadow registers; SendRegisters writes them.
		/// </summary>
		internal bool SetRelays(Channel channel, RelayRegister relays)
		{
			_shadowRegisters[(int)channel, (int)RegisterIndex.Relays] = (int)relays;
			return true;
		}

		internal void SetLeds(Channel channel, LedRegister leds)
		{
			_shadowRegisters[(int)channel, (int)RegisterIndex.LEDs] = (int)leds;
		}

		/// <summary>
		/// Writes the shadow registers that changed since they were last written, or all of them
		/// with force.
		/// </summary>
		internal bool SendRegisters(Channel channel, bool force = false)
		{
			bool result = true;
			foreach (var register in new[] { RegisterIndex.Relays, RegisterIndex.LEDs })
			{
				var value = _shadowRegisters[(int)channel, (int)register];
				if (!force && _sentRegisters[(int)channel, (int)register] == value) continue;

				if (WriteRegister(channel, register, value))
				{
					_sentRegisters[(int)channel, (int)register] = value;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the relay and LED registers back; one that differs from its shadow is written
		/// again.
		/// </summary>
		internal void CheckShadowRegisters(Channel channel)
		{
			foreach (var register in new[] { RegisterIndex.Relays, RegisterIndex.LEDs })
			{
				var value = ReadRegister(channel, register);
				var shadow = _shadowRegisters[(int)channel, (int)register];
				if (value == null || value == shadow) continue;

				Warning(Source.DeviceManager, "{0} {1} register reads {2} instead of {3}", channel, register, value, shadow);
				_sentRegisters[(int)channel, (int)register] = null;
			}
			SendRegisters(channel);
		}

		internal void ReadResetRegisters(Action<byte, byte> callback)
		{
			var cause = ReadRegister(Channel.A, RegisterIndex.ResetCause);
			var count = ReadRegister(Channel.A, RegisterIndex.ResetCount);
			if (cause != null && count != null)
			{
				callback((byte)cause, (byte)count);
			}
		}

		/// <summary>
		/// BMS communication of a channel is only allowed while the channel is idle.
		/// </summary>
		internal void UpdateBmsCommunicationAllowed()
		{
			for (int c = 0; c < MaxChannels; c++)
			{
				_bmsInterface[c].CommunicationBlocked = _channels[c].CurrentState != InternalSlotState.Idle;
			}
		}

		internal void SendHardwareData(ChannelDataQueue queue)
		{
			OnHardwareData(new HardwareData { DischargerHighV = queue.DischargerHighVoltage, DischargerLowV = queue.DischargerLowVoltage });
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Battery side voltage of counts measured against the reference counts.
		/// </summary>
		internal static double ConvertCountsToVoltage(double counts, double vRefCounts) => counts * ReferenceVoltage / vRefCounts * BatteryVoltageDivider;

		/// <summary>
		/// The following take counts already scaled by the analog input gain.
		/// </summary>
		internal static double ConvertCountsToBatteryVoltage(double counts) => counts * AdcVoltage / AdcFullScale * BatteryVoltageDivider;

		internal static double ConvertCountsToChargeCurrent(double counts) => counts * ChargeCurrentFullScale / AdcFullScale;

		internal double ConvertCountsToDischargeCurrent(double counts) => counts * DischargeCurrentFullScale / AdcFullScale;

		internal static double ConvertCountsToInverterHighV(double counts) => counts * AdcVoltage / AdcFullScale * InverterHighVoltageDivider;

		internal static double ConvertCountsToInverterLowV(double counts) => counts * AdcVoltage / AdcFullScale * InverterLowVoltageDivider;

		internal static double ConvertCountsToLedDetect(double counts) => counts * AdcVoltage / AdcFullScale;

		#endregion

		#region Inverter

		internal IInverter Inverter { get; }

		internal int InverterTemperaturePercentage => Inverter.TemperaturePercentage;

		internal bool IsDischargerSlot(Channel channel) => Inverter.UsedChannel == channel;

		internal bool GetDischargerStatus(Action<object, IDischargerStatus> callback) => Inverter.GetStatus(callback);

		internal bool SetDischargeCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback) => Inverter.SetCurrent(current, options, callback);

		/// <summary>
		/// The limits of the device ratings are the inverter's licence to discharge; only an
		/// inverter that passed its authentication gets them.
		/// </summary>
		internal bool SetDischargeLimits(DischargeOptions options, Action<object, IDischargerStatus> callback)
		{
			if (_inverterAuthentication != AuthenticationResult.Successful)
			{
				return false;
			}

			var ratings = DeviceRatings;
			return Inverter.SetLimits(ratings.ContinuesDischargeCurrent, ratings.DischargeCurrentPeak, ratings.MaximumPower, ratings.MaximumPowerPeak,
									  options?.MinDischargeVoltage ?? 0.0, callback);
		}

		void IInverterComm.VersionChanged(IDischargerVersion version)
		{
			_inverterVersion = version;
			OnVersionChanged();
		}

		public bool SendInverterCommand(IInverterTransaction transaction) =>
			SendVendorCommand(DeviceSelect.InverterTransfer, transaction.PacketID, 0, transaction.Data);

		public bool QueueInverterCommand(byte[] data, Action<object, IDischargerBootloader> callback) => _inverterComm.SendCommand(data, callback);

		public bool QueueInverterCommand(string data, Action<object, IDischargerBootloader> callback) => _inverterComm.SendCommand(data, callback);

		public void OnAsyncInverterMessageReceived(InverterResponse response) => OnInverterResponseReceived(response);

		/// <summary>
		/// No inverter firmware is listed as allowed for the BA1000, so none passes the check.
		/// </summary>
		public AllowedFirmwareVersions[] AllowedInverterVersions { get; } = new AllowedFirmwareVersions[0];

		public AllowedInverterVersion AllowedInverter { get; } = new AllowedInverterVersion(new Version[0], null, null);

		/// <summary>
		/// The discharger found from the supply voltages that channel A reads.
		/// </summary>
		public DischargerVersion DischargerVersion => _channels[0].DischargerVersion;

		public string DischargerFirmwareFileName => "BA1000Inverter.bin";

		public string DischargerBootloaderFileName => "BA1000InverterBootloader.bin";

		public string DeviceTypeString => TypeName;

		public override IDischargerStatus LastInverterStatus => Inverter.LastStatus;

		public override TransactionManagerStatistics<BaseInverterTransaction> LastInverterCommStatistics => _inverterComm.Statistics;

		#endregion

		#region BMS

		internal bool BMSClaimChannel(Channel channel, IBMSClient client) => _bmsInterface[(int)channel].ClaimChannel(channel, client);

		internal bool BMSReleaseChannel(Channel channel, IBMSClient client) => _bmsInterface[(int)channel].ReleaseChannel(channel, client);

		internal bool BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length, Action<object, IBMSResponse> callback) =>
			_bmsInterface[(int)channel].Read(channel, config, register, length, callback);

		internal bool BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data, Action<object, IBMSResponse> callback) =>
			_bmsInterface[(int)channel].Write(channel, config, register, data, callback);

		internal bool BMSWriteRead(Channel channel, BMSChannelConfiguration config, int register, byte[] writeData, int readLength, Action<object, IBMSResponse> callback) =>
			_bmsInterface[(int)channel].WriteRead(channel, config, register, writeData, readLength, callback);

		/// <summary>
		/// Writes the bus configuration into the channel's BMS registers.
		/// </summary>
		internal bool BMSChannelReset(Channel channel, BMSChannelConfiguration config)
		{
			var baudrate = BitConverter.GetBytes(config.Baudrate);
			var registers = new[]
			{
				Tuple.Create(RegisterIndex.BMSMode, (int)config.Mode),
				Tuple.Create(RegisterIndex.BMSBatteryAddress, (int)config.BusAddress),
				Tuple.Create(RegisterIndex.BMSInternalNackRetries, (int)config.InternalNackRetryCount),
				Tuple.Create(RegisterIndex.UartBaudRate1, (int)baudrate[0]),
				Tuple.Create(RegisterIndex.UartBaudRate2, (int)baudrate[1]),
				Tuple.Create(RegisterIndex.UartBaudRate3, (int)baudrate[2]),
				Tuple.Create(RegisterIndex.UartBaudRate4, (int)baudrate[3]),
				Tuple.Create(RegisterIndex.UartStopBits, (int)config.StopBits),
				Tuple.Create(RegisterIndex.UartTimeout, (int)config.Timeout5MS)
			};
			return registers.All(register => WriteRegister(channel, register.Item1, register.Item2));
		}

		/// <summary>
		/// A bus request: the action as value, the channel as index, then the bus address, the
		/// register, the length and the bytes to write; the reply comes as a BMS report.
		/// </summary>
		private bool SendBmsCommand(Channel channel, BMSAction action, BMSChannelConfiguration config, int register, int length, byte[] data) =>
			SendVendorCommand(DeviceSelect.BMSRegisters, (int)action, (int)channel, new[] { config.BusAddress, (byte)register, (byte)length }.Concat(data ?? new byte[0]).ToArray());

		bool IBmsCommunication.BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length) =>
			SendBmsCommand(channel, BMSAction.Read, config, register, length, null);

		bool IBmsCommunication.BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data) =>
			SendBmsCommand(channel, BMSAction.Write, config, register, data.Length, data);

		bool IBmsCommunication.BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte[] data, int readLength) =>
			SendBmsCommand(channel, BMSAction.WriteRead, config, 0, readLength, data);

		#endregion

		#region Raw samples

		public override AdcChannel[] Channels => (AdcChannel[])Enum.GetValues(typeof(AdcChannel));

		/// <summary>
		/// The samples go to the callback, or without one into a two-channel WAV file with its
		/// label track beside it.
		/// </summary>
		public override void StartRawSampleDump(AdcChannel channelA, AdcChannel channelB, string filePath = null, Func<List<ushort[]>, bool> dataCallback = null)
		{
			StopRawSampleDump();
			if (dataCallback == null)
			{
				var file = _rawFile = new WAVGenrator(filePath + ".wav", 2, RawSampleRate);
				_rawLabels = new LableTrackGenerator(file);
				dataCallback = samples =>
				{
					file.AddSample(samples);
					return true;
				};
			}
			_rawSamples = dataCallback;

			WriteRegister(Channel.A, RegisterIndex.RawChannelA, (int)channelA);
			WriteRegister(Channel.A, RegisterIndex.RawChannelB, (int)channelB);
			SendVendorCommand(DeviceSelect.RawADCMode, 1, 0, null);
		}

		/// <summary>
		/// A new label ends the labels before it.
		/// </summary>
		public override void StoreRawLabel(bool valueItem, string label)
		{
			_rawLabels?.LablesFinished();
			_rawLabels?.StartLable(valueItem, label);
		}

		public override void StopRawSampleDump()
		{
			_rawSamples = null;
			SendVendorCommand(DeviceSelect.RawADCMode, 0, 0, null);
			_rawLabels?.LablesFinished();
			_rawLabels?.Close();
			_rawFile?.Close();
			_rawLabels = null;
			_rawFile = null;
		}

		#endregion

		#region Identity and ratings

		/// <summary>
		/// Static, so that the driver publishes them before a device exists.
		/// </summary>
		internal static DeviceRatings HighestDeviceRatings => new DeviceRatings(2100, 2100, 99, 21, 7, 1, 40, 45, 1, 1);

		public override DeviceRatings DeviceRatings => HighestDeviceRatings;

		public override DeviceVersion DeviceVersion =>
			new DeviceVersion(_version.Bootloader, _version.Firmware, _version.FirmwareChecksum, _version.ResetCount, _version.ResetFlags, _version.RevisionString,
							  _inverterVersion?.FirmwareVersion ?? new Version(0, 0), _inverterVersion?.CheckSum ?? 0);

		public override DeviceLicense License => _license;

		public override DeviceValidity DeviceAuthentication
		{
			get
			{
				if (_authentication == null) return DeviceValidity.Authenticating;
				if (_authentication != AuthenticationResult.Successful) return DeviceValidity.InvalidDevice;
				return _license.IsSet && !_license.IsCorrupted ? DeviceValidity.ProfessionalDevice : DeviceValidity.BasicDevice;
			}
		}

		public override ICalibrationData CalibrationData => _calibration;

		public override string ScannedSerial => _calibration.ScannedSerial;

		public override string LicenseSerial => _calibration.LicenseSerial;

		public override string DeviceTypeName => TypeName;

		public override IMeasurementChannel[] MeasurmentChannels
		{
			get
			{
				return _channels;
			}
		}

		public override OrderedObjectQueueStatistics DataPacketStatistics => _dataQueue.Statistics;

		public override double BoardTemperatureNoDischarge => _boardTemperature;

		public override bool IsDemoDevice => false;

		public override bool CanCharge => true;

		public override bool CanMeasureChargeCurrent => true;

		public override bool CanDischarge => true;

		public override bool IsConfigurableLoad => false;

		public override bool CanAccessBMS => true;

		public override bool DoesAutonomeStatusUpdate => true;

		public override bool IsBootloader => false;

		#endregion
	}
}
