/*
 * Runs one firmware update of a BMS device as a chain of asynchronous callbacks: each step issues
 * a register read or write and continues in the handler it passes along. The path reads firmware
 * information, jumps to the bootloader if needed, reads bootloader information, picks a TEAB
 * encoder, erases each application page, writes the file block by block, asks the bootloader to
 * check the CRC, and optionally jumps back to the application. All steps share one timeout timer,
 * the byte and page counters, and the _finished flag. The caller must invoke Start after
 * construction. The first call to UpdateSuccessful or UpdateFailed sets _finished and invokes the
 * constructor's callback, and both return early on later calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.BMS.FirmwareUpdateLibrary.UI;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.Windows;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.StateProcesses
{
    internal class Update
    {
        #region Constants

        /// <summary>
        /// Durations passed to StartJalmetecTimer for each stage. The erase and programming limits
        /// cover the whole stage, because the timer is started once per stage and not per page or
        /// block.
        /// </summary>
        private const int StartTimeout = 2000;
        private const int JumpToBootloaderTimeout = 10000;
        private const int EraseTimeout = 100000;
        private const int ProgrammingTimeout = 600000;
        private const int CrcCheckTimeout = 10000;
        private const int JumpToApplicationTimeout = 20000;
        /// <summary>
        /// Serves as the retry budget for Busy or CommunicationError status polls.
        /// WriteStatusReceived also uses it as a Thread.Sleep duration in milliseconds.
        /// </summary>
        private const int RetriesReset = 1000;

        #endregion

        #region Variables

        private readonly AtomicInt _lastKbs = new AtomicInt(-1);
        private readonly AtomicInt _operationRetries = new AtomicInt();
        /// <summary>
        /// Page being erased. It starts at ApplicationStartPage and is incremented after each
        /// confirmed erase.
        /// </summary>
        private readonly AtomicUInt _eraseSector = new AtomicUInt();
        /// <summary>
        /// Bytes read from the file and sent so far. WriteData compares it with the offset the
        /// bootloader reports, to detect a repeated or skipped block.
        /// </summary>
        private readonly AtomicInt _totalProgrammed = new AtomicInt();
        /// <summary>
        /// Counts successful CRC responses. It is only used in the CheckStatus message postfix.
        /// </summary>
        private readonly AtomicInt _calledCrcReceived = new AtomicInt();
        private readonly AtomicInt _totalProgressSteps = new AtomicInt();
        /// <summary>
        /// Flash address from the previous status response. CheckStatus uses it to tell whether the
        /// address moved.
        /// </summary>
        private readonly AtomicUInt _lastFlashAddress = new AtomicUInt();
        /// <summary>
        /// Holds DateTime.UtcNow ticks of the last progress update, not seconds. It limits Step
        /// calls to one per 0.2 s.
        /// </summary>
        private readonly AtomicLong _lastUpdateSeconds = new AtomicLong();
        /// <summary>
        /// Last encoded block sent. It is kept so it can be resent unchanged when the bootloader
        /// asks again for the same block.
        /// </summary>
        private readonly AtomicObject<byte[]> _sendBuffer = new AtomicObject<byte[]>();
        
        /// <summary>
        /// At most one timeout timer exists at a time. StartTimeoutTimer does nothing while one is
        /// set, so a stage must call StopTimeoutTimer before starting its own.
        /// </summary>
        private JalmetecTimer _stateTimeoutTimer;

        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly AtomicBool _finished = new AtomicBool();

        private AtomicAction<BMSPrepeareResult, ResultInformation> _callback = new AtomicAction<BMSPrepeareResult, ResultInformation>();

        private readonly Stream _file;
        /// <summary>
        /// Set once the CRC check has been retried with the V2 encoder, which limits that retry to
        /// one.
        /// </summary>
        private bool _retriedTeabVersion;
        private readonly Bootloader _bootloader;
        private readonly IProgressMonitor _progressMonitor;
        private FirmwareInformation _firmwareInformation;
        private FirmwareInformation _bootloaderInformation;
        /// <summary>
        /// Chosen in DetermendTeabVersion. It takes a plain block and the TeabKey from the firmware
        /// information and returns the bytes to send.
        /// </summary>
        private Func<byte[], byte[], byte[]> TeabEncode;

        #endregion

        #region Constructor
        /// <summary>
        /// Opens the firmware file under Bootloader.FirmwareLocation for shared reading. The stream
        /// stays open until GoneToApplication or Dispose closes it. Without a progress monitor, an
        /// async dialog is created; otherwise the given monitor is shown.
        /// </summary>
        internal Update(Bootloader bootloader, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback)
        {
            if (bootloader == null)
                throw new ArgumentNullException(nameof(bootloader));

            if (firmwareFile == null)
                throw new ArgumentNullException(nameof(firmwareFile));

            if (progressMonitor == null)
                progressMonitor = ProgressUI.CreateAsyncDialog();
            else
                progressMonitor.ShowMonitor();

            _progressMonitor = progressMonitor;
            _bootloader = bootloader;                
            _callback.Set(callback);
            _file = File.Open(Path.Combine(Bootloader.FirmwareLocation, firmwareFile), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private void StartTimeoutTimer(int timeout, string state)
        {
            if (_stateTimeoutTimer != null)
                return;

            // On expiry, the timer fails the update with the state name in the message.
            _stateTimeoutTimer = _bootloader.Channel.StartJalmetecTimer(timeout, (o) => UpdateFailed("State " + state + " timedout"), "Bootloader timeout for state: " + state);
        }

        private void StopTimeoutTimer()
        {
            _stateTimeoutTimer?.Dispose();
            _stateTimeoutTimer = null;
        }

        #endregion

        #region Public Api

        /// <summary>
        /// Clears both information fields so they are read again, then starts the version readout,
        /// which continues in ReceivedFirmwareInformation. _finished is reset only once the readout
        /// has started, and false is returned if it can't start.
        /// </summary>
        internal bool Start()
        {
            _firmwareInformation = null;
            _bootloaderInformation = null;

            StartTimeoutTimer(StartTimeout, "start");

            var action = new GetFirmwareVersions(_bootloader, true, ReceivedFirmwareInformation);
            if (!action.Start()) return false;
            _finished.Reset();

            _stopwatch.Reset();
            _stopwatch.Start();
            _lastUpdateSeconds.Set(DateTime.UtcNow.Ticks);
            _progressMonitor.StartStep("Retrieving firmware information");

            return true;
        }

        #endregion

        /// <summary>
        /// This handler runs even after _finished, because it has no early return. A null info
        /// fails the update.
        /// </summary>
        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            StopTimeoutTimer();
            _progressMonitor.FinishedStep();
            if (info != null)
            {
                _firmwareInformation = (FirmwareInformation) info;

                // A device already in the Bootloader state reports the bootloader's own
                // information, so it can be reused and the second readout is skipped.
                if (_firmwareInformation.BMSState == BootloaderStateRegister.States.Bootloader)
                    _bootloaderInformation = (FirmwareInformation) info;

                if (_firmwareInformation.BMSState != BootloaderStateRegister.States.Bootloader)
                {
                    StartTimeoutTimer(JumpToBootloaderTimeout, "Jump to the bootloader");
                    _progressMonitor.StartStep("Jump to the bootloader");
                    if (!_bootloader.ControlRegister.GotoBootloader(GoneToBootloader))
                        UpdateFailed("failed to send command go-to-bootloader");
                }
                else
                {
                    // Passing this as sender with null args skips the jump and the response check
                    // in GoneToBootloader.
                    GoneToBootloader(this, null);
                }
            }
            else
                UpdateFailed("failed to aquire firmware information");
        }

        private void GoneToBootloader(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            // The sender test must come first, because args is null on the direct call from
            // ReceivedFirmwareInformation.
            if (sender == this || args.Success)
            {
                if (!_bootloader.StateRegister.Read(CheckInBootloader))
                    UpdateFailed("failed to read device state to check if we are in the bootloader");
            }
            else
                UpdateFailed("jump to bootloader failed", args);
        }

        /// <summary>
        /// Keeps re-reading the state register until a successful read reports Bootloader. Failed
        /// reads are retried too, so only the jump timeout ends this loop.
        /// </summary>
        private void CheckInBootloader(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            if (args.Success && _bootloader.StateRegister.State == BootloaderStateRegister.States.Bootloader)
            {
                StopTimeoutTimer();

                // Bootloader information is still missing when the device started in the
                // application, because the first readout then described the application.
                if (_bootloaderInformation == null)
                {
                    StartTimeoutTimer(StartTimeout, "Retrieve bootloader information");
                    _progressMonitor.StartStep("Retrieve bootloader information");
                    var action = new GetFirmwareVersions(_bootloader, true, ReceivedBootloaderInformation);
                    if (!action.Start())
                        UpdateFailed("failed while starting bootloader version readout");
                }
                else
                    DetermendTeabVersion(false);
            }
            else if (!_bootloader.StateRegister.Read(CheckInBootloader))
                UpdateFailed("failed start state register to check if we are in the bootloader");
        }

        private void ReceivedBootloaderInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            StopTimeoutTimer();
            if (info != null)
            {
                _bootloaderInformation = (FirmwareInformation) info;
                DetermendTeabVersion(false);
            }
            else
                UpdateFailed("failed to acquire the bootloader information");
        }

        /// <summary>
        /// The file must be exactly ApplicationSize bytes as reported by the bootloader. Bootloader
        /// firmware version 14 or higher, or a forced retry, selects TeabV2; otherwise TeabV1 is
        /// used. For example, version 13 without force gives TeabV1.
        /// </summary>
        private void DetermendTeabVersion(bool forceNewTeab)
        {
            if (_bootloaderInformation.ApplicationSize == (ulong) _file.Length)
            {
                TeabEncode = _bootloaderInformation.FirmwareVersion >= 14 || forceNewTeab ? (Func<byte[], byte[], byte[]>) TeabV2.Encode : TeabV1.Encode;
                StartErases();
            }
            else
                UpdateFailed(
                    $"Firmware filesize doesn't match the bootloader firmware size: (file: {_file.Length} - app: {_bootloaderInformation.ApplicationSize} B)");
        }

        private void StartErases()
        {
            _progressMonitor.FinishedStep();
            // Progress counts one step per page to erase plus one per data-register-sized block.
            // For example, Pages 64, ApplicationStartPage 4, ApplicationSize 61440 and a 64-byte
            // data register give 60 + 960 = 1020 steps.
            var pageCount = _firmwareInformation.Pages - _firmwareInformation.ApplicationStartPage;
            var kbCount = (double) _firmwareInformation.ApplicationSize/_bootloader.DataRegister.Length;
            _totalProgressSteps.Set((int) (kbCount + pageCount));
            _progressMonitor.SetStepCount(_totalProgressSteps);
            _eraseSector.Set(_firmwareInformation.ApplicationStartPage);
            // Starts at 0 because the erase status checks expect address 0 and no change.
            _lastFlashAddress.Reset();
            StartTimeoutTimer(EraseTimeout, "erasing application");
            ErasePage();
        }

        private void ErasePage()
        {
            if (_finished)
                return;

            // Each page gets a fresh retry budget for its status polls.
            _operationRetries.Set(RetriesReset);
            _progressMonitor.StartStep($"Erasing Page {_eraseSector.Value} of {_firmwareInformation.Pages}");
            if (!_bootloader.ControlRegister.ErasePage(_eraseSector, PageEraseStarted))
                UpdateFailed($"failed to start erasing of page {_eraseSector.Value}");
        }

        private void PageEraseStarted(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            // The first status read comes from a short channel timer, not straight after the erase
            // command is accepted.
            if (args.Success)
                _bootloader.Channel.StartJalmetecTimer(40, o =>
                {
                    if (!_bootloader.StatusRegister.Read(CheckPageEraseStatus))
                        UpdateFailed($"failed starting status readout during erase of page {_eraseSector}");
                }, $"Erasing page: {_eraseSector}");
            else
                UpdateFailed($"failed starting erasing page {_eraseSector.Value}", args);
        }

        /// <summary>
        /// Address checks run only when NetworkDetector.RunningAtHome is true; otherwise every
        /// response passes and _lastFlashAddress is left as it was. expectZero requires the address
        /// to be 0 (true) or non-zero (false). expectChange requires it to differ from (true) or
        /// equal (false) the previous response. All failures are joined into one UpdateFailed
        /// message, and false is returned.
        /// </summary>
        private bool CheckStatus(CommandResponse response, bool expectZero, bool expectChange = false, string postfix = "")
        {
            if (!NetworkDetector.RunningAtHome)
                return true;

            var failures = new List<string>();

            var address = response.FlashAddress;

            if (address != 0 && expectZero)
                failures.Add($"Flash address 0 expected, got: 0x{address:x8} {postfix}");

            if (address == 0 && !expectZero)
                failures.Add($"Flash address 0 is not expected, got: 0x{address:x8} {postfix}");

            if (address == _lastFlashAddress && expectChange)
                failures.Add($"Flash address not changed (previous: 0x{_lastFlashAddress.Value:x8} - new: 0x{address:x8}) {postfix}");

            if (address != _lastFlashAddress && !expectChange)
                failures.Add($"Flash address changed while not expecting change (previous: 0x{_lastFlashAddress.Value:x8} - new: 0x{address:x8}) {postfix}");

            // Stored before the outcome is decided, so the next call compares against this
            // response even after a failure.
            _lastFlashAddress.Set(response.FlashAddress);
			
            if (!failures.Any())
                return true;

            UpdateFailed(string.Join(" - \r\n", failures));
            return false;
        }

        private void CheckPageEraseStatus(object sender, CommandResponse status)
        {
            if (_finished)
                return;

            switch (status.Status)
            {
                case BootloaderResponse.Ok:
                    if (!CheckStatus(status, true))
                        return;

                    _progressMonitor.FinishedStep();
                    // Increment returns the new page number. Erasing goes on until it reaches
                    // Pages, so with start page 4 and 64 pages, pages 4 to 63 are erased before
                    // programming starts.
                    if (_eraseSector.Increment() < _firmwareInformation.Pages)
                        ErasePage();
                    else
                        StartProgramming();
                    _bootloader.ClearInternalExceptions();
                    break;
                case BootloaderResponse.Busy:
                case BootloaderResponse.CommunicationError:
                    // Busy and CommunicationError poll again, each spending one retry. When the
                    // budget runs out, a communication error shows the collected exceptions and
                    // refills the budget, while Busy fails the update. The status read below is
                    // issued in both cases, and its handler returns at once if _finished was set.
                    if (_operationRetries.Decrement() <= 0)
                    {
                        if (status.Status == BootloaderResponse.CommunicationError)
                        {
                            _bootloader.ShowInternalExceptions("Retry erase page operation", "Retry Erase Page");
                            _operationRetries.Set(RetriesReset);
                        }
                        else
                            UpdateFailed($"erase page operation didn't complete intime (page: {_eraseSector.Value})");
                    }
                    if (!_bootloader.StatusRegister.Read(CheckPageEraseStatus))
                        UpdateFailed($"failed to re-start status readout during page erase {_eraseSector.Value}");
                    break;
                default:
                    UpdateFailed($"failed to erase page {_eraseSector.Value} with error {status.Status}");
                    break;
            }
        }

        /// <summary>
        /// Stops the erase timer before checking _finished, so no timer is left running. Rewinding
        /// the file and clearing the byte counter lets a second pass after a TEAB retry start again
        /// from the first byte.
        /// </summary>
        private void StartProgramming()
        {
            StopTimeoutTimer();
            if (_finished)
                return;

            StartTimeoutTimer(ProgrammingTimeout, "Start programming firmware");
            _progressMonitor.StartStep("Start programming firmware");

            _bootloader.ControlRegister.WriteData(_firmwareInformation.ApplicationStartAddress, WriteDataStarted);
            _totalProgrammed.Set(0);
            _file.Seek(0, SeekOrigin.Begin);
        }

        private void WriteDataStarted(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            if (args.Success)
            {
                _lastKbs.Set(-1);
                WriteData(_firmwareInformation.ApplicationStartAddress);
            }
            else
                UpdateFailed("failed to start programming the application", args);
        }

        /// <summary>
        /// flashAddress is the address the bootloader expects next. Its offset from
        /// ApplicationStartAddress must match _totalProgrammed.
        /// </summary>
        private void WriteData(uint flashAddress)
        {
            if (_finished)
                return;

            var buffer = new byte[_bootloader.DataRegister.Length];

            var bytesRead = _file.Read(buffer, 0, buffer.Length);

            var currentLocation = flashAddress - _firmwareInformation.ApplicationStartAddress;

            // For example, with a 64-byte register and 128 bytes sent, a status address of
            // start+64 leads to offset 128 and matches. Start+0 leads to offset 64, one block
            // behind, which is the resend case.
            if (currentLocation != _totalProgrammed && _totalProgrammed > 0) // This is the first time, bootloader has no issues with ignoring this one.
            {
                // If the bootloader asks again for the block just sent, that block is resent
                // unchanged from _sendBuffer. The block just read from the file is not sent, so
                // the file position is moved back by that block.
                if (currentLocation - _totalProgrammed == -_bootloader.DataRegister.Length)
                {
                    _file.Seek(-bytesRead, SeekOrigin.Current);
                    WriteCurrentBuffer();
                    return;
                }
                UpdateFailed($"Not in sync, expecting to write address: {_totalProgrammed.Value} "
                             + $"instead of {currentLocation}"
                             + $"  -- (received address: {flashAddress:X} - error: {currentLocation - _totalProgrammed.Value})");
            }

            _totalProgrammed.Add(bytesRead);

            // A zero-byte read means the whole file has been sent. The programming timer is
            // swapped for the CRC timer and the CRC check command is issued.
            if (bytesRead == 0)
            {
                StopTimeoutTimer();
                StartTimeoutTimer(CrcCheckTimeout, "Validating Application CRC");
                _progressMonitor.StartStep("Validating Application CRC");
                _bootloader.ControlRegister.CheckCRC(StartedCheckingCRC);
                return;
            }

            var now = DateTime.UtcNow.Ticks;
            // Progress is reported at most once every 0.2 s. The step index is the erased page
            // count plus bytes sent divided by Length - 1.
            if (now - _lastUpdateSeconds > TimeSpan.TicksPerSecond*0.2)
            {
                var currentStep =
                    (int) (_totalProgrammed/(_bootloader.DataRegister.Length - 1) + (_firmwareInformation.Pages - _firmwareInformation.ApplicationStartPage));
                _lastUpdateSeconds.Set(now);
                _progressMonitor.Step($"Programming {_totalProgrammed/1024d:0.0} of {_firmwareInformation.ApplicationSize/1024d} KB's", currentStep);
            }

            // The last block can be shorter than the register. It is trimmed before encoding so
            // the zero padding of the new buffer is not sent.
            if (bytesRead != _bootloader.DataRegister.Length)
                buffer = buffer.Take(bytesRead).ToArray();
			
            buffer = TeabEncode(buffer, _firmwareInformation.TeabKey);

            _sendBuffer.Set(buffer);

            WriteCurrentBuffer();
        }

        /// <summary>
        /// Sends whatever _sendBuffer holds, which covers both new and repeated blocks. Each send
        /// refills the retry budget.
        /// </summary>
        private void WriteCurrentBuffer()
        {
            _operationRetries.Set(RetriesReset);
            if (!_bootloader.DataRegister.WriteRegister(_sendBuffer.Value, WriteStarted))
                UpdateFailed($"failed to start write on flash address: 0x{_totalProgrammed + _firmwareInformation.ApplicationStartAddress:X8}");
        }

        private void WriteStarted(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            if (args.Success)
            {
                if (!_bootloader.StatusRegister.Read(WriteStatusReceived))
                    UpdateFailed($"failed to start status readout while writing: 0x{_totalProgrammed + _bootloaderInformation.ApplicationStartAddress:X8}");
            }
            else
                UpdateFailed($"failed to start writing to flash address: 0x{_totalProgrammed + _bootloaderInformation.ApplicationStartAddress:X8}", args);
        }

        private void WriteStatusReceived(object sender, CommandResponse status)
        {
            if (_finished)
                return;

            switch (status.Status)
            {
                case BootloaderResponse.Ok:
                    // During programming, the reported address must be non-zero and differ from
                    // the previous response.
                    if (!CheckStatus(status, false, true))
                        return;
                    // The next expected address is the reported one plus one block. WriteData then
                    // compares it with the bytes already sent.
                    WriteData(status.FlashAddress + _bootloader.DataRegister.Length);
                    _bootloader.ClearInternalExceptions();
                    break;
                case BootloaderResponse.Busy:
                case BootloaderResponse.CommunicationError:
                    // Same retry rule as page erase. On a communication error, the thread also
                    // sleeps RetriesReset milliseconds before polling again.
                    if (_operationRetries.Decrement() <= 0)
                    {
                        if (status.Status == BootloaderResponse.CommunicationError)
                        {
                            _bootloader.ShowInternalExceptions("Retry write operation", "Retry Write");
                            _operationRetries.Set(RetriesReset);
                            Thread.Sleep(RetriesReset);
                        }
                        else
                            UpdateFailed($"erase page operation didn't complete intime (page: {_eraseSector.Value})");
                    }
                    if (!_bootloader.StatusRegister.Read(WriteStatusReceived))
                        UpdateFailed($"failed to restart write status readout while writing flash address: 0x{_totalProgrammed + _bootloaderInformation.ApplicationStartAddress:X8}");
                    break;
                default:
                    UpdateFailed($"failed to write to flash address: {_totalProgrammed + _bootloaderInformation.ApplicationStartAddress}\r\n"
                               + $"With bootloader status: {status}");
                    break;
            }
        }

        private void StartedCheckingCRC(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            if (args.Success)
                _bootloader.Channel.StartJalmetecTimer(500, o =>
                {
                    if (!_bootloader.StatusRegister.Read(CRCCheckStatusReceived))
                        UpdateFailed("failed to start the status readout of the check CRC command");
                }, "bootloader delay before reading CRC status");
            else
                UpdateFailed("failed to start the CRC calculation command", args);
        }

        private void CRCCheckStatusReceived(object sender, CommandResponse status)
        {
            if (_finished)
                return;

            switch (status.Status)
            {
                case BootloaderResponse.Ok:
                    StopTimeoutTimer();
                    // When the device need not return to the application, a good CRC ends the
                    // update with the device left in the bootloader.
                    if (_bootloader.MustReturnToApplication)
                    {
                        CheckStatus(status, false, true, $"called {_calledCrcReceived.Increment()}");
                        StartTimeoutTimer(JumpToApplicationTimeout, "Jump to the Application");
                        _progressMonitor.StartStep("Jump to the Application");
                        if (!_bootloader.ControlRegister.GotoApplication(GoneToApplication))
                            UpdateFailed("failed to start the jump to application command");
                    }
                    else
                        UpdateSuccessful();
                    break;
                case BootloaderResponse.Busy:
                case BootloaderResponse.CommunicationError:
                    // Busy and CommunicationError poll with no retry limit here; only the CRC
                    // timeout ends the loop.
                    if (!_bootloader.StatusRegister.Read(CRCCheckStatusReceived))
                        UpdateFailed("failed to re-start the check CRC status readout");
                    break;
                default:
                    // A bad CRC from bootloader version 13 with VendorID and ProductID 0 triggers
                    // one full second pass with TeabV2. The step count is doubled and
                    // DetermendTeabVersion(true) erases and reprograms the application.
                    if (_bootloaderInformation.FirmwareVersion == 13 && _bootloaderInformation.VendorID == 0 && _bootloaderInformation.ProductID == 0 && !_retriedTeabVersion)
                    {
                        _retriedTeabVersion = true;
                        _progressMonitor.SetStepCount(_totalProgressSteps*2);
                        StopTimeoutTimer();
                        DetermendTeabVersion(true);
                    }
                    else
                        UpdateFailed($"the CRC is invalid according to the bootloader: {status}");
                    break;
            }
        }

        private void GoneToApplication(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            if (args.Success)
            {
                // The file is no longer read after the jump, and Dispose closes it again later.
                _file.Close();

                if (!_bootloader.StateRegister.Read(CheckInApplication))
                    UpdateFailed("failed to start checking if the application is active");
            }
            else
                UpdateFailed("failed to execute the jump to application command", args);
        }

        private void CheckInApplication(object sender, ISBSResponse args)
        {
            if (_finished)
                return;

            // Polls the state register until a successful read reports any state other than
            // Bootloader. The jump timeout bounds this loop.
            if (args.Success && _bootloader.StateRegister.State != BootloaderStateRegister.States.Bootloader)
            {
                StopTimeoutTimer();
                UpdateSuccessful();
            }
            else if (!_bootloader.StateRegister.Read(CheckInApplication))
                UpdateFailed("failed to re-start the check in application status readout");
        }

        private void UpdateSuccessful()
        {
            if (_finished)
                return;

            // Dispose runs before the callback, so the flag is set and the channel reset before
            // the caller sees the result.
            Dispose();
            _callback.InvokeAndClear(BMSPrepeareResult.Success, ResultInformation.FinishedSuccessful($"Device updated successfully in: {_stopwatch.Elapsed}"));
        }

        private void UpdateFailed(string failureMessage, IBMSResponse response = null)
        {
            if (_finished)
                return;

            Dispose();
            _bootloader.ShowInternalExceptions(failureMessage, "Update Failed");
            // The message shown to the user and passed to the callback adds the elapsed time and
            // the response text, or "not provided".
            var resultInformation = ResultInformation.Failure(failureMessage + $"\r\n\r\n\r\nafter: {_stopwatch.Elapsed}\r\n" + $"response: {response?.ToString() ?? "not provided"}");
            _callback.InvokeAndClear(BMSPrepeareResult.ProgrammingFailure, resultInformation);
        }

        private void Dispose()
        {
            // Set first so callbacks arriving during cleanup return early. The communication
            // channel is reset last.
            _finished.Set();
            _stopwatch.Stop();
            StopTimeoutTimer();
            _progressMonitor.Done();
            _file.Close();
            _bootloader.ResetCommChannel();
        }
    }
}
