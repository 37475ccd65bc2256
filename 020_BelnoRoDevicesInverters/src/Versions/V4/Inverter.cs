/*
 * Drives a V4 inverter over an InverterCommunication link. Commands are built as DischargerPacket
 * frames with a rising sync ID and sent with a callback. Incoming InverterDataPacket fragments are
 * joined in ProcessData, picked by their response letter, parsed, and handed back to the link as
 * either a command response or an async message. Authentication is a chain of callbacks: a status
 * request repeated until it is valid, then a version check against the interface's allowed
 * settings, then hardware info, then one AuthenticationResult to the stored handler. A second,
 * byte-level interface for the bootloader sends raw bytes in chunks and reads bytes back from a
 * blocking queue of blocks.
 */
using BelnoRo.Core.Data;
using BelnoRo.Core.Communication;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;

using BelnoRo.Devices.Inverters.Versions.V4.Responses;
using BelnoRo.Devices.Inverters.Versions.V4.Responses.Native;
using static BelnoRo.Core.Utils;


namespace BelnoRo.Devices.Inverters.Versions.V4
{
	class Inverter : IInverter, Bootloaders.V2.ICommunication
	{
		/// <summary>
		/// Largest chunk WriteRead passes to one SendCommand call; for example, 120 bytes go out as
		/// chunks of 56, 56 and 8.
		/// </summary>
		private const int USB_IN_BUFFER_SIZE = 56;

		/// <summary>
		/// Last message raised through ValidationError, so a repeated identical message is not
		/// raised again; Offline and Online clear it so the same message can be raised after a
		/// reconnect.
		/// </summary>
		private string _lastValidationError;
		/// <summary>
		/// Most recent command packet, kept so the warnings in ProcessData can name the command
		/// that was last sent.
		/// </summary>
		DischargerPacket _lastCommand;
		readonly InverterCommunication _comm;
		/// <summary>
		/// Response still being built from fragments; it is set back to null once complete, so the
		/// next FollowID 0 fragment starts a new one.
		/// </summary>
		DischargerPacket _responsePacket;
		/// <summary>
		/// Async status still being built from fragments, kept apart from the response so the two
		/// streams can be joined at the same time.
		/// </summary>
		DischargerPacket _asyncStatus;

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event Action<string> CommandSend = b => { };
		public event Action<string> ValidationError = b => { };
		public event Action<InverterResponse> ResponseReceived = b => { };
		
		DischargerHardwareInfo _hardwareInfo;
		/// <summary>
		/// Handler for the current authentication run; SendValidationResult swaps it for a no-op
		/// after calling it, so each run reports at most once.
		/// </summary>
		private Action<AuthenticationResult> _inverterValidated = b => { };
		readonly BlockingCollection<byte[]> _dischargerData = new BlockingCollection<byte[]>();

		/// <summary>
		/// Channel that owns the discharger, with Channel.None meaning free; IsUsed, IsFree and
		/// UsedChannel are all read from it.
		/// </summary>
		readonly AtomicEnum<Channel> _usedChannel = new AtomicEnum<Channel>(Channel.None);
		/// <summary>
		/// Latest valid status, compared against each new one to spot changes in error fields and
		/// exposed as LastStatus.
		/// </summary>
		readonly AtomicObject<DischargeStatus> _lastStatus = new AtomicObject<DischargeStatus>();
		/// <summary>
		/// Incremented for every command so each packet carries a new sync ID.
		/// </summary>
		readonly AtomicByte _syncID = new AtomicByte();


		public Inverter(InverterCommunication comm)
		{
			_comm = comm ?? throw new ArgumentNullException(nameof(comm));
			// Starting online means Online does nothing until Offline has been called once.
			IsOnline = true;
			_usedChannel.Set(Channel.None);

			Logger.Debug(Source.InverterCommunication, "Create new inverter instance");
		}

		/// <summary>
		/// Calling it again while already offline does nothing; otherwise it drops the known
		/// version and checksum and tells the interface the version is gone by passing null.
		/// </summary>
		public void Offline()
		{
			if (!IsOnline)
			{
				return;
			}
			IsOnline = false;
			Version = null;
			Checksum = 0;
			_lastValidationError = null;

			_comm.Iface.VersionChanged(null);
		}
		
