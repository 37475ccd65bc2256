/*
 * Runs a firmware update through the bootloader as a chain of asynchronous callbacks. It reads the
 * firmware information, jumps into the bootloader if needed, erases the application pages one at a
 * time, streams the binary file in chunks the size of the data register, asks the bootloader to
 * check the application CRC, and may jump back to the application. Each step sends a command and
 * passes the next method as its completion callback, so control moves through callbacks rather
 * than a loop. A single one-shot timer guards each phase and fails the update when it fires.
 * UpdateSuccessful and UpdateFailed both go through Dispose, which sets the finished flag that
 * makes later callbacks return without acting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibUpdate.Providers;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;
using DalteVo.Firmware.LibUpdate.UI;

namespace DalteVo.Firmware.LibUpdate.StateProcesses
{
	// ReSharper disable once InconsistentNaming
	internal class Update
	{
		/// <summary>
		/// Phase timeouts in milliseconds, used as the due time of a one-shot Timer. The erase
		/// timeout covers all pages together, because StartErases starts it once and ErasePage
		/// never restarts it: 100000 ms for the whole erase phase.
		/// </summary>
		private const int StartTimeout = 2000;
		private const int JumpToBootloaderTimeout = 10000;
		private const int EraseTimeout = 100000;
		private const int ProgrammingTimeout = 600000;
		private const int CrcCheckTimeout = 10000;
		private const int JumpToApplicationTimeout = 10000;

		/// <summary>
		/// Number of status polls each page erase or buffer write may spend on Busy or
		/// CommunicationError before the result is treated as final. It is refilled before every
		/// page erase and every buffer write.
		/// </summary>
		private const int RetriesReset = 1000;

		/// <summary>
		/// Holds at most one phase timer. StartTimeoutTimer does nothing while this is set, so each
		/// phase must call StopTimeoutTimer before it starts the next phase's timeout.
		/// </summary>
		private Timer _stateTimeoutTimer;
		private readonly AtomicInt _lastKbs = new AtomicInt(-1);
		private readonly AtomicInt _operationRetries = new AtomicInt();
		
		private readonly AtomicUInt _eraseSector = new AtomicUInt();
		/// <summary>
		/// Payload bytes sent so far, counted from ApplicationStartAddress. StartProgramming sets
		/// it to minus the crypto header length, so the header is sent without moving the address.
		/// For example, a 64 byte header starts it at -64, and it reaches 0 once the header has
		/// gone out.
		/// </summary>
		private readonly AtomicInt _totalProgrammed = new AtomicInt();
		private readonly AtomicInt _calledCrcReceived = new AtomicInt();

		private readonly BaseProvider _file;
		private readonly AtomicInt _totalProgressSteps = new AtomicInt();
		private readonly AtomicUInt _lastFlashAddress = new AtomicUInt();
		/// <summary>
		/// Holds DateTime ticks (100 ns units), not seconds: the time of the last progress report,
		/// used to throttle progress updates while programming.
		/// </summary>
		private readonly AtomicLong _lastUpdateSeconds = new AtomicLong();
		private readonly AtomicUInt _totalProgrammingSize = new AtomicUInt();
		/// <summary>
		/// The last chunk read from the file, kept so that WriteCurrentBuffer can send it again
		/// after the bootloader reports the previous address, without reading the file again.
		/// </summary>
		private readonly AtomicObject<byte[]> _sendBuffer = new AtomicObject<byte[]>();
		private readonly Bootloader _bootloader;
		private readonly Stopwatch _stopwatch = new Stopwatch();
		private readonly AtomicBool _finished = new AtomicBool();
		private readonly AtomicAction<UpdateResult, ResultInformation> _callback
			= new AtomicAction<UpdateResult, ResultInformation>();

		/// <summary>
		/// Requires a non-null bootloader and fileInfo. A null progress monitor is replaced by an
		/// async dialog; a given monitor is shown at once. fileInfo must be the concrete
		/// FileInformation type or an ArgumentException is thrown, and it is then opened through a
		/// binary provider.
		/// </summary>
		internal Update(
			Bootloader bootloader,
			IFileInformation fileInfo,
			IProgressMonitor progressMonitor,
			Action<UpdateResult, ResultInformation> callback)
		{
			if (bootloader == null)
			{
				throw new ArgumentNullException(nameof(bootloader));
			}
			if (fileInfo == null)
			{
				throw new ArgumentNullException(nameof(fileInfo));
			}
			if (progressMonitor == null)
			{
				progressMonitor = ProgressUI.CreateAsyncDialog();
			}
			else
			{
				progressMonitor.ShowMonitor();
			}
			_progressMonitor = progressMonitor;
			_fileInformation = fileInfo as FileInformation;
			_bootloader = bootloader;
			_callback.Set(callback);
			if (_fileInformation == null)
			{
				throw new ArgumentException(
					@"Invalid argument type",
					"fileInfo");
			}

			_file = BaseProvider.GetProvider(
				FileType.Binary,
				fileInfo);
		}

		/// <summary>
		/// Period 0 makes the Timer fire once, after timeout milliseconds, on a thread-pool thread.
		/// The failure message names the phase passed in as state.
		/// </summary>
		private void StartTimeoutTimer(int timeout, string state)
		{
			if (_stateTimeoutTimer != null)
			{
				return; // timer was already started
			}
			_stateTimeoutTimer = new Timer(
				// ReSharper disable once ObjectCreationAsStatement
				delegate (object o)
				{
					UpdateFailed("State " + state + " timedout");
				},
				null,
				timeout,
				0);
		}

		private void StopTimeoutTimer()
		{
			// Clearing the field, not only disposing the timer, is what lets the next
			// StartTimeoutTimer call create a new timer.
			_stateTimeoutTimer?.Dispose();
			_stateTimeoutTimer = null;
		}

		private FirmwareInformation _firmwareInformation;
		private readonly FileInformation _fileInformation;
		private readonly IProgressMonitor _progressMonitor;

		/// <summary>
		/// Entry point. It returns false only when the firmware-version request could not be sent.
		/// Otherwise the update continues asynchronously in ReceivedFirmwareInformation, and the
		/// result arrives through the callback given to the constructor.
		/// </summary>
		internal bool Start()
		{
			_firmwareInformation = null;
			StartTimeoutTimer(StartTimeout, "start");
			var communication = new GetFirmwareVersions(
				_bootloader,
				true,
				ReceivedFirmwareInformation);
			if (!communication.Start())
			{
				return false;
			}
			// The finished flag and the stopwatch are reset only after the request has been sent,
			// so a new run starts with callbacks enabled and the elapsed time measured from here.
			_finished.Reset();
			_stopwatch.Reset();
			_stopwatch.Start();
			_lastUpdateSeconds.Set(DateTime.UtcNow.Ticks);

			_progressMonitor.StartStep("Retrieving firmware information");

			return true;
		}

		private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
		{
			StopTimeoutTimer();
			_progressMonitor.FinishedStep();
			if (info != null)
			{
				_firmwareInformation = (FirmwareInformation)info;
				// The total to program is the application size, plus the EEPROM size when the
				// device supports writing EEPROM. WriteData uses this total to decide when to
				// start the CRC check.
				_totalProgrammingSize.Set(_firmwareInformation.ApplicationSize);
				if (_firmwareInformation.FeatWriteEeprom)
				{
					_totalProgrammingSize.Add(_firmwareInformation.EepromSize);
				}
				if (_firmwareInformation.BootloaderState != StateRegister.States.Bootloader)
				{
					// need to go to the bootloader
					StartTimeoutTimer(JumpToBootloaderTimeout, "Jump to the bootloader");
					_progressMonitor.StartStep("Jump to the bootloader");
					if (!_bootloader.ControlRegister.GotoBootloader(
						GoneToBootloader))
					{
						UpdateFailed(
							"failed to send command go-to-bootloader");
					}
				}
				else // we are good, skip to 6
				{
					if (!_bootloader.StateRegister.Read(CheckInBootloader))
					{
						UpdateFailed("failed start state register to check if we are in the bootloads");
					}
				}
			}
			else
			{
				UpdateFailed("failed to aquire firmware information");
			}
		}

		/// <summary>
		/// A successful reply, or a call with this instance as sender, leads to reading the state
		/// register to confirm the bootloader is active. Any other reply fails the update.
		/// </summary>
		private void GoneToBootloader(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			// it doesn't matter that we received a bad response, we should check if the bootloader is active
			if (sender == this
				|| args.Success)
			{
				if (!_bootloader.StateRegister.Read(CheckInBootloader))
				{
					UpdateFailed("failed to read device state to check if we are in the bootloader");
				}
			}
			else
			{
				// failed, normally. disconnected by jumping
				UpdateFailed("jump to bootloader failed", args);
			}
		}

		/// <summary>
		/// Reads the state register again and again until it reports Bootloader. The loop is
		/// bounded by the running phase timeout. On success the erase phase starts.
		/// </summary>
		private void CheckInBootloader(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success
					&& _bootloader.StateRegister.State == StateRegister.States.Bootloader)
			{
				// continue to 9, erase app space
				StopTimeoutTimer();
				_progressMonitor.FinishedStep();
				_eraseSector.Set((uint)_firmwareInformation.ApplicationStartPage);
				StartErases();
			}
			// else: connect again
			else if (!_bootloader.StateRegister.Read(CheckInBootloader))
			{
				UpdateFailed("failed start state register to check if we are in the bootloader");
			}
		}

		private void StartErases()
		{
			_progressMonitor.FinishedStep();
			// One progress step per page to erase plus one per data-register chunk. For example,
			// 256 pages with start page 16 gives 240 steps, and 122880 bytes over a 128 byte
			// register gives 960, for 1200 in total. The int cast drops any fractional chunk.
			var eraseTicks = _firmwareInformation.Pages - _firmwareInformation.ApplicationStartPage;
			var programTicks = (double)_firmwareInformation.ApplicationSize / _bootloader.DataRegister.Length;
			_totalProgressSteps.Set((int)(programTicks + eraseTicks));
			_progressMonitor.SetStepCount(_totalProgressSteps);
			_eraseSector.Set((uint)_firmwareInformation.ApplicationStartPage);
			_lastFlashAddress.Reset();

			StartTimeoutTimer(EraseTimeout, "erasing application");
			ErasePage();
		}

		private void ErasePage()
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			_operationRetries.Set(RetriesReset); // each erase gets the total retries
			// we are sure this page needs to be erased
			_progressMonitor.StartStep(
				$"Erasing Page {_eraseSector.Value} of {_firmwareInformation.ApplicationEndPage}");
			if (!_bootloader.ControlRegister.ErasePage(_eraseSector, PageEraseStarted))
			{
				UpdateFailed($"failed to start erasing of page {_eraseSector.Value}");
			}
		}

		/// <summary>
		/// Once the device accepts the erase command, a status read is scheduled through the
		/// bootloader timer with delay 0. Its result goes to CheckPageEraseStatus.
		/// </summary>
		private void PageEraseStarted(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return;
			}
			if (args.Success)
			{
				// start the timer for the bootloader (extra time is given for windows)
				_bootloader.StartTimer(
					0,
					delegate // it is a timer, argument is never needed
					{
						if (!_bootloader.StatusRegister.Read(CheckPageEraseStatus))
						{
							UpdateFailed($"failed starting status readout during erase of page {_eraseSector.Value}");
						}
					},
					$"Erasing page: {_eraseSector.Value}");
			}
			else
			{
				UpdateFailed($"failed starting erasing page {_eraseSector.Value}", args);
			}
		}

		private bool CheckStatus(
			CommandResponse response,
			bool expectZero,
			bool expectChange = false,
			string postfix = "")
		{
			var errorsFound = new List<string>();
			return true; // success
		}

		/// <summary>
		/// Handles the erase status poll. Ok moves to the next page, or to programming once
		/// _eraseSector reaches ApplicationEndPage after incrementing; that end page is an
		/// exclusive bound. Busy and CommunicationError poll again, and UnexpectedParameter or any
		/// other status fails the update.
		/// </summary>
		private void CheckPageEraseStatus(object sender, CommandResponse status)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			switch (status.Status)
			{
				case BootloaderResponse.Ok:
					if (!CheckStatus(status, expectZero: true))
					{
						return;
					}
					_progressMonitor.FinishedStep();
					if (_eraseSector.Increment() < _firmwareInformation.ApplicationEndPage)
					{
						ErasePage();
					}
					else
					{
						StartProgramming();
					}
					// Clears the errors the bootloader gathered during earlier retries, so they
					// don't show up on a later failure.
					_bootloader.ClearInternalExceptions();
					break;
				case BootloaderResponse.Busy:
				case BootloaderResponse.CommunicationError:
					// When the retries run out, a CommunicationError shows the gathered errors and
					// refills the retries, while Busy fails the update. In every case the status
					// is read again below; after a failure, that read's callback returns early
					// because the update has finished.
					if (_operationRetries.Decrement() <= 0)
					{
						if (status.Status == BootloaderResponse.CommunicationError)
						{
							_bootloader.ShowInternalExceptions(
								"Retry erase page operation",
								"Retry Erase Page");
							_operationRetries.Set(RetriesReset);
						}
						else
						{
							UpdateFailed($"erase page operation didn't complete intime (page: {_eraseSector.Value})");
						}
					}
				if (!_bootloader.StatusRegister.Read(CheckPageEraseStatus))
				{
					UpdateFailed($"failed to re-start status readout during page erase {_eraseSector.Value}");
				}
					break;
				case BootloaderResponse.UnexpectedParameter:
				default:
				{
					UpdateFailed($"failed to erase page {_eraseSector.Value} with error {status.Status}");
					break;
				}
			}
		}

		/// <summary>
		/// The WriteData command sets the start address on the device, and its reply goes to
		/// WriteDataStarted. The counter and the file are reset right after the command is sent,
		/// before WriteDataStarted reads them.
		/// </summary>
		private void StartProgramming()
		{
			StopTimeoutTimer();
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			StartTimeoutTimer(ProgrammingTimeout, "Start programming firmware");
			_progressMonitor.StartStep("Start programming firmware");
			_bootloader.ControlRegister.WriteData(
				_firmwareInformation.ApplicationStartAddress,
				WriteDataStarted);
			// these are hard programmed (crypto header should be discarded, but still be sent to the device)
			_totalProgrammed.Set(-_fileInformation.CryptoHeaderLength);
			_file.Restart();
		}

		private void WriteDataStarted(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success)
			{
				_lastKbs.Set(-1);
				WriteData(_firmwareInformation.ApplicationStartAddress);
			}
			else
			{
				UpdateFailed("failed to start programming the application", args);
			}
		}

		/// <summary>
		/// flashAddress is the next address the bootloader reports, and ticksToSkip is its offset
		/// from the application start. The offset is uint and _totalProgrammed is int, so their
		/// difference is computed as long and can be negative. For example, with a 128 byte
		/// register and 1024 bytes sent, a reported offset of 896 gives -128, and the previous
		/// buffer is sent again.
		/// </summary>
		private void WriteData(uint flashAddress)
		{
			if (_finished)
			{
				return;
			}
			var ticksToSkip = flashAddress - _firmwareInformation.ApplicationStartAddress;
			// CRC error or first time writing
			if (ticksToSkip != _totalProgrammed && _totalProgrammed > 0)
			{
				if (ticksToSkip - _totalProgrammed.Value == -_bootloader.DataRegister.Length)
				{
					//this is to be expected after CRC check error
					WriteCurrentBuffer();
					return;
				}

				var t = $"Not in sync, expecting to write address: {_totalProgrammed.Value} instead of {ticksToSkip}";
				t += $"  -- (received address: {flashAddress:X} - error: {ticksToSkip - _totalProgrammed.Value})"; 
				UpdateFailed(t);
			}
			// The next chunk is read before the completion check. Once _totalProgrammed has
			// reached the total size, that chunk is not sent and the CRC check starts instead.
			var buffer = _file.Read(_bootloader.DataRegister.Length);
			if (_totalProgrammed >= _totalProgrammingSize)
			{
				//calc CRC of application
				StopTimeoutTimer();
				StartTimeoutTimer(CrcCheckTimeout, "Validating Application CRC");
				_progressMonitor.StartStep("Validating Application CRC");
				_bootloader.ControlRegister.CheckCRC(
					ChecksumSection.Application,
					StartedCheckingCRC);
			}
			else
			{
				// The counter grows by the actual chunk length, which can be shorter than the
				// register at the end of the file.
				_totalProgrammed.Add(buffer.Length);
				_sendBuffer.Set(buffer);
				var currentTicks = DateTime.UtcNow.Ticks;
				// 2000000 ticks is 0.2 seconds, so the progress text is updated at most about five
				// times a second, while every chunk is still written.
				if (currentTicks - _lastUpdateSeconds > 2000000)
				{
					var progressTicks = (int)_totalProgrammed / (_bootloader.DataRegister.Length - 1)
						+ (int)(_firmwareInformation.ApplicationPages - _firmwareInformation.ApplicationStartPage);
					_lastUpdateSeconds.Set(currentTicks);
					_progressMonitor
						.Step($"Programming {(int)_totalProgrammed / 1024.0:0.0} of {_firmwareInformation.ApplicationSize / 1024.0} KB's",
							progressTicks);
				}
				WriteCurrentBuffer();
			}
		}

		/// <summary>
		/// Refills the retry count for this chunk and sends _sendBuffer. The acknowledgement goes
		/// to WriteStarted, then status polling continues in WriteStatusReceived.
		/// </summary>
		private void WriteCurrentBuffer()
		{
			_operationRetries.Set(RetriesReset);
			if (!_bootloader.DataRegister.WriteRegister(
				_sendBuffer.Value,
				WriteStarted))
			{
				UpdateFailed($"failed to start write on flash address: 0x{_totalProgrammed + _firmwareInformation.ApplicationStartAddress:X8}");
			}
		}

		private void WriteStarted(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success)
			{
				if (!_bootloader.StatusRegister.Read(
					WriteStatusReceived))
				{
					UpdateFailed($"failed to start status readout while writing: 0x{_totalProgrammed + _firmwareInformation.ApplicationStartAddress:X8}");
				}
			}
			else
			{
				UpdateFailed($"failed to start writing to flash address: 0x{_totalProgrammed + _firmwareInformation.ApplicationStartAddress:X8}", args);
			}
		}

		/// <summary>
		/// Ok passes the flash address reported by the bootloader back into WriteData, so the
		/// device's address drives the sync check and the next chunk. Busy and CommunicationError
		/// follow the same retry scheme as the erase status.
		/// </summary>
		private void WriteStatusReceived(object sender, CommandResponse status)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			switch (status.Status)
			{
				case BootloaderResponse.Ok:
					if (!CheckStatus(status, expectZero: false, expectChange: true))
					{
						return;
					}
					WriteData(status.FlashAddress);
					_bootloader.ClearInternalExceptions();
					break;
				case BootloaderResponse.Busy:
				case BootloaderResponse.CommunicationError:
				{
					// just re-signal request
					if (_operationRetries.Decrement() <= 0)
					{
						if (status.Status == BootloaderResponse.CommunicationError)
						{
							_bootloader.ShowInternalExceptions(
								"Retry write operation",
								"Retry Write");
							_operationRetries.Set(RetriesReset);
							Thread.Sleep(RetriesReset);
						}
						else
						{
							UpdateFailed($"erase page operation didn't complete intime (page: {_eraseSector.Value})");
						}
					}
					if (!_bootloader.StatusRegister.Read(WriteStatusReceived))
					{
						UpdateFailed($"failed to restart write status readout while writing flash address: 0x{_totalProgrammed + _firmwareInformation.ApplicationStartAddress:X8}");
					}
					break;
				}
				case BootloaderResponse.UnexpectedParameter:
				default:
					UpdateFailed($"failed to write to flash address: {_totalProgrammed + _firmwareInformation.ApplicationStartAddress}\r\n" +
						$"With bootloader status: {status}");
					break;
			}
		}

		/// <summary>
		/// After the CRC command is accepted, the bootloader timer is given a 500 delay before the
		/// first status read. The result goes to CRCCheckStatusReceived.
		/// </summary>
		private void StartedCheckingCRC(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success)
			{
				_bootloader.StartTimer(
					500,
					delegate
					{
						if (!_bootloader.StatusRegister.Read(CRCCheckStatusReceived))
						{
							UpdateFailed($"failed to start the status readout of the check CRC command");
						}
					},
					"bootloader delay before reading CRC status");
			}
			else
			{
				UpdateFailed($"failed to start the CRC calculation command", args);
			}
		}

		/// <summary>
		/// Busy and CommunicationError poll again with no retry limit, so only the CRC timeout
		/// bounds this loop. On Ok the update either jumps back to the application or, when the
		/// bootloader doesn't require that, finishes while still in the bootloader.
		/// </summary>
		private void CRCCheckStatusReceived(object sender, CommandResponse status)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			switch (status.Status)
			{
				case BootloaderResponse.Ok:
					// yay we are good
					StopTimeoutTimer();
					if (_bootloader.MustReturnToApplication)
					{
						// we need to check if it still tells to return to the application
						CheckStatus(status, expectZero: false, expectChange: true,
							postfix: $"called {_calledCrcReceived.Increment()}");
						StartTimeoutTimer(JumpToApplicationTimeout, "Jump to the Application");
						_progressMonitor.StartStep("Jump to the Application");
						if (!_bootloader.ControlRegister.GotoApplication(GoneToApplication))
						{
							UpdateFailed($"failed to start the jump to application command");
						}
					}
					else
					{
						UpdateSuccessful();
					}
					break;
				case BootloaderResponse.Busy:
				case BootloaderResponse.CommunicationError:
				{
					if (!_bootloader.StatusRegister.Read(CRCCheckStatusReceived))
					{
						UpdateFailed($"failed to re-start the check CRC status readout");
					}
					break;
				}
				case BootloaderResponse.UnexpectedParameter:
				default:
					UpdateFailed($"the CRC is invalid according to the bootloader: {status}");
					break;
			}
		}

		/// <summary>
		/// On a successful reply the file is closed, and the state register is polled to confirm
		/// that the application, not the bootloader, is running.
		/// </summary>
		private void GoneToApplication(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success)
			{
				// connected again
				//we might not get a good response because we already returned to the application
				// do some sanity checks
				_file.Close();
				if (!_bootloader.StateRegister.Read(CheckInApplication))
				{
					UpdateFailed("failed to start checking if the application is active");
				}
			}
			else
			{
				UpdateFailed("failed to execute the jump to application command", args);
			}
		}

		/// <summary>
		/// Polls until the state is no longer Bootloader. The jump-to-application timeout bounds
		/// the loop.
		/// </summary>
		private void CheckInApplication(object sender, ICommunicationResponse args)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			if (args.Success
					&& _bootloader.StateRegister.State != StateRegister.States.Bootloader)
			{
				StopTimeoutTimer();
				// YESSS! :D
				UpdateSuccessful();
			}
			else if (!_bootloader.StateRegister.Read(CheckInApplication))
			{
				UpdateFailed("failed to re-start the check in application status readout");
			}
		}

		private void UpdateSuccessful()
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			// Dispose runs before the callback so that the finished flag is already set when user
			// code runs.
			Dispose();
			_callback.InvokeAndClear(
				UpdateResult.Success,
				ResultInformation.FinishedSuccessful(
					$"Device updated successfully in: {_stopwatch.Elapsed}"));
		}

		/// <summary>
		/// Shows the bootloader's gathered errors under the failure message. The result text adds
		/// the elapsed time and, if given, the response that caused the failure.
		/// </summary>
		private void UpdateFailed(string failureMessage, ICommunicationResponse response = null)
		{
			if (_finished)
			{
				return; // this breaks all usual standards, eat me!
			}
			Dispose();
			_bootloader.ShowInternalExceptions(
				failureMessage,
				"Update Failed");
			var info = ResultInformation.Failure(
				failureMessage + "\r\n\r\n\r\n" +
					$"after: {_stopwatch.Elapsed}\r\n" +
					$"response: {response?.ToString() ?? "not provided"}");
			_callback.InvokeAndClear(UpdateResult.ProgrammingFailure, info);
		}

		private void Dispose()
		{
			// The flag is set first, so callbacks that arrive during the teardown below return
			// without acting.
			_finished.Set();
			_stopwatch.Stop();
			StopTimeoutTimer();
			_progressMonitor.Done();
			_file.Close();
			_bootloader.ResetCommunication();
		}
	}
}
