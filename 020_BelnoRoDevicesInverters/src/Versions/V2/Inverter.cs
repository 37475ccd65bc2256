/*
 * Drives a V2 inverter over a text protocol: it sends single-letter ASCII commands ending in a
 * carriage return through InverterCommunication, and decodes each reply packet into status,
 * version, bootloader or debug-line objects that are passed back to the communication layer.
 * Authentication is a chain of callbacks. It requests status, probes the bootloader, checks the
 * fuses and application checksum, reflashes the firmware when needed, and then reads and checks
 * the firmware version. The single stored validation callback receives the outcome once. A channel
 * claim decides whether error statuses or bootloader replies lead to an automatic reset. Firmware
 * updates run on a separate thread that waits for a progress monitor before programming.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Logging;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Measurements;
using BelnoRo.Devices.Inverters.Bootloaders.V1;
using BelnoRo.Devices.Inverters.Versions.V2.Responses;
using BelnoRo.Text;
using DischargeOptions = BelnoRo.Core.Devices.DischargeOptions;
using DischargerVersion = BelnoRo.Core.Devices.DischargerVersion;

namespace BelnoRo.Devices.Inverters.Versions.V2
{
	internal class Inverter : IInverter
	{
		/// <summary>
		/// Added to TemperatureCritical in HasOverTemperature: 160 + 5 gives a threshold of 165.
		/// </summary>
		private const int CriticalTemperatureSpacing = 5;
		/// <summary>
		/// Last message raised through ValidationError. It suppresses consecutive repeats and is
		/// cleared by Offline and Online so the same message can be raised again.
		/// </summary>
		private string _lastValidationError;
		/// <summary>
		/// Full text of the most recent command, carriage return included. It is logged when a
		/// reply fails to parse, to tie the error to its request.
		/// </summary>
		private string _lastCommand;

		private readonly Bootloader _bootloader;
		private readonly InverterCommunication _comm;
		private readonly AtomicEnum<Channel> _usedChannel = new AtomicEnum<Channel>(Channel.None);
		/// <summary>
		/// Signalled either by AwaitMonitor or directly when no monitor is granted. The update
		/// thread waits on it before programming, and as an AutoResetEvent it releases one wait per
		/// Set.
		/// </summary>
		private readonly AutoResetEvent _awaitMonitor = new AutoResetEvent(false);

		private DischargeStatus _lastStatus;
		private volatile IProgressMonitor _updateMonitor;
		/// <summary>
		/// Marks that the bootloader probe has already been tried in the current authentication
		/// pass. This keeps gotDischargerStatus from jumping to the bootloader again after an empty
		/// or invalid status.
		/// </summary>
		private volatile bool _checkedInverterBootloader ;

		#region Constructor

		public Inverter(InverterCommunication comm)
		{
			if (comm == null) throw new ArgumentNullException("comm");
			_comm = comm;
			// The driver starts online, so a first call to Online returns at once; authentication
			// has to be started through Authenticate.
			IsOnline = true;
			_usedChannel.Set(Channel.None);
			_bootloader = new Bootloader(comm);
		}

		#endregion

		#region Online/Offline
		public void Offline()
		{
			if (!IsOnline) return;
			IsOnline = false;
			// Clearing Version and Checksum and reporting a null version makes the interface treat
			// the firmware as unknown until the next authentication.
			Version = null;
			Checksum = 0;
			_lastValidationError = null;

			_comm.Iface.VersionChanged(null);
		}

		public void Online()
		{
			if (IsOnline) return;
			IsOnline = true;
			_lastValidationError = null;

			// Re-runs authentication with the stored callback. If a result was already delivered,
			// that callback is the no-op delegate, so this re-check reports its outcome to no one.
			Authenticate(_inverterValidated);
		}
		#endregion

		#region Occupied
		public bool ClaimDischarger(Channel channel)
		{
			// Claim passes (channel, None) and Release passes (None, channel); these mirrored
			// arguments let Release undo a Claim made with the same channel.
			return _usedChannel.Set(channel, Channel.None);
		}

		public bool ReleaseDischarger(Channel channel)
		{
			return _usedChannel.Set(Channel.None, channel);
		}

		#endregion

		#region Data / Response handling

		public void ProcessData(InverterDataPacket packet)
		{
			var buffer = packet.Data;
			// Decodes the packet as ASCII and strips carriage returns and NUL bytes from both ends
			// before classification.
			var str = Encoding.ASCII.GetString(buffer).Trim(new[] { '\r', '\x00' });
			ParseDischargeResponse(str);
		}

		private void ParseDischargeResponse(string response)
		{
			try
			{
				_comm.Iface.LogDebug(Source.InverterCommunication, " ###### Received from Inverter: {0}", response);
				
				string message;
				// ValidateResponse classifies the raw text and returns the payload in message. An
				// unlisted type throws and ends up in the catch below.
				switch (InverterResponse.ValidateResponse(response, out message))
				{
					case InverterResponseType.StatusResponse:
						ProcessInverterStatusResponse(message); break;
					case InverterResponseType.VersionResponse:
						ProcessInverterVersionResponse(message); break;
					case InverterResponseType.BootloaderResponse:
						ProcessBootloaderVersionResponse(response, message); break;
					case InverterResponseType.DebugLine:
						ProcessDebugLineEvent(message); break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			catch(Exception ex)
			{
				// Any parse or handler exception is logged together with the command that preceded
				// it, and the communication layer is told the reply was invalid.
				_comm.Iface.LogWarning(Source.InverterCommunication, "Last command (" + _lastCommand + ") generated error (" + ex.Message + ")");
				_comm.InvalidResponseReceived();
			}
		}

		private void ProcessInverterStatusResponse(string message)
		{
			var status = DischargeStatus.ParseInverterResponse(_comm.Iface, Version, message);
			if (status.Valid)
			{
				// The first valid status of a run is always logged. After that, only changes to
				// the error flag, reset cause, last error status or error code are logged.
				if (_lastStatus == null)
					_comm.Device.LogWarning(Source.InverterCommunication, "First inverter status received during this run: {0}", status);
				else if (status.HasError != _lastStatus.HasError ||
					status.ResetCause != _lastStatus.ResetCause ||
					status.LastErrorStatus != _lastStatus.LastErrorStatus ||
					status.ErrorCode != _lastStatus.ErrorCode)
					_comm.Device.LogWarning(Source.InverterCommunication, "Inverter has changed important status field from:\r\n..: {0}\r\nTo: {1}", _lastStatus, status);

				_lastStatus = status;

				// Temperature readings are kept only from statuses without an AC error, so the
				// last good values stay in place otherwise.
				if (!status.ACErrorCode)
				{
					Temperature = status.Temperature;
					TemperaturePercentage = status.TemperaturePercentage;
				}
			}

			// Only while a channel has claimed the inverter does any AC, DC or general error
			// trigger a reset after a 50 ms pause; the reset reply is ignored.
			if (IsUsed)
			{
				if (status.ACErrorCode || status.DCErrorCode || status.GeneralErrorCode)
				{
					Thread.Sleep(50);
					Reset(InverterResetClearedError);
				}
			}

			// LastStatus is updated and forwarded even when the status is invalid, unlike
			// _lastStatus and the temperature fields.
			LastStatus = status;

			_comm.Response(status);
		}

		private static void InverterResetClearedError(object sender, IDischargerStatus status)
		{
		}

		private void ProcessInverterVersionResponse(string message)
		{
			var fwVersion = DischargeVersion.ParseInverterResponse(message);
			_comm.Response(fwVersion);
		}

		private void ProcessBootloaderVersionResponse(string response, string message)
		{
			LastBootloaderResponse = BootloaderVersionResponse.ParseInverterResponse(_comm.Iface, response, message);

			// A bootloader reply while a channel is in use sends the inverter back to its
			// application and resets it after 10 ms, so it does not stay in the bootloader during
			// use.
			if (UsedChannel != Channel.None)
			{
				_bootloader.JumpToApplication();
				Thread.Sleep(10);
				Reset((o, status) => { });
			}

			_comm.Response((BootloaderVersionResponse)LastBootloaderResponse);
		}

		private void ProcessDebugLineEvent(string message)
		{
			var debugLine = DischargeDebugLine.ParseInverterResponse(_comm.Iface, message);
			_comm.AsyncMessage(debugLine);
		}

		private void setVersion(object sender, IDischargerVersion version)
		{
			// A null version is ignored when a version is already known; only when none is known
			// does it raise the initialization failure message.
			if (version != null)
			{
				Version = version.FirmwareVersion;
				Checksum = version.CheckSum;

				_comm.Iface.VersionChanged(version);
			}
			else if (Version == null)
			{
				SendValidationError(Utils.Format(Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
			}
		}
		#endregion

		#region Programming

		#region Validation / Updating

		private Action<AuthenticationResult> _inverterValidated = delegate { };

		/// <summary>
		/// Stores the result callback that SendValidationResult later calls once, then starts the
		/// chain with a status request.
		/// </summary>
		public void Authenticate(Action<AuthenticationResult> valid)
		{
			valid.Validate();
			_inverterValidated = valid;
			TryGetInverterStatus();
		}

		private void TryGetInverterStatus()
		{
			GetStatus(gotDischargerStatus);
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter status");
		}

		private void gotDischargerStatus(object sender, IDischargerStatus status)
		{
			// No status but a bootloader reply means the inverter answered from its bootloader.
			// Bad fuses only raise a user message; the application is reflashed when invalid,
			// otherwise the inverter returns to the application and the version is requested.
			if (status == null && LastBootloaderResponse != null)
			{
				_checkedInverterBootloader = true;
				if (!LastBootloaderResponse.ValidFuses)
				{
					UserInteractions.TrySendMessage(MessageType.Error, "Invalid Fuse Settings on the Inverter.\n" +
						"Received: " + BitConverter.ToString(LastBootloaderResponse.Fuses) + 
						"\nExpected: " + BitConverter.ToString(BootloaderVersionResponse.RequiredFuseBits), 
						"Invalid Inverter Configuration", true);
				}

				if (!LastBootloaderResponse.ValidApplication)
				{
					UpdateApplication(ProgrammingDischargerDone);
				}
				else
				{
					_bootloader.JumpToApplication();
					TryGetInverterVersion();
				}
			}
			else if (!_checkedInverterBootloader || (status != null && !status.Valid))
			{
				_checkedInverterBootloader = true;
				_bootloader.JumpToBootloader();
				TryGetInverterStatus();
			}
			else if (status != null && status.Valid && LastBootloaderResponse == null)
			{
				throw new Exception("the device don't seem to have a boot loader...");
			}
			else
			{
				TryGetInverterVersion();
			}
		}

		private void ProgrammingDischargerDone()
		{
			// Resetting the probe flag and the bootloader reply makes the next status request walk
			// the whole check again on the freshly programmed firmware.
			_checkedInverterBootloader = false;
			LastBootloaderResponse = null;

			_bootloader.JumpToApplication();
			TryGetInverterStatus();
		}

		private void TryGetInverterVersion()
		{
			// GetVersion returns false when the command could not be sent. In that case
			// authentication is reported as successful without a version check.
			if (GetVersion(gotDischargerVersion))
			{
				_comm.Iface.LogDebug(Source.Authentication, "Get inverter version");
			}
			else
			{
				_comm.Iface.LogDebug(Source.Authentication, "Can't get inverter status, starting EEPROM test");
				SendValidationResult(AuthenticationResult.Successful);
			}
		}

		private void gotDischargerVersion(object sender, IDischargerVersion version)
		{
			try
			{
				var result = AuthenticationResult.Successful;

				// The check passes when there is no bootloader reply or no version. Otherwise some
				// allowed entry must match the allowed inverter's firmware version and list the
				// checksum the bootloader calculated.
				var checksumValid = LastBootloaderResponse == null || version == null || _comm.Iface.AllowedInverterVersions.Any(s =>
				                                                                                                                 s.Version == _comm.Iface.AllowedInverter.FirmwareVersion &&
				                                                                                                                 s.Checksums.Contains(LastBootloaderResponse.CalculatedChecksum));

				if (!checksumValid)
				{
					// A checksum mismatch reflashes the firmware and restarts the chain through
					// ProgrammingDischargerDone, so no result is sent on this pass.
					UpdateApplication(ProgrammingDischargerDone);
					return;
				}

				setVersion(sender, version);

				// Checks run in order and the first failure sets the message and result. Passing
				// them all keeps the result Successful.
				if (version == null)
				{
					SendValidationError(_comm.Iface.DischargerVersion == DischargerVersion.None ?
						Utils.Format(Strings.ACNotConnectedOnInitialize, _comm.Iface.ScannedSerial) :
						Utils.Format(Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
					result = AuthenticationResult.AuthenticationTimedOut;
				}
				else if (!IsValidDischargerDevice(version, out result))
				{
					SendValidationError(Utils.Format(Strings.InvalidInverterFirmwareVersion, version.FirmwareVersion, version.CheckSum));
				}
				else if (version.InverterType != _comm.Iface.DeviceTypeString)
				{
					SendValidationError("Found invalid inverter firmware, required: '" + _comm.Iface.DeviceTypeString + "' found '" + version.InverterType + "'");
					result = AuthenticationResult.InvalidInverterForDevice;
				}
				else if (_comm.Iface.AllowedInverter.HardwareVersion.All(v => v != version.HardwareVersion))
				{
					SendValidationError($"Found valid inverter hardware, required: '{_comm.Iface.AllowedInverter.HardwareVersion}' found '{version.HardwareVersion.Major}'");
					result = AuthenticationResult.InvalidInverterHardwareVersion;
				}
				else if (_comm.Iface.DischargerVersion == DischargerVersion.None)
				{
					SendValidationError(Utils.Format(Strings.InverterPSUReadoutInvalid, _comm.Iface.ScannedSerial));
					result = AuthenticationResult.InvalidInverterHardwareVersion;
				}
				else
				{
					_comm.Iface.LogDebug(Source.Authentication, "Found valid inverter version:  {0} Checksum 0x{1:X4}", version.FirmwareVersion, version.CheckSum);
				}

				SendValidationResult(result);
			}
			catch (ArgumentOutOfRangeException)
			{
				// An ArgumentOutOfRangeException raised while checking the version causes the
				// version to be requested again instead of a result being sent.
				TryGetInverterVersion();
			}
		}
		#endregion Validation

		#region Updating
		private void UpdateApplication(Action callback)
		{
			// Runs on its own thread with at most three attempts. The do-while stops on success
			// through break, or after the third failure when --attempts reaches zero.
			_comm.Device.StartJalmetecThread(context =>
			{
				var attempts = 3;
				do
				{
					try
					{
						// Polls every 100 ms until this driver holds the shared bootloader
						// progress handler instance.
						while (!BootloaderProgressHandler.TryClaimInstance())
						{
							Thread.Sleep(100);
						}

						// When no progress monitor is granted, the event is set here so WaitOne
						// does not block. Programming then uses whatever _updateMonitor already
						// holds.
						if (!DeviceUpdateManager.RequestProgressMonitor(_comm.Iface as IDevice, AwaitMonitor, BootloaderProgressHandler.ProgressMonitorClosed))
						{
							_awaitMonitor.Set();
						}
						_awaitMonitor.WaitOne();

						_bootloader.ProgressMonitor = _updateMonitor;
						_bootloader.JumpToBootloader();
						_bootloader.StartProgramming(callback);
						_bootloader.JumpToApplication();
						_updateMonitor?.Done();
						_bootloader.ProgressMonitor = null;
						break;
					}
					catch (Exception ex)
					{
						// A failed attempt is logged, and the next one starts after a 250 ms
						// pause.
						Logger.Log(Source.InverterCommunication, ex);
						Thread.Sleep(250);
					}
				} while (--attempts > 0);
			}, "Inverter Update Thread");
		}

		private void AwaitMonitor(IProgressMonitor monitor)
		{
			// The monitor is stored before the event is set, so the update thread reads it once
			// WaitOne returns.
			_updateMonitor = monitor;
			_awaitMonitor.Set();
		}

		#endregion

		#region Validation
		private void SendValidationResult(AuthenticationResult result)
		{
			_inverterValidated(result);
			// Replacing the callback with a no-op means each Authenticate call gets at most one
			// result.
			_inverterValidated = delegate { };
		}

		private bool IsValidDischargerDevice(IDischargerVersion dv, out AuthenticationResult result)
		{
			result = AuthenticationResult.Successful;

			try
			{
				// The firmware is valid only if some allowed entry has both the same version and a
				// checksum list containing the reported checksum.
				if (!_comm.Iface.AllowedInverterVersions.Any(s => s.Version == dv.FirmwareVersion && s.Checksums.Contains(dv.CheckSum)))
					result = AuthenticationResult.InvalidFirmwareVersion;
			}
			catch (NotImplementedException)
			{
				// A NotImplementedException from the allowed-version lookup counts as an invalid
				// device.
				return false;
			}

			return result == AuthenticationResult.Successful;
		}

		#endregion

		#endregion

		#region Commands

		public bool GetStatus(Action<object, IDischargerStatus> callback)
		{
			return SendCommand("S", callback.Validate(), true);
		}

		// Gets the inverter FW version.
		public bool GetVersion(Action<object, IDischargerVersion> callback)
		{
			return SendCommand("V", callback.Validate(), true);
		}

		public bool SetLimits(double contCurrent, double maxCurrent, double contPower, double maxPower, double minDischargeVoltage, Action<object, IDischargerStatus> callback)
		{
			// Currents are multiplied by 1000 and truncated, and powers are only truncated. For
			// example, 2.5 becomes 2500, which is sent as 09C4.
			return SetLimits((uint)(contCurrent * 1000), (uint)(maxCurrent * 1000), (uint)contPower, (uint)maxPower, callback);
		}

		private bool SetLimits(uint contCurrent, uint maxCurrent, uint contPower, uint maxPower, Action<object, IDischargerStatus> callback)
		{
			// Each value is written as at least four uppercase hex digits, giving an L followed by
			// four fields.
			return SendCommand($"L{contCurrent:X4}{maxCurrent:X4}{contPower:X4}{maxPower:X4}", callback.Validate(), false);
		}

		public bool SetCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback)
		{
			// Don't allow a negative value.
			current = Math.Max(current, 0);
			// For example, 1.5 becomes 1500, which is sent as P05DC.
			return SendCommand($"P{(int)(current * 1000):X4}", callback.Validate(), true);
		}

		// Control the fan.
		public bool FanControl(FanAction action, Action<object, IDischargerStatus> callback)
		{
			return SendCommand($"F{(int)action}", callback.Validate(), true);
		}

		public bool SetAcGridLimits(double minFrequency, double maxFrequency, double minVoltage, double maxVoltage, Action<object, IDischargerStatus> callback)
		{
			return false;
		}

		public bool SetAcRange(ACRange acRange, Action<object, IDischargerStatus> callback)
		{
			return SendCommand($"A{(int)acRange:X4}", callback.Validate(), true);
		}

		public bool SetDcRange(DCRange dcRange, Action<object, IDischargerStatus> callback)
		{
			var type = ((BootloaderVersionResponse)LastBootloaderResponse).DeviceType;
			// The DC range command is sent only to a BA1500 according to the last bootloader
			// reply; any other type returns false without sending.
			return type == DeviceTypes.BA1500 && SendCommand($"D{(int) dcRange:X4}", callback.Validate(), true);
		}

		public bool UpdateFirmware(Action callback)
		{
			callback.Validate();
			_inverterProgrammedCallback = callback;

			UpdateApplication(programmedInverterForUser);

			return true;
		}

		private Action _inverterProgrammedCallback = delegate { };

		/// <summary>
		/// After programming, the version is re-read into Version and Checksum through setVersion,
		/// and then the caller's callback runs.
		/// </summary>
		private void programmedInverterForUser()
		{
			GetVersion(setVersion);
			_inverterProgrammedCallback();
		}

		public bool WriteMcuSerial(byte[] serial, Action<object, IDischargerVersion> callback)
		{
			var cmd = new StringBuilder();
			cmd.Append("E");
			// Each serial byte becomes two uppercase hex digits, so {0x01, 0xAB} gives the command
			// E01AB.
			foreach (var t in serial)
			{
				cmd.Append(t.ToString("X2"));
			}
			return SendCommand(cmd.ToString(), callback.Validate(), true);
		}

		public bool Reset(Action<object, IDischargerStatus> callback)
		{
			return SendCommand("R", callback.Validate(), true);
		}

		private bool SendCommand(string cmd, ICallback callback, bool allowedToLog = true)
		{
			// Every command gets its terminating carriage return here and is stored for error
			// logging.
			_lastCommand = cmd + "\r";
			return _comm.SendCommand(_lastCommand, allowedToLog, callback);
		}

		#endregion

		#region Event Raisers

		public event Action<string> ValidationError = delegate { };
		public event Action<string> CommandSend = delegate { };
		public event Action<InverterResponse> ResponseReceived = delegate { };

		private void SendValidationError(string message)
		{
			if(_lastValidationError != message)
				ValidationError(message);
			_lastValidationError = message;
		}

		#endregion

		#region IDischarger Members

		public DischargerVersion DischargerVersion
		{
			get { return DischargerVersion.V2; }
		}

		public IDischargerBootloader LastBootloaderResponse { get; private set; }

	    public IDischargerStatus LastStatus { get; private set; }

		public double Temperature { get; private set; }

		public int TemperaturePercentage { get; private set; }

		public double TemperatureAmbient
		{
			get { return 580.0; }
		}

		public double TemperatureFanOn
		{
			get { return 331.0; }
		}

		public double TemperatureFanOff
		{
			get { return 371.0; }
		}

		public double TemperatureCritical
		{
			get { return 160.0; }
		}

		public bool HasOverTemperature
		{
			// True when Temperature is below TemperatureCritical plus CriticalTemperatureSpacing,
			// that is below 165.
			get { return Temperature < TemperatureCritical + CriticalTemperatureSpacing; }
		}

		public Channel UsedChannel
		{
			get { return _usedChannel.Value; }
		}

		public Version Version { get; private set; }

		public string HardwareVersion { get { return "A"; } }

		public Version HardwareVersionObject { get { return new Version(0,0); } }

		public uint Checksum { get; private set; }

		public bool IsUsed
		{
			get { return UsedChannel != Channel.None; }
		}

		public bool IsFree
		{
			get { return UsedChannel == Channel.None; }
		}

		public bool IsOnline { get; set; }

		#endregion
	}
}