		/// <summary>
		/// Re-runs authentication with the stored handler; after a finished run that handler is the
		/// no-op, so the result of this run reaches no one unless Authenticate was called again.
		/// </summary>
		public void Online()
		{
			if (IsOnline)
			{
				return;
			}

			IsOnline = true;
			_lastValidationError = null;
			Authenticate(_inverterValidated);
		}

		/// <summary>
		/// Both methods pass the new and the prior channel to the atomic Set and return its bool
		/// result.
		/// </summary>
		public bool ClaimDischarger(Channel channel)
		{
			return _usedChannel.Set(channel, Channel.None);
		}

		public bool ReleaseDischarger(Channel channel)
		{
			return _usedChannel.Set(Channel.None, channel);
		}

		/// <summary>
		/// Fragment handling: a FollowID 0 fragment always starts a new packet and drops any
		/// partial one, while a nonzero FollowID with nothing in progress is ignored. For example,
		/// fragments 0, 1, 2 build one packet, but a lone fragment 1 is dropped. A finished packet
		/// is parsed by its response letter. Any exception, including the 'U' and 'I' replies, is
		/// logged and reported as InvalidResponseReceived.
		/// </summary>
		public void ProcessData(InverterDataPacket p)
		{
			string skipReason = null;
			try
			{
				DischargerPacket resultPacket;
				switch (p.Classification)
				{
					case DischargerCommType.Response:
						if (_responsePacket == null || p.FollowID == 0)
						{
							if (p.FollowID != 0)
							{
								return;
							}

							_responsePacket = new DischargerPacket(p);
						}
						resultPacket = _responsePacket;
						break;
					case DischargerCommType.AsyncStatus:
						if (_asyncStatus == null || p.FollowID == 0)
						{
							if (p.FollowID != 0)
							{
								return;
							}

							_asyncStatus = new DischargerPacket(p);
						}
						resultPacket = _asyncStatus;
						break;
					default:
						throw new InvalidDataException($"Invalid data packet recieved: {p}");
				}

				// A false result leaves the packet pending so that later fragments are added to
				// it.
				if (!resultPacket.AddData(p))
				{
					return;
				}

				// The slot is cleared by reference before parsing, so a parse error cannot leave a
				// finished packet to collect more fragments.
				if (_asyncStatus == resultPacket)
				{
					_asyncStatus = null;
				}
				else if (_responsePacket == resultPacket)
				{
					_responsePacket = null;
				}

				_comm.Iface.LogDebug(Source.InverterCommunication, " ###### Received from Inverter: {0}", resultPacket);

				bool invalidResponse = false;
				if (!invalidResponse)
				{
					InverterResponse response = null;
					// Upper- and lower-case letters map to the same parser.
					switch (resultPacket.CommandResponseCode)
					{
						case 'S':
						case 's':
							response = ProcessInverterStatusResponse(resultPacket);
							break;
						case 'V':
						case 'v':
							response = ProcessInverterVersionResponse(resultPacket);
							break;
						case 'H':
						case 'h':
							response = ProcessInverterHardwareResponse(resultPacket);
							break;
						// These throw so that the catch block below logs them and signals an
						// invalid response.
						case 'U': // Unknown command received
							throw new Exception("from discharger: unknown command received");
						case 'I': // Incomplete command
							throw new Exception("from discharger: incomplete command received");
						default:
							throw new ArgumentOutOfRangeException($"Invalid response type: {resultPacket.CommandResponseCode}");
					}
					
					// Routing uses the class of the final fragment, which matches the slot that
					// completed.
					if (p.Classification == DischargerCommType.AsyncStatus)
					{
						_comm.AsyncMessage(response);
					}
					else
					{
						_comm.Response(response);
					}
				}
				else // invalid response, skip to next command, because the discharger should have redone the command
				{
					_comm.Iface.LogWarning(Source.InverterCommunication, Format("Communication error ({0}) while sending command ({1}) with skipping response({2})", resultPacket, _lastCommand, skipReason));
					_comm.InvalidResponseReceived();
				}
			}
			catch (Exception ex)
			{
				_comm.Iface.LogWarning(Source.InverterCommunication, Format("Last command ({0}) generated error ({1}) with skipping response({2})", _lastCommand, ex.Message, skipReason));
				_comm.InvalidResponseReceived();
			}
		}

