using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.USB;
using BelnoRo.Devices.BA750.Channels;
using BelnoRo.Devices.BA750.Communication;
using BelnoRo.Devices.BA750.Licenses;
using BelnoRo.Devices.Inverters;

namespace BelnoRo.Devices.BA750
{
	/// <summary>
	/// The BA-750 on its HID firmware: two channels and one inverter. Every report is 64 bytes and
	/// starts with its ReportId; requests carry up to 7 header bytes from byte 1 and their data
	/// from byte 8. The device streams channel reports on its own and answers the identity request
	/// with the identity, calibration and licence reports, in that order. The licence report's
	/// challenge is checked against the licence table; without a match the fallback licence sets
	/// the limits.
	/// </summary>
	public class Device : MeasurementDevice, IHidDeviceHandler, IInverterComm, IBmsCommunication
	{
		internal const string DeviceType = "BA-750";
		private const string SerialPrefix = "BA750";
		private const int MaxChannels = 2;
		private const int ReportLength = 64;
		private const int DataOffset = 8;
		private const int IdentityTimeoutMilliseconds = 5000;
		private const int InverterRetries = 3;
		private const int InverterTimeoutMilliseconds = 1000;
		private const int BmsRetries = 3;
		private const int BmsTimeoutMilliseconds = 250;
		private const int RawSampleRate = 10000;
		private const byte ResetCommand = 1;
		private const byte EnterBootloaderCommand = 2;

		/// <summary>
		/// ADC scaling: 12-bit counts of a 3.3 V supply, the 2.5 V reference reading 3103 counts,
		/// and the dividers and shunt gains in front of the inputs.
		/// </summary>
		private const double ReferenceVoltage = 2.5;
		private const double SupplyVoltage = 3.3;
		private const double AdcCounts = 4096;
		private const double BatteryVoltageDivider = 23;
		private const double ChargeAmpsPerVolt = 2.5;
		private const double DischargeAmpsPerVolt = 12;
		private const double InverterLowVoltageDivider = 2;
		private const double InverterHighVoltageDivider = 5;

		/// <summary>
		/// Limits that do not come from the licence.
		/// </summary>
		private const double MaximumVoltage = 60;
		private const double MinimumVoltage = 18;
		private const double MaximumChargeCurrent = 6;
		private const double MinimumDischargeCurrent = 0.25;

		private static readonly AllowedFirmwareVersions[] AllowedInverterFirmware = new AllowedFirmwareVersions[0];
		private static readonly AllowedInverterVersion AllowedInverterHardware = new AllowedInverterVersion(new Version[0], null, null);

		private readonly DeviceChannel[] _channels = new DeviceChannel[MaxChannels];
		internal readonly Dictionary<Channel, BMSCommunication> _bmsInterface = new Dictionary<Channel, BMSCommunication>();
		private readonly RelayRegister[] _relays = new RelayRegister[MaxChannels];
		private readonly LedRegister[] _leds = new LedRegister[MaxChannels];
		private readonly int[] _sentRegisters = { -1, -1 };
		private readonly ConcurrentQueue<Action<byte, byte>> _resetRegistersCallbacks = new ConcurrentQueue<Action<byte, byte>>();

		private HidDevice _hid;
		private Action<MeasurementDevice, AuthenticationResult> _connected;
		private JalmetecTimer _identityTimeout;
		private byte[] _identity;
		private IDischargerVersion _inverterFirmware;
		private CalibrationData _calibration = new CalibrationData(SerialPrefix, SerialPrefix);
		private LicenseStruct _license = LicenseStruct.FallbackLicense;
		private bool _licenseSet;
		private bool _licenseFound;
		private bool _identified;
		private byte _resetCount;
		private byte _boardTemperature;
		private DischargerVersion _inverterVersion;
		private InverterCommunication _inverterComm;
		private IInverter _inverter;
		private bool _inverterAuthenticated;
		private Func<List<ushort[]>, bool> _rawCallback;
		private WAVGenrator _rawFile;
		private LableTrackGenerator _rawLabels;

