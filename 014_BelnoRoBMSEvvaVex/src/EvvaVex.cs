/*
 * Drives EvvaVex battery readouts over an SBS channel at a fixed address. Each read entry wraps
 * its callback in a read-mode object, stores it as the single current read mode, picks the
 * register-set sequence for that mode and walks the registers asynchronously. The first read after
 * a reset walks the configuration registers first, and the requested sets only after that.
 * Completion comes back through BmsRegisterSetFinished, or through SaveBMSEventLog for the
 * complete log, and both invoke the stored read mode and then clear it. The chip type set by
 * UsingChipMode selects the voltage, current and capacity scaling, and event logs are compacted by
 * folding repeated entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.BMS.EvvaVex.EventLog;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using MultiLang;
using IRegisterSet = BelnoRo.BMS.EvvaVex.RegisterSets.IRegisterSet;
// ReSharper disable RedundantSuppressNullableWarningExpression

namespace BelnoRo.BMS.EvvaVex
{
	public class EvvaVex : BmsDynamicDataProvider, IParentDevice, IParentDevice<ISBSResponse, ISbsRegister>, IBMSEventLogPlugin, IBMSClient
	{
		internal const int MaximumRetryCount = 5;
		/// <summary>
		/// Chosen by UsingChipMode; ScaleVoltage, ScaleAmpere, ScaleCapacity and MinVoltage switch
		/// on it and throw for any other value.
		/// </summary>
		private EBMSChip _currentBmsChip;

		#region Communication parameters
		/// <summary>
		/// The candidate communication parameters. Address 0x0B was select because is was the only address that uses all kind of commands
		/// </summary>
		internal static readonly BMSChannelConfiguration BmsChannelConfiguration = new BMSChannelConfiguration()
		{
			Address = 0x0B,
			Mode = BMSModeRegister.I2CUseRestart,
			InternalNackRetryCount = 3,
			SoftwareExtension = BMSExtensionMode.Sbs
		};
		#endregion Communication parameters

		/// <summary>
		/// Configuration registers, walked before the first read after each reset.
		/// </summary>
		private readonly BmsConfigRegisterSet _bmsConfig;
		/// <summary>
		/// Kept from the last identification or full read; tracking reads do not replace it.
		/// </summary>
		private BmsRegisterSet? _regset;
		/// <summary>
		/// The set handed to the read-mode callback on success; tracking, identification and full
		/// reads replace it, and log reads leave it as it is.
		/// </summary>
		private IRegisterSet? _currentRegset;
		internal static ChecksumCRC8 CRC = new ChecksumCRC8();

		public override string GetSettingsXML()
		{
			return _settings.GetXML();
		}

		/// <summary>
		/// On XML that cannot be parsed the current settings are kept and false is returned.
		/// </summary>
		public override bool ParseSettingsXML(string settings)
		{
			Settings? s = Settings.ParseXML(settings);
			if (s == null)
				return false;
			_settings = s;
			return true;
		}

		private Settings _settings = new Settings();
		/// <summary>
		/// The single in-flight read: each new read overwrites it, and completion clears it only
		/// while it still holds the same object.
		/// </summary>
		private readonly AtomicObject<ReadModeCallback> _readMode = new AtomicObject<ReadModeCallback>();
		/// <summary>
		/// Set once the configuration registers have been read successfully, and cleared by _Reset
		/// so the next read repeats that walk.
		/// </summary>
		private readonly AtomicBool _initialized = new AtomicBool();

		internal BatteryModeRegister Mode => _bmsConfig.BatteryMode;
		internal BmsProtocolRegister Protocol => _bmsConfig.Protocol;

		public EvvaVex() : base("EvvaVex BMS Support Plugin", Utils.GetAssemblyGuid(), "Support interface for the EvvaVex battery management system", "Northwind Devices", Utils.GetAssemblyVersion(), Enum.GetNames(typeof(EBMSChip)))
		{
			_bmsConfig = new BmsConfigRegisterSet(this);
		}

		protected override bool _Reset(bool wasProcessing, Action<IBMSResponse?> onDone)
		{
			// Forgetting both values makes the next read start again with the configuration walk.
			_initialized.Reset();
			_readMode.Set((ReadModeCallback?)null);

			return false;
		}

		public override BMSChannelConfiguration ChannelConfiguration => BmsChannelConfiguration;

		public override void UsingChipMode(string chip)
		{
			// Chip names that do not parse fall back to the 7S variant.
			if (!Enum.TryParse(chip, out _currentBmsChip))
				_currentBmsChip = EBMSChip.EvvaVex_7S;
		}

		protected override bool _ReadBMS_BatIdRegs(BMSPlugin.SaveBMSIdentificationData callback)
		{
			return ReadBmsRegs(new ReadBmsBatIdCallback(callback));
		}

		protected override bool _ReadBMS_TrackingRegs(BMSPlugin.SaveBMSTrackingData callback)
		{
			return ReadBmsRegs(new ReadBmsTrackingCallback(callback));
		}

		protected override bool _ReadBMS(BMSPlugin.SaveBMSData callback)
		{
			return ReadBmsRegs(new ReadBmsDataCallback(callback));
		}

		protected override bool _ReadBMSEventLog(BMSPlugin.SaveBMSEventLog callback)
		{
			return ReadBmsRegs(new ReadBmsEventLogCallback(callback));
		}

		/// <summary>
		/// Collapses each run of consecutive entries with the same message type and voltage into
		/// its first entry. The other entries are removed, and the first gets a postfix with the
		/// repeat count and the last repeat's timestamp. Every surviving entry then gets its report
		/// columns. For example, types A,A,A,B keep A and B, and A is marked with 2 repeats.
		/// </summary>
		public bool TranslateBMSEventLog(BMSEventLogData data)
		{
			// Make the reference more relaxed
			if (data?.EventLog == null) return false;
			List<IBMSEventLogItem> eventLog = data.EventLog;
			int eventLogCount = eventLog.Count;
			if (eventLogCount == 0) return true;
			IBMSEventLogItem currentNode = eventLog[0];
			// eventLogCount stays the original count and is passed to every BMSEvent.Create, even
			// as entries are removed.
			BMSEvent currentEvent = BMSEvent.Create(currentNode, eventLogCount);

			int eventCount = 0;
			DateTime lastTimeStamp = currentEvent.RecDate;
			for (int i = 1; i < eventLog.Count; i++)
			{
				IBMSEventLogItem nextNode = eventLog[i];
				BMSEvent nextEvent = BMSEvent.Create(nextNode, eventLogCount);
				if (currentEvent.MessageType == nextEvent.MessageType && currentEvent.VoltagemV == nextEvent.VoltagemV)
				{
					// Remove doubles
					eventLog.RemoveAt(i);
					lastTimeStamp = nextEvent.RecDate;
					eventCount++;
					i--;
					// Last one add message
					if (i <= eventLog.Count - 2) continue;
				}
				if (eventCount > 0)
				{
					currentEvent.MessagePostfix = Utils.Format(Resource.Repeats, eventCount, lastTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				currentNode.ReportColumns = currentEvent.ReportColumns;
				currentEvent = nextEvent;
				currentNode = nextNode;
				eventCount = 0;
			}
			currentNode.ReportColumns = currentEvent.ReportColumns;

			return true;
		}

		public bool IsPasswordProtectedCommand(BmsCommand command, ushort vid, ushort pid)
		{
			return false;
		}

		public bool HasMasterPassword(ushort vid, ushort pid, string appPassword, out string? seed)
		{
			seed = null;
			return false;
		}

		public BmsCommand[] SupportedCommands => new [] { unchecked((BmsCommand)0x80000002) }; // This will make the BMS Reader show a button

		public string[] EventLogColumnHeaders => BMSEvent.ColumnHeaders;
		
		/// <summary>
		/// Completion target for the event-log reader: it forwards to the stored callback only when
		/// the current read mode is an event-log read, then clears the read mode in every case.
		/// </summary>
		public void SaveBMSEventLog(string pluginGuid, IBMSResponse resp, BMSEventLogData eventLog, ResultInformation result)
		{
			(_readMode.Value as ReadBmsEventLogCallback)?.Callback.Invoke(pluginGuid, resp, eventLog, result);
			_readMode.Set((ReadModeCallback?)null);
		}

		/// <summary>
		/// Start the stepping process for the register sets
		/// </summary>
		/// <returns>True is the process has started, false if someone else is still reading</returns>
		private bool ReadBmsRegs<T>(T readMode) where T : ReadModeCallback
		{
			IRegisterSet[] regs;
			// The start time is stamped before the read mode is published; BmsRegisterSetFinished
			// stamps the stop time.
			readMode.StartTime = DateTime.UtcNow;
			_readMode.Set(readMode);
			// Get the correct register set sequence
			switch (readMode.ReadMode)
			{
				case ReadMode.Tracking:
					var trackingSet = new BmsTrackingRegisterSet(this);
					_currentRegset = trackingSet;
					regs = _currentRegset.GetRegisterSets;
					break;
				case ReadMode.BatteryIdentification:
				case ReadMode.All:
					_regset = new BmsRegisterSet(this);
					_currentRegset = _regset;
					regs = _currentRegset.GetRegisterSets;
					break;
				case ReadMode.ReadCompleteLog:
					// The complete log also needs the configuration registers. On success the
					// walker's callback starts the event-log reader, and on failure it finishes
					// the read mode with that failure.
					if (!_initialized)
					{
						RegisterWalker step = new RegisterWalker(this, readMode.ReadMode, (_, response) =>
						{
							if (response != null && response.Success)
							{
								_initialized.Set();
								EventLogReader.Start(this, Channel!, BatterySlot, SaveBMSEventLog);
							}
							else
							{
								BmsRegisterSetFinished(this, response);
							}
						});
						return _readMode.Value != null && step.Start(_bmsConfig); // Initialize
					}
					return EventLogReader.Start(this, Channel!, BatterySlot, SaveBMSEventLog);
				default:
					throw new NotSupportedException();
			}
			// A failed configuration walk completes the read with the failure instead of reading
			// the requested sets.
			if (_initialized)
			{
				return Enumerate(regs);
			}
			else
			{
				RegisterWalker step = new RegisterWalker(this, _readMode.Value!.ReadMode, (_, response) =>
				{
					if (response != null && response.Success)
					{
						_initialized.Set();
						Enumerate(regs);
					}
					else
					{
						BmsRegisterSetFinished(this, response);
					}
				});
				return _readMode.Value != null && step.Start(_bmsConfig); // Initialize
			}
		}

		/// <summary>
		/// The walker reports to BmsRegisterSetFinished. With no read mode the walker is built with
		/// ReadMode.None and never started, and false is returned.
		/// </summary>
		internal bool Enumerate(IRegisterSet[] regset)
		{
			RegisterWalker step = new RegisterWalker(this, _readMode.Value?.ReadMode ?? ReadMode.None, BmsRegisterSetFinished);
			return _readMode.Value != null && step.Start(regset);
		}

		/// <summary>
		/// This invokes the callback from the initiating plugin that the register set has been read
		/// So, we can parse it and return it to the user
		/// </summary>
		private void BmsRegisterSetFinished(object sender, ISBSResponse? args)
		{
			// Captured first, so the final CompareSet clears only this read mode and not one set
			// by a read started in the meantime.
			var readMode = _readMode.Value;
			if (_readMode.Value != null)
			{
				// Compensate for timing while waiting in the GUI thread for an available processor
				_readMode.Value.StopTime = DateTime.UtcNow;
				// On success the callback receives the register set read by this request; on
				// failure it receives null.
				if (args != null && args.Success)
				{
					_readMode.Value.DoCallback(_currentRegset, args, ResultInformation.FinishedSuccessful(_readMode.Value.ToString()));
				}
				else
				{
					// A missing response is reported as InvalidArgument.
					_readMode.Value.DoCallback(null, args, ResultInformation.Failure((args?.FailureCode ?? FailureCode.InvalidArgument).ToString()));
				}
			}
			_readMode.CompareSet(null, readMode);
		}

		public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
		{
			var data = new Dictionary<string, ValidatableValue>();
			// Merge for old databases
			if (displayMode == ReadMode.Complete)
				displayMode = ReadMode.All;
			// Values come from deserializing into a fresh BmsRegisterSet, then filtering by the
			// settings and the display mode.
			var ex = new Exporter(new BmsRegisterSet(this));
			ex.Deserialize(serializedData);
			ex.AddToDictionary(ref data, _settings, displayMode);
			return data;
		}

		/// <summary>
		/// Read and Write return false when no channel is attached, and responses that are not
		/// ISBSResponse reach the callback as null.
		/// </summary>
		public bool Read(ISbsRegister register, Action<object, ISBSResponse?> responseCallback)
		{
			return Channel?.BMSRead(BmsChannelConfiguration, register, new Action<object, IBMSResponse>((o, response) => { responseCallback(o, response as ISBSResponse); })) ?? false;
		}

		public bool Write(ISbsRegister register, Action<object, ISBSResponse?> responseCallback)
		{
			return Channel?.BMSWrite(BmsChannelConfiguration, register, new Action<object, IBMSResponse>((o, response) => { responseCallback(o, response as ISBSResponse); })) ?? false;
		}

		public bool Validate(ISBSResponse? response)
		{
			if (response == null) return true;
			_ = response.ValidPEC;
			// A null response or a failed response passes; only a successful response must carry a
			// valid PEC.
			return !response.Success || response.ValidPEC;
		}

		public void NotifyChanged(IBmsRegister<ISBSResponse> reg)
		{
		}

		public void NotifyChanged(BelnoRo.Core.Devices.Channels.BMS.IRegisterSet regset)
		{
			throw new NotSupportedException();
		}

		public ISBSResponse CreateFailure()
		{
			return SBSResponse.CreateFailure(BmsChannelConfiguration);
		}

		public ISBSResponse CreateSuccess()
		{
			return SBSResponse.CreateSuccess(BmsChannelConfiguration);
		}

		private static readonly Version TranzXS7VoltageChange = new Version(4, 9);

		/// <summary>
		/// 7S firmware below 4.9 scales by 7/4 and later firmware by 7/3, so an input of 12 gives
		/// 21 before 4.9 and 28 from 4.9 on. 10S and 13S scale by 10/3 and 13/3. bmsVersion must
		/// parse as a Version, or its constructor throws.
		/// </summary>
		public double ScaleVoltage(double input, string bmsVersion)
		{
			switch (_currentBmsChip)
			{
				case EBMSChip.EvvaVex_7S:
					if (new Version(bmsVersion) < TranzXS7VoltageChange)
						return (input / 4.0) * 7.0;
					return (input / 3.0) * 7.0;
				case EBMSChip.EvvaVex_10S:
					return (input / 3.0) * 10.0;
				case EBMSChip.EvvaVex_13S:
					return (input / 3.0) * 13.0;
				default:
					throw new ArgumentOutOfRangeException($"The voltage cannot be calculated for {_currentBmsChip}");
			}
		}

		public double MinVoltage =>
			_currentBmsChip switch
			{
				EBMSChip.EvvaVex_7S => 18.0,
				EBMSChip.EvvaVex_10S => 27.0,
				EBMSChip.EvvaVex_13S => 36.0,
				_ => throw new ArgumentOutOfRangeException()
			};

		/// <summary>
		/// Current and capacity are doubled for every supported chip, so 1.5 becomes 3.0.
		/// </summary>
		public double ScaleAmpere(double amps)
		{
			switch (_currentBmsChip)
			{
				case EBMSChip.EvvaVex_7S:
				case EBMSChip.EvvaVex_10S:
				case EBMSChip.EvvaVex_13S:
					return amps * 2.0;
				default:
					throw new ArgumentOutOfRangeException($"The current cannot be calculated for {_currentBmsChip}");
			}
		}

		public double ScaleCapacity(double capacity)
		{
			switch (_currentBmsChip)
			{
				case EBMSChip.EvvaVex_7S:
				case EBMSChip.EvvaVex_10S:
				case EBMSChip.EvvaVex_13S:
					return capacity * 2.0;
				default:
					throw new ArgumentOutOfRangeException($"The capacity cannot be calculated for {_currentBmsChip}");
			}
		}

		public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);
		public override int TrackingReadoutInterval => 5000;

		public override BMSModeRegister CommunicationMode => BmsChannelConfiguration.Mode;

		public override string ToString()
		{
			return "EvvaVex BMS Reader";
		}
	}
}