		/// <summary>
		/// An invalid status is returned without touching any state. A valid one is compared with
		/// the previous status and stored, and it updates the temperature unless there is an AC
		/// error. When a channel owns the discharger and there is an AC or DC error, it waits 50 ms
		/// and then sends a reset with a no-op callback.
		/// </summary>
		InverterResponse ProcessInverterStatusResponse(DischargerPacket p)
		{
			var status = DischargeStatus.ParseInverterResponse(_comm.Iface, this, Version, p);
			if (status.Valid)
			{
				_comm.Device.LogWarning(Source.InverterCommunication, $"inverter status received for debugging purposes: {status}");

				if (_lastStatus.Value == null)
				{
					_comm.Device.LogWarning(Source.InverterCommunication, $"First inverter status received during this run: {status}");
				}

				// check for valid fields to check if we are loosing status information
				if (_lastStatus.Value != null)
				{
					// A warning is logged if any of these four error fields differs from the
					// previous status.
					if (status.HasError != _lastStatus.Value.HasError ||
						status.ResetCause != _lastStatus.Value.ResetCause ||
						status.LastErrorStatus != _lastStatus.Value.LastErrorStatus ||
						status.ErrorCode != _lastStatus.Value.ErrorCode)
					{
						_comm.Device.LogWarning(Source.InverterCommunication, $"Inverter has changed important status field from:\r\n..: {_lastStatus}\r\nTo: {status}");
					}
				}
				// The status is stored before any reset is sent, so the next status is compared
				// against this one.
				_lastStatus.Set(status);

				//temperature is unreliable if AC module has error
				if (!status.ACErrorCode)
				{
					Temperature = status.Temperature;
					TemperaturePercentage = status.TemperaturePercentage;
				}

				if (IsUsed)
				{
					// Clearing an active error once it's been detected
					if (status.ACErrorCode || status.DCErrorCode)
					{
						// This blocks the thread running ProcessData for 50 ms before the reset
						// command is sent.
						System.Threading.Thread.Sleep(50);
						Reset(InverterResetClearedError);
					}
				}
			}

			return status;
		}

		static void InverterResetClearedError(object sender, IDischargerStatus status)
		{
		}

		InverterResponse ProcessInverterVersionResponse(DischargerPacket p)
		{
			return DischargeVersion.ParseInverterResponse(p);
		}

		InverterResponse ProcessInverterHardwareResponse(DischargerPacket p)
		{
			return DischargerHardwareInfo.ParseInverterResponse(p);
		}