		/// <summary>
		/// Report ids of both directions.
		/// </summary>
		private enum ReportId : byte
		{
			ChannelReport = 0x01,
			Registers = 0x02,
			Identity = 0x03,
			InverterData = 0x04,
			InverterAsync = 0x05,
			Bms = 0x06,
			BmsConfiguration = 0x07,
			ReadRegisters = 0x08,
			Calibration = 0x09,
			License = 0x0A,
			RawSamples = 0x0B,
			Command = 0x0C,
		}

		public Device(DeviceInfo info)
			: base(info, 0d)
		{
			for (int c = 0; c < MaxChannels; c++)
			{
				_channels[c] = new DeviceChannel(c, this);
				_bmsInterface[(Channel)c] = new BMSCommunication(BmsRetries, BmsTimeoutMilliseconds, this);
			}
		}

		#region Connection

		/// <summary>
		/// Opens the HID device and asks for its identity; the result goes to the callback once the
		/// licence report arrived, or as timed out.
		/// </summary>
		public override void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> connected)
		{
			_deviceInfo.Reset(devicePath);
			_connected = connected;
			_hid = new HidDevice(this);
			_hid.Initialise(devicePath, true, false);
			_identityTimeout = StartJalmetecTimer(IdentityTimeoutMilliseconds, state => ReportConnected(AuthenticationResult.AuthenticationTimedOut), "BA750 identity timeout");
			Write(ReportId.Identity);
		}

		private void ReportConnected(AuthenticationResult result)
		{
			Interlocked.Exchange(ref _connected, null)?.Invoke(this, result);
		}

		public string DevicePath => DeviceInfo.DevicePath;

		internal bool IsValid() => DeviceInfo.IsConnected;

		protected override void Disconnect(string source)
		{
			_identityTimeout?.Dispose();
			_inverter?.Offline();
			foreach (var channel in _channels)
			{
				channel.Disconnected(source);
			}
		}

		/// <summary>
		/// Stops the channels and opens their relays; a hardware reset also restarts the device.
		/// </summary>
		protected override void DriverReset(bool hardwareReset)
		{
			foreach (var channel in _channels)
			{
				channel.Stop();
				SetRelays(channel.ChannelID, RelayRegister.None);
				SetLeds(channel.ChannelID, LedRegister.Off);
				SendRegisters(channel.ChannelID, true);
			}

			if (hardwareReset)
			{
				Write(ReportId.Command, new[] { ResetCommand });
			}
		}

		protected override bool CanReconnect => true;

		protected override void SetSimulationMode(bool enabled)
		{
		}

		/// <summary>
		/// The device restarts as its DFU bootloader, which the BootLoader driver then flashes.
		/// </summary>
		protected override void DoUpdateTester()
		{
			Write(ReportId.Command, new[] { EnterBootloaderCommand });
		}

		protected override void DoUpdateInverter()
		{
			_inverter?.UpdateFirmware(() => Info(Source.InverterCommunication, "Inverter firmware updated"));
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}

