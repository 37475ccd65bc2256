/*
 * Drives an inverter over a text protocol in which each command is a short ASCII string ended by a
 * carriage return and sent through InverterCommunication with a callback. Replies arrive as
 * packets in ProcessData, which resyncs on response-start characters and hands each parsed status,
 * version, bootloader or debug reply back to the communication object. Authentication is a chain
 * of callbacks: a status request, then a version request, then firmware, type and hardware checks,
 * with the outcome delivered once to the stored callback. A channel claims the inverter through an
 * atomic enum, and while it is claimed, bootloader replies and some error statuses trigger resets.
 */
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters.Versions.V1.Responses;
using BelnoRo.Text;

using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace BelnoRo.Devices.Inverters.Versions.V1 {
	
	internal class Inverter : IInverter {
		/// <summary>
		/// Added to TemperatureCritical in HasOverTemperature, giving a threshold of 165.
		/// </summary>
		private const int CriticalTemperatureSpacing = 5;

		private readonly InverterCommunication _comm;
		private string _lastValidationError;

		/// <summary>
		/// Last valid status, kept only to detect changes in error fields between reports; unlike
		/// LastStatus it is never replaced by an invalid one.
		/// </summary>
		private DischargeStatus _lastStatus;
		/// <summary>
		/// Holds the last command with its trailing carriage return; LastCommand trims it for log
		/// messages.
		/// </summary>
		private string _lastCommand;
		
		public event Action<string> CommandSend = b => {};
		public event Action<string> ValidationError = b => {};
		public event Action<InverterResponse> ResponseReceived = b => {};
		
		private Action _inverterProgrammedCallback = () => {  };
		/// <summary>
		/// Authentication callback stored by Authenticate and replaced by an empty handler after
		/// use.
		/// </summary>
		private Action<AuthenticationResult> _inverterValidated = b => { };

		/// <summary>
		/// Channel currently holding the inverter, Channel.None when free; UsedChannel, IsUsed and
		/// IsFree all read it.
		/// </summary>
		private readonly AtomicEnum<Channel> _usedChannel = new AtomicEnum<Channel>(Channel.None);

		public Inverter(InverterCommunication comm) {
			if (comm == null) throw new ArgumentNullException(nameof(comm));
			_comm = comm;
			// Starting online makes a first call to Online return at once, so authentication
			// begins only through Authenticate.
			IsOnline = true;
			_usedChannel.Set(Channel.None);
		}

		/// <summary>
		/// Clears the known firmware version and checksum and notifies the interface with null; it
		/// also forgets the last validation error so the same error can be raised again later.
		/// </summary>
		public void Offline() {
			if (!IsOnline) return;
			IsOnline = false;
			Version = null;
			Checksum = 0;
			_lastValidationError = null;
			_comm.Iface.VersionChanged(null);
		}

		/// <summary>
		/// Re-runs authentication with the callback stored at that moment, which after a finished
		/// authentication is the empty handler left by SendValidationResult.
		/// </summary>
		public void Online() {
			if (IsOnline) return;
			IsOnline = true;
			_lastValidationError = null;
			Authenticate(_inverterValidated);
		}

		/// <summary>
		/// Passes the channel and Channel.None to the atomic two-argument Set and returns its
		/// result; ReleaseDischarger passes the same pair reversed.
		/// </summary>
		public bool ClaimDischarger(Channel channel) {
			return _usedChannel.Set(channel, Channel.None);
		}

		public bool ReleaseDischarger(Channel channel) {
			return _usedChannel.Set(Channel.None, channel);
		}

		/// <summary>
		/// Tries the whole buffer as one message first; if that fails, it drops the bytes before
		/// the next response-start character found past the first byte and tries again. For example
		/// "xxS..." fails, 'S' is found at index 2 and "S..." is parsed. When no such character
		/// remains, the last parse exception is logged with the command that caused it and the
		/// communication layer is told the response was invalid.
		/// </summary>
		public void ProcessData(InverterDataPacket packet) {
			var data = packet.Data;
			Exception ex = null;
			while(true) {
				// Carriage returns and NUL padding at either end are removed before validation.
				var message = Encoding.ASCII.GetString(data).Trim('\r', '\0');
				if(ParseDischargeResponse(message, ref ex)) return;

				var index = data.Select(d => (char)d).IndexOfAny(1,
					'S',	//Status Event
					'V',	//Version Event
					'B',	//Bootloader Event
					'L',    //Debug Lines
					'G',    //Debug Lines
					'E',	//EEPROM Event
					':',	//Unknown Event
					'?');	//Invalid Command

				if (index < 0) break; // No valid response found

				data = data.Skip(index).ToArray();
			}

			_comm.Iface.LogWarning(Source.InverterCommunication, $"Last command ({LastCommand}) generated error ({Logger.FormatException(ex ?? new DebugException("No exception set"))})");
			_comm.InvalidResponseReceived();
		}

		/// <summary>
		/// Returns true only when the matching handler reports a valid reply; any other response
		/// type throws ArgumentOutOfRangeException, and every exception is caught and handed back
		/// through ex instead of propagating, so ProcessData can retry at a later offset.
		/// </summary>
		private bool ParseDischargeResponse(string response, ref Exception ex) {
			try {
				_comm.Iface.LogDebug(Source.InverterCommunication, " ###### Received from Inverter: {0}", response);

				string message;

				var responseType = InverterResponse.ValidateResponse(response, out message);

				switch (responseType) {
					case InverterResponseType.StatusResponse:
						return ProcessInverterStatusResponse(message);
					case InverterResponseType.VersionResponse:
						return ProcessInverterVersionResponse(message);
					case InverterResponseType.BootloaderResponse:
						return ProcessBootloaderVersionResponse(response, message);
					case InverterResponseType.DebugLine:
						return ProcessDebugLineEvent(message);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			catch (Exception e) {
				ex = e;
			}
			return false;
		}

		/// <summary>
		/// Every parsed status, valid or not, is stored in LastStatus and forwarded to the
		/// communication layer; the logging, change detection, temperature update and automatic
		/// reset happen only for valid statuses.
		/// </summary>
		private bool ProcessInverterStatusResponse(string message) {
			var status = DischargeStatus.ParseInverterResponse(_comm.Iface, Version, message);
			if (status.Valid) {
				_comm.Device.LogWarning(Source.InverterCommunication, $"inverter status received for debugging purposes: {status}");
				if (_lastStatus == null) _comm.Device.LogWarning(Source.InverterCommunication, $"First inverter status received during this run: {status}");
				if (_lastStatus != null) {
					// Only the error flag, reset cause, last error status and error code count as
					// important; changes in other fields are not logged here.
					if (status.HasError != _lastStatus.HasError || status.ResetCause != _lastStatus.ResetCause ||
					    status.LastErrorStatus != _lastStatus.LastErrorStatus || status.ErrorCode != _lastStatus.ErrorCode) {
						_comm.Device.LogWarning(Source.InverterCommunication, $"Inverter has changed important status field from:\r\n..: {_lastStatus}\r\nTo: {status}");
					}
				}
				_lastStatus = status;

				// While an AC error is reported, the temperature values from the previous status
				// are kept.
				if (!status.ACErrorCode) {
					Temperature = status.Temperature;
					TemperaturePercentage = status.TemperaturePercentage;
				}

				// Firmware 6 and later is reset automatically after an AC or DC error, but only
				// while a channel is using the inverter and its version is known.
				if (IsUsed && Version != null && Version.Major >= 6) {
					if (status.ACErrorCode || status.DCErrorCode) {
						Thread.Sleep(50);
						// The reset reply goes to an empty handler, so its outcome is not acted
						// on.
						Reset(InverterResetClearedError);
					}
				}
			}

			LastStatus = status;

			_comm.Response(status);
			return status.Valid;
		}

		private static void InverterResetClearedError(object sender, IDischargerStatus status) {

		}

		private bool ProcessInverterVersionResponse(string message) {
			var version = DischargeVersion.ParseInverterResponse(message);

			_comm.Response(version);
			return version.Valid;
		}

		/// <summary>
		/// Stores the parsed bootloader reply; while a channel has claimed the inverter, it sends
		/// "X" and then "R", so the controller leaves the bootloader and resets before the reply is
		/// forwarded.
		/// </summary>
		private bool ProcessBootloaderVersionResponse(string response, string message) {

			LastBootloaderResponse = BootloaderVersionResponse.ParseInverterResponse(_comm.Iface, response, message);
			if (UsedChannel != Channel.None) {
				SendCommand("X", null, allowedToLog: true);
				Thread.Sleep(10); // need some time for the micro controller to disable the bootloader
				SendCommand("R", null, allowedToLog: true);
			}

			_comm.Response((BootloaderVersionResponse)LastBootloaderResponse);
			return LastBootloaderResponse.Valid;
		}

		private bool ProcessDebugLineEvent(string message) {
			var debugLine = DischargeDebugLine.ParseInverterResponse(_comm.Iface, message);

			_comm.AsyncMessage(debugLine);
			return debugLine.Valid;
		}

		/// <summary>
		/// Runs first in gotDischargerVersion, so Version and Checksum are already updated when
		/// IsValidDischargerDevice reads Version. A null version reports a communication failure
		/// only when no version was known before.
		/// </summary>
		private void setVersion(object sender, IDischargerVersion version) {
			if (version != null) {
				Version = version.FirmwareVersion;
				Checksum = version.CheckSum;
				_comm.Iface.VersionChanged(version);
			} else {
				if (Version == null) {
					SendValidationError(Utils.Format(Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
				}
			}
		}

		/// <summary>
		/// Starts the chain: a status request answered in gotDischargerStatus, then a version
		/// request answered in gotDischargerVersion, which reports the result. The callback
		/// replaces any earlier one.
		/// </summary>
		public void Authenticate(Action<AuthenticationResult> valid) {
			valid.Validate();
			_inverterValidated = valid;
			TryGetInverterStatus();
		}

		private void TryGetInverterStatus() {
			GetStatus(gotDischargerStatus);
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter status");
		}

		/// <summary>
		/// The version is requested whether or not a valid status arrived, so the status result
		/// does not change the next step.
		/// </summary>
		private void gotDischargerStatus(object sender, IDischargerStatus status) {
			if (status != null && status.Valid) {
				TryGetInverterVersion();
                return;
            }
		    TryGetInverterVersion();
        }

		/// <summary>
		/// If the version command cannot be sent, authentication ends at once with Successful and
		/// no version check.
		/// </summary>
		private void TryGetInverterVersion() {
			if (!GetVersion(gotDischargerVersion)) {
				_comm.Iface.LogDebug(Source.Authentication, "Can't get inverter status");
				SendValidationResult(AuthenticationResult.Successful);
				return;
			}
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter version");
		}

		/// <summary>
		/// A null version yields AuthenticationTimedOut, reported as AC not connected when the
		/// interface has no discharger version and as a communication failure otherwise. Each later
		/// failing check sets its own result, and a version that passes every check is only logged,
		/// leaving Successful.
		/// </summary>
		private void gotDischargerVersion(object sender, IDischargerVersion version) {
			var result = AuthenticationResult.Successful;

			setVersion(sender, version);

			// Checks run in order and only the first failure is reported.
			if (version == null) {
				if (_comm.Iface.DischargerVersion == DischargerVersion.None) {
					SendValidationError(Utils.Format(Strings.ACNotConnectedOnInitialize, _comm.Iface.ScannedSerial));
				} else {
					SendValidationError(Utils.Format(Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
				}
				result = AuthenticationResult.AuthenticationTimedOut;
			} else if (!IsValidDischargerDevice(version, out result)) {
					SendValidationError(Utils.Format(Strings.InvalidInverterFirmwareVersion, version.FirmwareVersion, version.CheckSum));
			} else if (version.InverterType != _comm.Iface.DeviceTypeString) {
				SendValidationError($"Found invalid inverter firmware, " +
									$"required: '{_comm.Iface.DeviceTypeString}' " +
									$"found '{version.InverterType}'");
					result = AuthenticationResult.InvalidInverterForDevice;
			} else if (!_comm.Iface.AllowedInverter.HardwareVersion.Any(v => v == version.HardwareVersion)) {
					SendValidationError($"Found valid inverter hardware, " +
										$"required: '{_comm.Iface.AllowedInverter.HardwareVersion}' " +
										$"found '{version.HardwareVersion.Major}'");
					result = AuthenticationResult.InvalidInverterHardwareVersion;
			} else if (_comm.Iface.DischargerVersion == DischargerVersion.None) {
				SendValidationError(Utils.Format(Strings.InverterPSUReadoutInvalid, _comm.Iface.ScannedSerial));
				result = AuthenticationResult.InvalidInverterHardwareVersion;
			} else {
				_comm.Iface.LogDebug(Source.Authentication,
										  "Found valid inverter version:  0x{0:X2} Checksum 0x{1:X4}",
										  version.FirmwareVersion,
										  version.CheckSum);

			}
			SendValidationResult(result);
		}

		/// <summary>
		/// Hands the result to the stored callback once and swaps in an empty handler, so a later
		/// reply cannot report a second result.
		/// </summary>
		private void SendValidationResult(AuthenticationResult result) {
			_inverterValidated(result);
			_inverterValidated = b => { };
		}

		/// <summary>
		/// Firmware with major version 4 passes without the list check. Otherwise the firmware
		/// version must match an allowed entry whose checksum list contains the reported checksum;
		/// a known version with an unlisted checksum gives InvalidInverterVersion. A
		/// NotImplementedException from the check returns false.
		/// </summary>
		private bool IsValidDischargerDevice(IDischargerVersion dv, out AuthenticationResult result) {
			result = AuthenticationResult.Successful;
			try {
				// Inverter test device firmware
				if (Version.Major == 4) return true;

				if (!_comm.Iface.AllowedInverterVersions.Any(s => s.Version == dv.FirmwareVersion && s.Checksums.Contains(dv.CheckSum))) {
					result = AuthenticationResult.InvalidInverterVersion;
					return false;
				}
			}
			catch (NotImplementedException) {
				return false;
			}

			return true;
		}

		#region public functions
		public bool GetStatus(Action<object, IDischargerStatus> callback) {
			return SendCommand("S", callback.Validate());
		}

		public bool GetVersion(Action<object, IDischargerVersion> callback) {
			return SendCommand("V", callback.Validate());
		}

		/// <summary>
		/// Currents are multiplied by 1000 and truncated, and powers are truncated to whole
		/// numbers; the minimum discharge voltage is not passed on.
		/// </summary>
		public bool SetLimits(double contCurrent, double maxCurrent, double contPower, double maxPower, double minDischargeVoltage, Action<object, IDischargerStatus> callback) {
			callback.Validate();
			return SetLimits((uint)(contCurrent * 1000.0), (uint)(maxCurrent * 1000.0), (uint)contPower, (uint)maxPower, callback);
		}

		private bool SetLimits(uint contCurrent, uint maxCurrent, uint contPower, uint maxPower, Action<object, IDischargerStatus> callback) {
			// Each limit becomes at least four uppercase hex digits, in the order continuous
			// current, maximum current, continuous power, maximum power; a continuous current of
			// 2.5 becomes 2500, sent as "09C4". This command is sent with logging off.
			return SendCommand(string.Format("L{0:X4}{1:X4}{2:X4}{3:X4}", contCurrent, maxCurrent, contPower, maxPower), callback.Validate(), allowedToLog: false);
		}

		public bool SetCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback) {
			// Negative currents are sent as zero.
			current = Math.Max(current, 0.0);
			return SendCommand(string.Format("P{0:X4}", CalculateK(current)), callback.Validate(), allowedToLog: true);
		}

		/// <summary>
		/// K is the current times 1949.696, capped at 0xFFFF and truncated. For example, 10.0 gives
		/// 19496.96, which is sent as "P4C28", and anything above about 33.6 is sent as "PFFFF".
		/// </summary>
		private static ushort CalculateK(double current) {
			var k = (1949696.0 * current) / 1000.0;
			// Make sure the K value is not too high 
			k = Math.Min(k, 0xFFFF);
			return (ushort)k;
		}

		/// <summary>
		/// "f1" forces the fan on, "f0" forces it off, and a bare "f" returns it to normal
		/// operation.
		/// </summary>
		public bool FanControl(FanAction action, Action<object, IDischargerStatus> callback) {
			var cmd = "f";
			switch (action) {
				case FanAction.ForceOn:
					cmd += "1";
					break;
				case FanAction.NormalOperation:
					break;
				case FanAction.ForceOff:
					cmd += "0";
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(action));
			}
			return SendCommand(cmd, callback.Validate(), allowedToLog: true);
		}

		public bool SetAcGridLimits(double minFrequency, double maxFrequency, double minVoltage, double maxVoltage, Action<object, IDischargerStatus> callback) {
			return false; // Does not exist in this version
		}

		public bool SetAcRange(ACRange acRange, Action<object, IDischargerStatus> callback) {
			return false; // Does not exist in this version
		}

		public bool SetDcRange(DCRange dcRange, Action<object, IDischargerStatus> callback) {
			return false;
		}

		public bool UpdateFirmware(Action callback) {
			return false;
		}

		/// <summary>
		/// Sends "E" followed by two hex digits per byte, so {0x01, 0xAB} becomes "E01AB".
		/// </summary>
		public bool WriteMcuSerial(byte[] serial, Action<object, IDischargerVersion> callback) {
			var builder = new StringBuilder();
			builder.Append("E");
			foreach (var b in serial) builder.Append(b.ToString("X2"));
			return SendCommand(builder.ToString(), callback.Validate(), allowedToLog: true);
		}

		public bool Reset(Action<object, IDischargerStatus> callback) {
			return SendCommand("R", callback.Validate());
		}
		#endregion

		/// <summary>
		/// Raises ValidationError only when the message differs from the previous one, so a
		/// repeated failure is reported once until Offline or Online clears the memory.
		/// </summary>
		private void SendValidationError(string message) {
			if(message != _lastValidationError) ValidationError(message);
			_lastValidationError = message;
		}

		/// <summary>
		/// Every command is terminated with a carriage return before sending, and the send result
		/// is returned to the caller.
		/// </summary>
		private bool SendCommand(string cmd, ICallback callback, bool allowedToLog = true) {
			_lastCommand = cmd + "\r";
			return _comm.SendCommand(_lastCommand, allowedToLog, callback);
		}

		#region IDischarger extended
		public DischargerVersion DischargerVersion => DischargerVersion.V1;

		public IDischargerBootloader LastBootloaderResponse { get; private set; }
		public IDischargerStatus LastStatus { get; private set; }
		public double Temperature { get; private set; }
		public int TemperaturePercentage { get; private set; }
		/// <summary>
		/// The thresholds fall from ambient (580) through fan off (371) and fan on (331) to
		/// critical (160), so HasOverTemperature is true when the reading drops below 165.
		/// </summary>
		public double TemperatureAmbient => 580.0;
		public double TemperatureFanOn => 331.0;
		public double TemperatureFanOff => 371.0;
		public double TemperatureCritical => 160.0;
		public bool HasOverTemperature => Temperature < TemperatureCritical + CriticalTemperatureSpacing;
		public Channel UsedChannel => _usedChannel.Value;
		public Version Version { get; private set; }
		public string HardwareVersion => "A";
		public Version HardwareVersionObject => new Version(0, 0);
		public uint Checksum { get; private set; }
		public bool IsUsed => UsedChannel != Channel.None;
		public bool IsFree => UsedChannel == Channel.None;
		public bool IsOnline { get; set; }
		private string LastCommand => _lastCommand.Trim('\r', '\n', '\0');
		#endregion IDischarger extended
	}
}