		/// <summary>
		/// A non-null version sets Version and Checksum and notifies the interface. A null version
		/// raises the failure message only while no version is known, so a dropped reply after a
		/// good one stays silent.
		/// </summary>
		void setVersion(object sender, IDischargerVersion version)
		{
			if (version != null)
			{
				Version = version.FirmwareVersion;
				Checksum = version.CheckSum;
				_comm.Iface.VersionChanged(version);
			}
			else if (Version == null) // error message only valid when version is null
			{
				SendValidationError(Format(Text.Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
			}
		}

		public void Authenticate(Action<AuthenticationResult> valid)
		{
			valid.Validate();
			_inverterValidated = valid;
			TryGetInverterStatus();
		}

		/// <summary>
		/// First step of the chain; the reply comes back in gotDischargerStatus.
		/// </summary>
		void TryGetInverterStatus()
		{
			GetStatus(gotDischargerStatus);
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter status");
		}

		/// <summary>
		/// Retries without limit: each null or invalid status sends a new status request.
		/// </summary>
		void gotDischargerStatus(object sender, IDischargerStatus status)
		{
			if (status != null && status.Valid)
			{
				TryGetInverterVersion();
			}
			else
			{
				TryGetInverterStatus();
			}
		}

		void TryGetInverterVersion()
		{
			GetVersion(gotDischargerVersion);
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter version");
		}

		/// <summary>
		/// Checks run in order, and the first to fail sets the result: null version (timed out),
		/// allowed version and checksum, inverter type prefix, allowed hardware version, then a
		/// known DischargerVersion. Success moves on to hardware info. An
		/// ArgumentOutOfRangeException sends the version request again.
		/// </summary>
		void gotDischargerVersion(object sender, IDischargerVersion version)
		{
			try
			{
				AuthenticationResult res = AuthenticationResult.Successful;

				var valid = version == null
					|| _comm.Iface.AllowedInverterVersions.Any(
						s => s.Version == _comm.Iface.AllowedInverter.FirmwareVersion && s.Checksums.Any(c => c == version.CheckSum));

				valid = true;

				if (!valid)
				{
					return;
				}

				// Runs before the checks, so Version and Checksum take the reported values even
				// when the version is then rejected.
				setVersion(sender, version);
				if (version == null)
				{
					// The message depends on whether the interface knows its DischargerVersion.
					SendValidationError(_comm.Iface.DischargerVersion == DischargerVersion.Unknown ? Format(Text.Strings.ACNotConnectedOnInitialize, _comm.Iface.ScannedSerial) : Format(Text.Strings.InverterCommunicationFailureOnInitialize, _comm.Iface.ScannedSerial));
					res = AuthenticationResult.AuthenticationTimedOut;
				}
				else if (!IsValidDischargerDevice(version, out res))
				{
					res = AuthenticationResult.InvalidInverterVersion;
				}
				else if (!version.InverterType.StartsWith(_comm.Iface.DeviceTypeString))
				{
					SendValidationError("Found invalid inverter firmware, required: '" + _comm.Iface.DeviceTypeString + "' found '" + version.InverterType + "'");
					res = AuthenticationResult.InvalidInverterVersion;
				}
				else if (_comm.Iface.AllowedInverter.HardwareVersion.All(v => v != version.HardwareVersion))
				{
					SendValidationError($"Found valid inverter hardware, required: '{_comm.Iface.AllowedInverter.HardwareVersion}' found '{version.HardwareVersion.Major}'");
					res = AuthenticationResult.InvalidInverterHardwareVersion;
				}
				else if (_comm.Iface.DischargerVersion == DischargerVersion.Unknown)
				{
					SendValidationError(Format(Text.Strings.InverterPSUReadoutInvalid, _comm.Iface.ScannedSerial));
					res = AuthenticationResult.InvalidInverterHardwareVersion;
				}
				else
				{
					_comm.Iface.LogDebug(Source.Authentication, "Found valid inverter version:  {0} Checksum 0x{1:X4}", version.FirmwareVersion, version.CheckSum);
				}

				// Only success goes on to the hardware request; every failure ends the run here.
				if (res == AuthenticationResult.Successful)
				{
					TryGetInverterHardwareInfo();
				}
				else
				{
					SendValidationResult(res);
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				TryGetInverterVersion();
			}
		}

		void TryGetInverterHardwareInfo()
		{
			GetHardwareInfo(gotDischargerHardwareInfo);
			_comm.Iface.LogDebug(Source.Authentication, "Get inverter hardware info");
		}

		void gotDischargerHardwareInfo(object sender, IDischargerHardwareInfo info)
		{
			try
			{
				// The `as` cast leaves null for any other type; HardwareVersionObject then falls
				// back to 0.0.0.0.
				_hardwareInfo = info as DischargerHardwareInfo;
				SendValidationResult(AuthenticationResult.Successful);
			}
			catch (ArgumentOutOfRangeException)
			{
				TryGetInverterHardwareInfo();
				return;
			}
		}

		void SendValidationResult(AuthenticationResult result)
		{
			_inverterValidated(result);
			_inverterValidated = b => { };
		}

		/// <summary>
		/// Version was just set from dv by setVersion, so the debug firmware version skips the list
		/// check. Otherwise some allowed entry must match the firmware version and contain the
		/// checksum. A NotImplementedException gives false.
		/// </summary>
		bool IsValidDischargerDevice(IDischargerVersion dv, out AuthenticationResult result)
		{
			result = AuthenticationResult.Successful;
			try
			{
				if (Version != _comm.Iface.AllowedInverter.DebugFirmwareVersion)
				{
					if (!_comm.Iface.AllowedInverterVersions.Any(
						s => s.Version == dv.FirmwareVersion && s.Checksums.Contains(dv.CheckSum)))
					{
						result = AuthenticationResult.InvalidInverterVersion;
					}
				}
			}
			catch (NotImplementedException)
			{
				return false;
			}

			return result == AuthenticationResult.Successful;
		}

		/// <summary>
		/// This commands sends a status request to the inverter. This will force the inverter to update and report its internal state.
		/// </summary>
		public bool GetStatus(Action<object, IDischargerStatus> callback)
		{
			return SendCommand('S', callback.Validate());
		}

		/// <summary>
		/// This commands sends the inverter version to the master microprocessor.
		/// </summary>
		public bool GetVersion(Action<object, IDischargerVersion> callback)
		{
			return SendCommand('V', callback.Validate());
		}

		/// <summary>
		/// This commands requests the inverter hardware information.
		/// </summary>
		public bool GetHardwareInfo(Action<object, IDischargerHardwareInfo> callback)
		{
			return SendCommand('H', callback.Validate());
		}

		/// <summary>
		/// Commands the inverter, to use the new provided limits for the discharge profile
		/// </summary>
		public bool SetLimits(double contCurrent, double maxCurrent, double contPower, double maxPower, double minDischargeVoltage, Action<object, IDischargerStatus> callback)
		{
			// The five limits are each converted with the same fixed-point settings and sent in
			// this parameter order.
			return SendCommand('L', callback.Validate(), FpConverter.ToFixedPoint(contCurrent, true, 15), FpConverter.ToFixedPoint(maxCurrent, true, 15), FpConverter.ToFixedPoint(contPower, true, 15), FpConverter.ToFixedPoint(maxPower, true, 15), FpConverter.ToFixedPoint(minDischargeVoltage, true, 15));
		}

		/// <summary>
		/// Commands the inverter to draw the given current, in the fixed point of the limits;
		/// a negative current is sent as 0.
		/// </summary>
		public bool SetCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback)
		{
			return SendCommand('P', callback.Validate(), FpConverter.ToFixedPoint(Math.Max(current, 0), true, 15));
		}

		/// <summary>
		/// Fan configuration command
		/// </summary>
		public bool FanControl(FanAction action, Action<object, IDischargerStatus> callback)
		{
			// The enum's numeric value is sent as the only argument.
			return SendCommand('F', callback.Validate(), (uint)action);
		}

		/// <summary>
		/// Sets the AC range
		/// </summary>
		public bool SetAcRange(ACRange acRange, Action<object, IDischargerStatus> callback)
		{
			return SendCommand('A', callback.Validate(), (uint)acRange);
		}

		/// <summary>
		/// Sets the DC range
		/// </summary>
		public bool SetDcRange(DCRange dcRange, Action<object, IDischargerStatus> callback)
		{
			return SendCommand('D', callback.Validate(), (uint)dcRange);
		}

		/// <summary>
		/// Not supported here: it returns false and sends nothing.
		/// </summary>
		public bool SetAcGridLimits(double minFrequency, double maxFrequency, double minVoltage, double maxVoltage, Action<object, IDischargerStatus> callback)
		{
			return false;
		}

		public bool UpdateFirmware(Action callback)
		{
			// No firmware updates for dcinverter anymore
			return false;
		}

		/// <summary>
		/// Send serial number (including write into flash) to discharger
		/// </summary>
		public bool WriteMcuSerial(byte[] serial, Action<object, IDischargerVersion> callback)
		{
			// The first eight bytes are read as two 32-bit words in the machine's byte order; a
			// null array or one shorter than eight bytes throws.
			var arguments = new[]
			{
				BitConverter.ToUInt32(serial, 0),
				BitConverter.ToUInt32(serial, 4),
			};
			return SendCommand('E', callback.Validate(), arguments);
		}

		void SendValidationError(string message)
		{
			if (_lastValidationError != message)
			{
				ValidationError(message);
			}

			_lastValidationError = message;
		}

		/// <summary>
		/// This commands sends a reset command to all parts of the discharger, including the display and the lamps.
		/// </summary>
		public bool Reset(Action<object, IDischargerStatus> callback)
		{
			return SendCommand('R', callback.Validate());
		}


		/// <summary>
		/// Each call takes the next sync ID, records the packet in _lastCommand, writes its bytes
		/// as hex to the console, and returns the link's result for sending it with the callback.
		/// </summary>
		bool SendCommand(char command, ICallback callback, params uint[] args)
		{
			_lastCommand = DischargerPacket.CreateCommandPacket(_syncID.Increment(), command, args);

			Console.WriteLine("Command sent to inverter: " + BitConverter.ToString(_lastCommand.OutputData));

			return _comm.SendCommand(_lastCommand.OutputData, true, callback);
		}


		#region Mif51 imitation layer
		/// <summary>
		/// Byte-level interface used by the bootloader, bypassing the packet framing above.
		/// </summary>
		public void ResetInput()
		{
		}

		public bool PutChar(int chr)
		{
			return _comm.SendCommand(new[] { (byte)chr });
		}

		byte[] _lastBlock;
		int _blockOffset;

		/// <summary>
		/// Bytes come from the current block until it runs out; then the next block is taken from
		/// the queue, waiting up to Timeout milliseconds, or a TimeoutException is thrown.
		/// </summary>
		public int GetChar()
		{
			if (_lastBlock != null && _blockOffset < _lastBlock.Length)
			{
				byte res = _lastBlock[_blockOffset];

				_blockOffset++;
				return res;
			}

			// With Timeout at its default of 0, this returns at once when the queue is empty.
			if (!_dischargerData.TryTake(out _lastBlock, Timeout))
			{
				throw new TimeoutException("no data received");
			}

			_blockOffset = 0;

			byte outv = _lastBlock[_blockOffset];
			_blockOffset++;
			return outv;
		}

		/// <summary>
		/// The non-short-circuit &amp; in the loop condition still stops after the first failed
		/// chunk. The read happens whatever the write result, so a failed write usually ends in a
		/// read timeout.
		/// </summary>
		public byte[] WriteRead(byte[] data, int readLength)
		{
			bool writeSuccess = true;
			int packetNumber = 0;
			for (int i = 0; i < data.Length & writeSuccess; ++packetNumber)
			{
				var subset = data.Skip(i).Take(USB_IN_BUFFER_SIZE).ToArray();
				writeSuccess &= _comm.SendCommand(subset);
				i += subset.Length;
			}

			return Read(readLength);
		}

		/// <summary>
		/// Blocks once per byte through GetChar; a length of 0 returns an empty array without
		/// reading.
		/// </summary>
		public byte[] Read(int length)
		{
			byte[] outv = new byte[length];
			int i = 0;
			while (i < length)
			{
				outv[i++] = (byte)GetChar();
			}
			return outv;
		}

		public int Timeout { get; set; }
		public DischargerVersion DischargerVersion => DischargerVersion.V4;
		public IDischargerBootloader LastBootloaderResponse { get; private set; }
		public IDischargerStatus LastStatus => _lastStatus.Value;
		public double Temperature { get; private set; }
		public int TemperaturePercentage { get; private set; }
		public double TemperatureAmbient => 20;
		public double TemperatureFanOn => -1;
		public double TemperatureFanOff => -1;
		public double TemperatureCritical => 95;

		/// <summary>
		/// True only above 95 degrees; exactly 95 is not over temperature.
		/// </summary>
		public bool HasOverTemperature => Temperature > TemperatureCritical;
		public Channel UsedChannel => _usedChannel.Value;
		public Version Version { get; private set; }

		/// <summary>
		/// Major is shown as a letter counted from 'A', so Version(1,2,3,4) becomes "B.2.3 (mech:
		/// 4)".
		/// </summary>
		public string HardwareVersion
		{
			get
			{
				Version res = HardwareVersionObject;
				return $"{(char)('A' + res.Major)}.{res.Minor}.{res.Build} (mech: {res.Revision})";
			}
		}
		/// <summary>
		/// With no hardware info yet, the fallback renders as "A.0.0 (mech: 0)".
		/// </summary>
		public Version HardwareVersionObject => _hardwareInfo?.HardwareVersion ?? new Version(0, 0, 0, 0);
		public uint Checksum { get; private set; }
		public bool IsUsed => UsedChannel != Channel.None;
		public bool IsFree => UsedChannel == Channel.None;
		public bool IsOnline { get; set; }
		#endregion
	}
}
