/*
 * Reads a battery module's event log as a chain of asynchronous requests driven by ReadoutState.
 * StartReadout sends the first request, and each reply comes back to BlockTransfer. BlockTransfer
 * retries failures, checks a CRC on odd-length data, then either moves to the next state or parses
 * a log record, and calls StateProcess to send the next request. Once LeaveFactoryMode is
 * answered, or a request cannot be started, the progress monitor is closed and the callback gets
 * the collected records with a result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using static BelnoRo.Core.Plugins.BMSPlugin;
using BelnoRo.Core.Data;
using IRegisterSet = BelnoRo.BMS.EvvaVex.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.EvvaVex.EventLog
{
	/// <summary>
	/// Event log readout for BMS Battery Module for SMBus-BMS PlugIn.
	/// </summary>
	internal class EventLogReader : IRegisterSet
	{
		/// <summary>
		/// Static, so every reader shares one configuration, and StartReadout overwrites its Mode
		/// each time.
		/// </summary>
		private static readonly BMSChannelConfiguration ChannelConfig = new BMSChannelConfiguration
		{
			Address = 11
		};
		/// <summary>
		/// This value is passed as the first argument of the timer started before log reads. It is
		/// also the record interval for progress steps.
		/// </summary>
		private const int LogEventStatusDivider = 10;

		private readonly Stopwatch _stopwatch;
		private readonly EvvaVex _bms;
		private List<IBMSEventLogItem> _logLines;
		private IBMSEventLogItem _lastEvent;
		private readonly IBMSChannel _channel;
		private readonly IBatterySlotBase _batterySlot;
		private IProgressMonitor _progress;
		private readonly SaveBMSEventLog _callback;
		/// <summary>
		/// BlockTransfer counts this down on failed replies and resets it to the maximum once a
		/// reply gets past the failure checks.
		/// </summary>
		private int _retryCount = EvvaVex.MaximumRetryCount;


		/// <summary>
		/// BlockTransfer advances by adding one to the value, so the members must stay in this
		/// order; the value after LeaveFactoryMode marks a finished readout.
		/// </summary>
		enum ReadoutState { SpecInfo, SpecInfoPec, EnterFactoryMode, ResetLogPointer, WaitForReadBlock, ReadLogBlock, LeaveFactoryMode }
		private readonly AtomicEnum<ReadoutState> _readoutState = new AtomicEnum<ReadoutState>();

		/// <summary>
		/// Returns whether the first request was accepted; all later results arrive only through
		/// the callback.
		/// </summary>
		public static bool Start(EvvaVex bms, IBMSChannel channel, IBatterySlotBase batterySlot, SaveBMSEventLog callback)
		{
			var eventLogReader = new EventLogReader(bms, channel, batterySlot, callback);
			return eventLogReader.StartReadout();
		}

		internal EventLogReader(EvvaVex bms, IBMSChannel channel, IBatterySlotBase batterySlot, SaveBMSEventLog callback)
		{
			_bms = bms;
			_channel = channel;
			_batterySlot = batterySlot;
			_callback = callback;
			_stopwatch = new Stopwatch();
		}

		/// <summary>
		/// The stopwatch and progress monitor start only after the channel accepts the first
		/// request.
		/// </summary>
		internal bool StartReadout()
		{
			ChannelConfig.Mode = _bms.CommunicationMode;
			_readoutState.Set(ReadoutState.SpecInfo);
			if (!StateProcess())
			{
				return false;
			}
			_stopwatch.Start();
			_progress = _batterySlot.CreateProgressMonitor("Reading event log");
			_progress?.ShowMonitor();
			return true;
		}

		/// <summary>
		/// Returns whether the channel accepted the request; every reply goes to BlockTransfer.
		/// SpecInfoPec asks for one byte more than SpecInfo, so its reply has an odd length and is
		/// CRC-checked.
		/// </summary>
		private bool StateProcess()
		{

			switch (_readoutState.Value)
			{
				case ReadoutState.SpecInfo:
					return _channel.BMSRead(ChannelConfig, (byte)Registers.BmsVersion, 2, BlockTransfer);
				case ReadoutState.SpecInfoPec:
					return _channel.BMSRead(ChannelConfig, (byte)Registers.BmsVersion, 3, BlockTransfer);
				case ReadoutState.EnterFactoryMode:
					// GetBytes on an int yields four bytes in the platform's byte order.
					var data = BitConverter.GetBytes(0x2CB7);
					return _channel.BMSWrite(ChannelConfig, (byte)Registers.EnterFactoryMode, data, BlockTransfer);
				case ReadoutState.ResetLogPointer:
					data = BitConverter.GetBytes(0x5A00);
					return _channel.BMSWrite(ChannelConfig, (byte)Registers.ManufacturerAccess, data, BlockTransfer);
				case ReadoutState.WaitForReadBlock:
					// The timed read's return value is dropped, and the state stays
					// WaitForReadBlock. On that reply BlockTransfer only moves on to ReadLogBlock,
					// without parsing it, and reads again.
					_channel.StartJalmetecTimer(LogEventStatusDivider, state =>
					{
						_channel.BMSRead(ChannelConfig, (byte)Registers.LogData, 24, BlockTransfer);
					}, "EvvaVex event log delay");
					return true;
				case ReadoutState.ReadLogBlock:
					return _channel.BMSRead(ChannelConfig, (byte)Registers.LogData, 24, BlockTransfer);
				case ReadoutState.LeaveFactoryMode:
					data = BitConverter.GetBytes(0x0000);
					return _channel.BMSWrite(ChannelConfig, (byte)Registers.LeaveFactoryMode, data, BlockTransfer);
			}
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// A failed response with a sender is retried in the same state until the retries run out;
		/// then the readout ends as failed. If a retry cannot be started, processing carries on
		/// with the response it has.
		/// </summary>
		private void BlockTransfer(object sender, IBMSResponse response)
		{
			// Retries run through StateProcess in the same state, and a null sender gets none.
			// With a count of 3, the first two failures retry and the third ends the readout.
			if (sender != null && !response.Success && --_retryCount > 0 && StateProcess())
			{
				return;
			}
			if (!response.Success && _retryCount <= 0)
			{
				// _logLines is still null here if no record has been parsed yet.
				_progress?.Done();
				_callback(Utils.GetAssemblyGuid(), response, new BMSEventLogData(_logLines), ResultInformation.Failure("reading bms event log failed: " + response.FailureCode));
				return;
			}
			_retryCount = EvvaVex.MaximumRetryCount;
			try
			{
				// An odd length means a CRC byte is included. On a mismatch the request is
				// repeated without using the retry count; if that cannot start, the unchecked data
				// is used.
				if ((response.Data.Length & 1) == 1)
				{
					ValidateChecksum(response);
				}
			}
			catch (InvalidCRCException)
			{
				if (StateProcess())
				{
					return;
				}
			}
			if (_readoutState.Value == ReadoutState.ReadLogBlock)
			{
				try
				{
					// Data[0] is the payload length. The fields below take 22 bytes, read
					// little-endian, and a shorter payload throws, which the catch handles.
					var reader =
						new BinaryReader(new MemoryStream(response.Data.Skip(1).Take(response.Data[0]).ToArray()));
					var bmsEvent = new BMSEvent
					{
						TotalRecords = reader.ReadUInt16(),
						CurrentRecord = reader.ReadUInt16(),
						MessageType = reader.ReadByte(),
						Date = reader.ReadUInt16(),
						Hours = reader.ReadByte(),
						Minutes = reader.ReadByte(),
						Seconds = reader.ReadByte(),
						VoltagemV = reader.ReadUInt16(),
						CurrentmAh2 = reader.ReadUInt16(),
						RemainingCapacitymAh2 = reader.ReadUInt16(),
						FCCmAh2 = reader.ReadUInt16(),
						BatteryStatus = reader.ReadUInt16(),
						BatteryTemperatureKelvin = reader.ReadUInt16()
					};
					if (_logLines == null)
					{
						// Example: 45 records give a capacity of 145 and 1 + 45 / 10 = 5 progress
						// steps.
						_logLines = new List<IBMSEventLogItem>(bmsEvent.TotalRecords + 100);
						_progress?.SetStepCount(1 + (bmsEvent.TotalRecords / LogEventStatusDivider));
					}
					var item = bmsEvent.ToLogItem();
					_logLines.Add(item);
					if (bmsEvent.CurrentRecord.IsMultipleOrFirstLast(LogEventStatusDivider, bmsEvent.TotalRecords))
					{
						_progress?.Step(string.Format("Reading event log item {0} of {1}", bmsEvent.CurrentRecord, bmsEvent.TotalRecords), -1);
					}
					// Finishing needs the last record number and, when a record was stored before,
					// one that directly follows it. _lastEvent is null until one record has been stored.
					if (bmsEvent.CurrentRecord >= bmsEvent.TotalRecords && (_lastEvent == null || bmsEvent.CurrentRecord == _lastEvent.Index + 1))
					{
						_readoutState.Set(ReadoutState.LeaveFactoryMode);
						_progress?.Done();
					}
					else
					{
						// A final-numbered record that does not follow the stored one keeps the
						// readout going, with itself as the new reference.
						_lastEvent = item;
					}
				}
				catch (Exception)
				{
					// After any parse failure the timed read runs again and its reply is discarded
					// before ReadLogBlock is read anew.
					_readoutState.Set(ReadoutState.WaitForReadBlock);
					StateProcess();
					return;
				}
			}
			else
			{
				_readoutState.Set(_readoutState.Value + 1);
			}
			// ReadLogBlock is requested again unchanged; past LeaveFactoryMode, or when a request
			// fails to start, the readout ends below.
			if ((int)_readoutState.Value <= (int)ReadoutState.LeaveFactoryMode && StateProcess())
			{
				return;
			}
			_progress?.Done();
			_callback(Utils.GetAssemblyGuid(), response, new BMSEventLogData(_logLines), (int)_readoutState.Value > (int)ReadoutState.LeaveFactoryMode
				? ResultInformation.FinishedSuccessful("reading bms event log finished")
				: ResultInformation.StartFailed("failed to start next BMS transaction"));
		}

		/// <summary>
		/// Replies with up to three data bytes carry the CRC in the last bus byte. Longer ones
		/// carry it at the bus index given by Data[0], covering all bytes before it. A Data[0] of 0
		/// or 1 skips the check.
		/// </summary>
		private static void ValidateChecksum(IBMSResponse response)
		{
			int index;
			if (response.Data.Length <= 3)
			{
				index = response.BusData.Length - 1;
			}
			else if (response.Data[0] > 1)
			{
				index = response.Data[0];
			}
			else
			{
				return;
			}
			var checksum = EvvaVex.CRC.CalculateStd(response.BusData.Take(index).ToArray());
			if (checksum != response.BusData[index])
			{
				throw new InvalidCRCException($"The invalid CRC checksum. Received {response.BusData[index]:X2} Calculated {checksum:X2}");
			}
		}

		/// <summary>
		/// The reader lists itself as its only register set.
		/// </summary>
		IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };
	}

	/// <summary>
	/// Thrown by ValidateChecksum and caught in BlockTransfer, which repeats the request.
	/// </summary>
	[Serializable]
	public class InvalidCRCException : Exception
	{
		public InvalidCRCException(string message) : base(message)
		{
		}
	}
}