			StopRawSampleDump();
			_hid?.Dispose();
			_inverterComm?.Dispose();
			foreach (var channel in _channels)
			{
				_bmsInterface[channel.ChannelID].Dispose();
				channel.Dispose();
			}
		}

		#endregion

		#region Reports

		private bool Write(ReportId id, byte[] header = null, byte[] data = null)
		{
			var report = new byte[ReportLength];
			report[0] = (byte)id;
			header?.CopyTo(report, 1);
			data?.Take(ReportLength - DataOffset).ToArray().CopyTo(report, DataOffset);
			try
			{
				_hid?.Write(report);
				return _hid != null;
			}
			catch (HidDeviceException exception)
			{
				LogException(Source.DeviceManager, exception, "Failed to write report " + id);
				return false;
			}
		}

		public void OnUsbDataReceived(DataRecievedEventArgs e)
		{
			var report = e.Data;
			switch ((ReportId)report[0])
			{
				case ReportId.ChannelReport:
					ProcessChannelReport(report);
					break;
				case ReportId.Registers:
					CompareRegisters(report);
					break;
				case ReportId.Identity:
					ProcessIdentity(report);
					break;
				case ReportId.Calibration:
					_calibration = new CalibrationData(SerialPrefix, SerialPrefix, report.Skip(1).ToArray());
					foreach (var channel in _channels)
					{
						channel.SetCalibrationData(_calibration);
					}
					break;
				case ReportId.License:
					ProcessLicense(report.Skip(1).Take(33).ToArray());
					break;
				case ReportId.InverterData:
				case ReportId.InverterAsync:
					ProcessInverterData(report);
					break;
				case ReportId.Bms:
					ProcessBmsResponse(report);
					break;
				case ReportId.RawSamples:
					ProcessRawSamples(report);
					break;
			}
		}

		/// <summary>
		/// Identity report: firmware, bootloader and hardware version (major, minor each), flags
		/// (bit 0: boost circuit), reset cause and count, the inverter protocol version
		/// (DischargerVersion V1..V4, 0 for none) and from byte 12 the firmware checksum. A new
		/// reset count after the first identity means the device has restarted.
		/// </summary>
		private void ProcessIdentity(byte[] report)
		{
			GotBoostCircuit = (report[7] & 0x01) != 0;
			_inverterVersion = (DischargerVersion)report[10];
			_identity = report;
			OnVersionChanged();

			if (_identified && report[9] != _resetCount)
			{
				foreach (var channel in _channels)
				{
					channel.Reconnected(true);
				}
				Reconnect(false);
			}
			_resetCount = report[9];

			while (_resetRegistersCallbacks.TryDequeue(out var callback))
			{
				callback(report[8], report[9]);
			}
		}

		/// <summary>
		/// The challenge is the licence type byte and the SHA-256 of the licence serial with the
		/// licensed table entry; all 0x00 or all 0xFF means no licence is set.
		/// </summary>
		private void ProcessLicense(byte[] challenge)
		{
			_licenseSet = challenge.Any(b => b != 0x00) && challenge.Any(b => b != 0xFF);
			_licenseFound = LicenseStruct.CalculateLicense(challenge, LicenseSerial, ref _license);
			_identified = true;
			_identityTimeout?.Dispose();
			ReportConnected(_calibration.Initialized ? AuthenticationResult.Successful : AuthenticationResult.CalibrationLost);
		}

		private void ProcessChannelReport(byte[] report)
		{
			var receivedTime = DateTime.UtcNow;
			Utils.ByteArrayToStructure(report, out ChannelReportPacket packet);
			_boardTemperature = packet.BoardTemperature;

			var array = ObjectPool.New<ChannelDataArray>();
			array.SetData(ref receivedTime, packet);
			foreach (var channel in _channels)
			{
				channel.AddDataPoint(array.Channels[(int)channel.ChannelID]);
			}
			array.Release();

			// The inverter is looked for once its supply rails are seen.
			if (_inverter == null && _inverterVersion > DischargerVersion.Unknown && DischargerVersion != DischargerVersion.None)
			{
				CreateInverter();
			}
		}

		#endregion

		#region Registers

		internal bool SetRelays(Channel channel, RelayRegister relays)
		{
			_relays[(int)channel] = relays;
			return true;
		}

		internal bool SetLeds(Channel channel, LedRegister leds)
		{
			_leds[(int)channel] = leds;
			return true;
		}

		private int Registers(int channel) => (int)_relays[channel] | (int)_leds[channel] << 8;

		/// <summary>
		/// Writes the channel's relay and LED registers when they changed since the last write, or
		/// always when forced.
		/// </summary>
		internal bool SendRegisters(Channel channel, bool force = false)
		{
			var c = (int)channel;
			var registers = Registers(c);
			if (!force && _sentRegisters[c] == registers)
			{
				return true;
			}

			if (!Write(ReportId.Registers, new[] { (byte)c, (byte)_relays[c], (byte)_leds[c] }))
			{
				return false;
			}

			_sentRegisters[c] = registers;
			return true;
		}

		/// <summary>
		/// Asks for the channel's registers; CompareRegisters writes them again if the device holds
		/// other values than this side.
		/// </summary>
		internal void CheckShadowRegisters(Channel channel)
		{
			Write(ReportId.ReadRegisters, new[] { (byte)channel });
		}

		private void CompareRegisters(byte[] report)
		{
			var channel = (Channel)report[1];
			if (report[2] == (byte)_relays[report[1]] && report[3] == (byte)_leds[report[1]])
			{
				return;
			}

			Warning(Source.DeviceManager, "Registers of channel {0} differ (relays 0x{1:X2}, leds 0x{2:X2}), writing them again", channel, report[2], report[3]);
			SendRegisters(channel, true);
		}

		internal void ReadResetRegisters(Action<byte, byte> callback)
		{
			_resetRegistersCallbacks.Enqueue(callback);
			Write(ReportId.Identity);
		}

		internal bool GotBoostCircuit { get; private set; }

		internal void SendHardwareData(ChannelDataQueue queue)
		{
			OnHardwareData(new HardwareData { DischargerHighV = queue.DischargerHighVoltage, DischargerLowV = queue.DischargerLowVoltage });
		}

		#endregion

		#region Conversions

		private static double CountsToInputVoltage(double counts) => counts * SupplyVoltage / AdcCounts;

		internal static double ConvertCountsToVoltage(double counts, double vRefCounts) => counts * ReferenceVoltage / vRefCounts;

		internal static double ConvertCountsToBatteryVoltage(double counts) => CountsToInputVoltage(counts) * BatteryVoltageDivider;

		internal static double ConvertCountsToChargeCurrent(double counts) => CountsToInputVoltage(counts) * ChargeAmpsPerVolt;

		/// <summary>
		/// The BA450 entries of the licence table measure with their own multiplier.
		/// </summary>
		internal double ConvertCountsToDischargeCurrent(double counts) => CountsToInputVoltage(counts) * DischargeAmpsPerVolt * _license.GetMultiplier();

		internal static double ConvertCountsToInverterLowV(double counts) => CountsToInputVoltage(counts) * InverterLowVoltageDivider;

		internal static double ConvertCountsToInverterHighV(double counts) => CountsToInputVoltage(counts) * InverterHighVoltageDivider;

		internal static double ConvertCountsToLedDetect(double counts) => CountsToInputVoltage(counts);

		#endregion

		#region Inverter

		/// <summary>
		/// The inverter serves discharges only after it authenticated against the whitelists.
		/// </summary>
		internal IInverter Inverter => _inverterAuthenticated ? _inverter : null;

		internal double InverterTemperaturePercentage => _inverter?.TemperaturePercentage ?? 0;

		internal bool IsDischargerSlot(Channel channel) => Inverter?.UsedChannel == channel;

		private void CreateInverter()
		{
			try
			{
				_inverterComm = new InverterCommunication(InverterRetries, InverterTimeoutMilliseconds, this);
				_inverter = _inverterVersion.GetDriver(_inverterComm);
			}
			catch (ArgumentOutOfRangeException exception)
			{
				LogException(Source.InverterCommunication, exception, "No driver for inverter " + _inverterVersion);
				_inverterVersion = DischargerVersion.Unknown;
				return;
			}

			_inverter.ValidationError += message => Warning(Source.InverterCommunication, message);
			_inverter.Authenticate(InverterAuthenticated);
		}

		/// <summary>
		/// Only an inverter that passed the check serves discharges. One that the check has flashed
		/// (Updated) restarted into its new firmware and is checked again: it is dropped, and the
		/// next channel report looks for the inverter anew with a new driver.
		/// </summary>
		private void InverterAuthenticated(AuthenticationResult result)
		{
			_inverterAuthenticated = result == AuthenticationResult.Successful;
			if (result == AuthenticationResult.Updated)
			{
				Info(Source.InverterCommunication, "Inverter updated, checking it again");
				_inverter.Offline();
				_inverter = null;
			}
			else if (!_inverterAuthenticated)
			{
				Error(Source.InverterCommunication, "Inverter refused: {0}", result);
			}
			foreach (var channel in _channels)
			{
				channel.UpdateDischargerAvailability();
			}
		}

		/// <summary>
		/// Inverter report: packet id, follow id and data length from byte 1, the data from byte 8.
		/// </summary>
		private void ProcessInverterData(byte[] report)
		{
			var type = (ReportId)report[0] == ReportId.InverterData ? DischargerCommType.Response : DischargerCommType.AsyncStatus;
			var packet = new InverterDataPacket(type, report[1], report[2], report.Skip(DataOffset).Take(report[3]).ToArray());
			if (_inverterComm?.IsSanit(packet) == true)
			{
				_inverter?.ProcessData(packet);
			}
		}

		/// <summary>
		/// Longer commands go out in parts of 56 bytes, numbered by their follow id.
		/// </summary>
		public bool SendInverterCommand(IInverterTransaction data)
		{
			byte follow = 0;
			var offset = 0;
			do
			{
				var part = data.Data.Skip(offset).Take(ReportLength - DataOffset).ToArray();
				if (!Write(ReportId.InverterData, new[] { data.PacketID, follow++, (byte)part.Length }, part))
				{
					return false;
				}
				offset += part.Length;
			} while (offset < data.Data.Length);

			return true;
		}

		public bool QueueInverterCommand(byte[] data, Action<object, IDischargerBootloader> callback) => _inverterComm?.SendCommand(data, callback) ?? false;

		public bool QueueInverterCommand(string data, Action<object, IDischargerBootloader> callback) => _inverterComm?.SendCommand(data, callback) ?? false;

		void IInverterComm.VersionChanged(IDischargerVersion version)
		{
			_inverterFirmware = version;
			OnVersionChanged();
		}

		public void OnAsyncInverterMessageReceived(InverterResponse resp) => OnInverterResponseReceived(resp);

		/// <summary>
		/// The versions and checksums of the inverter firmware that the BA-750 accepts; the code
		/// gives none, so every inverter is refused until they are filled in.
		/// </summary>
		public AllowedFirmwareVersions[] AllowedInverterVersions => AllowedInverterFirmware;

		public AllowedInverterVersion AllowedInverter => AllowedInverterHardware;

		/// <summary>
		/// Both channels see the same inverter rails.
		/// </summary>
		public DischargerVersion DischargerVersion => _channels[0].DischargerVersion;

		public string DischargerFirmwareFileName => "BA750Inverter.bin";

		public string DischargerBootloaderFileName => "BA750InverterBootloader.bin";

		public override IDischargerStatus LastInverterStatus => _inverter?.LastStatus;

		internal bool SetDischargeCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback) => Inverter?.SetCurrent(current, options, callback) ?? false;

		internal bool GetDischargerStatus(Action<object, IDischargerStatus> callback) => Inverter?.GetStatus(callback) ?? false;

		/// <summary>
		/// Hands the licensed limits to the inverter.
		/// </summary>
		internal bool SetDischargeLimits(Action<object, IDischargerStatus> callback) => Inverter?.SetLimits(_license._continuesCurrent, _license._peakCurrent, _license._continuesPower, _license._peakPower, MinimumVoltage, callback) ?? false;

		#endregion

		#region BMS

		/// <summary>
		/// BMS traffic waits while a channel switches between charging and discharging.
		/// </summary>
		internal void UpdateBmsCommunicationAllowed()
		{
			foreach (var channel in _channels)
			{
				_bmsInterface[channel.ChannelID].CommunicationBlocked = channel.IsBusy && !channel.IsCharging && channel.CurrentState != InternalSlotState.Discharging;
			}
		}

		internal bool BMSClaimChannel(Channel channel, IBMSClient plugin) => _bmsInterface[channel].ClaimChannel(channel, plugin);

		internal bool BMSReleaseChannel(Channel channel, IBMSClient plugin) => _bmsInterface[channel].ReleaseChannel(channel, plugin);

		internal bool BMSRead(Channel channel, BMSChannelConfiguration config, byte register, byte length, Action<object, IBMSResponse> callback) => _bmsInterface[channel].Read(channel, config, register, length, callback);

		internal bool BMSWrite(Channel channel, BMSChannelConfiguration config, byte register, byte[] data, Action<object, IBMSResponse> callback) => _bmsInterface[channel].Write(channel, config, register, data, callback);

		internal bool BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte register, byte[] writeData, byte readLength, Action<object, IBMSResponse> callback) => _bmsInterface[channel].WriteRead(channel, config, register, writeData, readLength, callback);

		/// <summary>
		/// Configuration report: channel, mode, stop bits, 5 ms timeout units, NAK retries and
		/// write-through from byte 1, the baud rate from byte 8.
		/// </summary>
		internal bool BMSChannelReset(Channel channel, BMSChannelConfiguration config)
		{
			return Write(ReportId.BmsConfiguration, new[] { (byte)channel, (byte)config.Mode, config.StopBits, config.Timeout5MS, config.InternalNackRetryCount, (byte)(config.WriteThrough ? 1 : 0) }, BitConverter.GetBytes(config.Baudrate));
		}

		public bool BMSWrite(Channel channel, BMSChannelConfiguration config, int register, byte[] data) => SendBms(BMSAction.Write, channel, config, register, data, 0);

		public bool BMSRead(Channel channel, BMSChannelConfiguration config, int register, int length) => SendBms(BMSAction.Read, channel, config, register, null, length);

		public bool BMSWriteRead(Channel channel, BMSChannelConfiguration config, byte[] data, int readLength) => SendBms(BMSAction.WriteRead, channel, config, 0, data, readLength);

		/// <summary>
		/// BMS request: channel, action, mode, bus address, register, write and read length from
		/// byte 1, the write data from byte 8.
		/// </summary>
		private bool SendBms(BMSAction action, Channel channel, BMSChannelConfiguration config, int register, byte[] data, int readLength)
		{
			return Write(ReportId.Bms, new[] { (byte)channel, (byte)action, (byte)config.Mode, config.BusAddress, (byte)register, (byte)(data?.Length ?? 0), (byte)readLength }, data);
		}

		/// <summary>
		/// BMS answer: channel, action, register, byte count and failure code from byte 1, the data
		/// from byte 8.
		/// </summary>
		private void ProcessBmsResponse(byte[] report)
		{
			var packet = new DataPacket
			{
				nDevice = report[1],
				nReadWrite = report[2],
				nStartAddress = report[3],
				nCount = report[4],
				ErrorCode = (FailureCode)report[5],
				Data = report.Skip(DataOffset).ToArray(),
			};
			_bmsInterface[(Channel)(report[1] & ~0x20)].Response(packet);
		}

		#endregion

		#region Raw samples

		public override AdcChannel[] Channels => new[]
		{
			AdcChannel.DischargeCurrent, AdcChannel.Vref, AdcChannel.VbatA, AdcChannel.VbatB, AdcChannel.ChargeACurrent, AdcChannel.ChargeBCurrent,
			AdcChannel.Temperature, AdcChannel.BoosterVoltage, AdcChannel.LoadHighVoltage, AdcChannel.LoadLowVoltage, AdcChannel.LedDetectA, AdcChannel.LedDetectB,
		};

		/// <summary>
		/// The device streams the two inputs as sample pairs; they go to the callback, or without
		/// one into a two-channel WAV file with a label track beside it.
		/// </summary>
		public override void StartRawSampleDump(AdcChannel channelA, AdcChannel channelB, string filePath = null, Func<List<ushort[]>, bool> dataCallback = null)
		{
			StopRawSampleDump();
			_rawCallback = dataCallback;
			if (dataCallback == null)
			{
				_rawFile = new WAVGenrator(filePath + ".wav", 2, RawSampleRate);
				_rawLabels = new LableTrackGenerator(_rawFile);
			}
			Write(ReportId.RawSamples, new byte[] { 1, (byte)channelA, (byte)channelB });
		}

		public override void StoreRawLabel(bool valueItem, string label)
		{
			_rawLabels?.StartLable(valueItem, label);
		}

		public override void StopRawSampleDump()
		{
			if (_rawCallback == null && _rawFile == null)
			{
				return;
			}

			Write(ReportId.RawSamples, new byte[] { 0 });
			_rawCallback = null;
			_rawLabels?.LablesFinished();
			_rawLabels?.Close();
			_rawFile?.Close();
			_rawLabels = null;
			_rawFile = null;
		}

		/// <summary>
		/// Raw sample report: the number of pairs at byte 1, the pairs (two ushorts each) from
		/// byte 8.
		/// </summary>
		private void ProcessRawSamples(byte[] report)
		{
			var samples = new List<ushort[]>();
			for (int i = 0; i < report[1]; i++)
			{
				samples.Add(new[] { BitConverter.ToUInt16(report, DataOffset + 4 * i), BitConverter.ToUInt16(report, DataOffset + 4 * i + 2) });
			}

			var callback = _rawCallback;
			if (callback != null && !callback(samples))
			{
				StopRawSampleDump();
			}
			_rawFile?.AddSample(samples);
		}

		#endregion

		#region Identity, licence and capabilities

		public override DeviceVersion DeviceVersion => _identity == null
			? DeviceVersion.CreateEmptyDeviceVersion()
			: new DeviceVersion(new Version(_identity[3], _identity[4]), new Version(_identity[1], _identity[2]), BitConverter.ToUInt32(_identity, 12), _identity[9], Utils.Format("0x{0:X2}", _identity[8]), Utils.Format("v{0}.{1}", _identity[5], _identity[6]), _inverterFirmware?.FirmwareVersion ?? new Version(0, 0), _inverterFirmware?.CheckSum ?? 0);

		public override DeviceValidity DeviceAuthentication => !_identified ? DeviceValidity.Authenticating : _licenseFound ? DeviceValidity.ProfessionalDevice : DeviceValidity.BasicDevice;

		private static DeviceRatings RatingsOf(LicenseStruct license) => new DeviceRatings(license._continuesPower, license._peakPower, MaximumVoltage, MinimumVoltage, MaximumChargeCurrent, MinimumDischargeCurrent, license._continuesCurrent, license._peakCurrent, 1, 1);

		public override DeviceRatings DeviceRatings => RatingsOf(_license);

		internal static DeviceRatings HighestDeviceRatings => RatingsOf(LicenseStruct.HighestLicense);

		/// <summary>
		/// A set licence that matches no table entry is corrupted; the fallback entry then applies.
		/// </summary>
		public override DeviceLicense License => new DeviceLicense(_license._name, _licenseSet, _licenseSet && !_licenseFound, SpecialFeatures.None, DeviceRatings);

		public override ICalibrationData CalibrationData => _calibration;

		public override string ScannedSerial => _calibration.ScannedSerial;

		public override string LicenseSerial => _calibration.LicenseSerial;

		public override string DeviceTypeName => DeviceType;

		public string DeviceTypeString => DeviceType;

		/// <summary>
		/// A single channel licence leaves channel A only.
		/// </summary>
		public override IMeasurementChannel[] MeasurmentChannels => _channels.Take(_license.FeatureCodes.HasFlag(FeatureCodes.SingleChannel) ? 1 : MaxChannels).ToArray<IMeasurementChannel>();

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
