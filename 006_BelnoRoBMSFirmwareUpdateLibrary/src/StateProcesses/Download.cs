/*
 * Reads the application firmware back from a BMS device through its bootloader and writes every
 * received block to two new files: the given path, and the same path with ".enc" appended. The
 * work is a chain of asynchronous callbacks. Start fetches firmware information and the device is
 * moved into the bootloader if needed. A read then starts at the application start address, and
 * the status and data registers are polled in turn until ApplicationSize is reached, after which
 * the device may be sent back to its application. Each callback first checks _finished, which
 * DownloadSuccessful and DownloadFailed set, so responses that arrive after the outcome is decided
 * are dropped.
 */
using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.BMS.FirmwareUpdateLibrary.UI;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.StateProcesses
{
    internal class Download
    {
        /// <summary>
        /// Running byte count, the sum of the data register value lengths, compared against
        /// ApplicationSize to detect the end and shown in the progress text.
        /// </summary>
        private int _totalDownloaded;
        private readonly System.IO.Stream _encFile;
        private readonly System.IO.Stream _rawFile;
        private readonly Bootloader _bootloader;
        private FirmwareInformation _firmwareInformation;
        private FirmwareInformation _bootloaderInformation;
        private readonly IProgressMonitor _progressMonitor;
        private readonly AtomicAction<BMSPrepeareResult, ResultInformation> _callback = new AtomicAction<BMSPrepeareResult, ResultInformation>();
        /// <summary>
        /// Set by DownloadSuccessful and DownloadFailed; volatile so each callback reads the latest
        /// value, and once it is true every handler returns at its first line.
        /// </summary>
        private volatile bool _finished;

        internal Download(Bootloader bootloader, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback)
        {
            if (bootloader == null)
                throw new ArgumentNullException("bootloader");
            if (firmwareFile == null)
                throw new ArgumentNullException("firmwareFile");

            // Without a monitor a progress dialog from ProgressUI is created, so the later step
            // calls never run on null.
            if (progressMonitor == null)
                progressMonitor = ProgressUI.CreateAsyncDialog();

            _progressMonitor = progressMonitor;
            _bootloader = bootloader;
            _callback.Set(callback);

            // FileMode.CreateNew makes File.Open throw an IOException when the target already
            // exists, so a download never overwrites an earlier file.
            _encFile = System.IO.File.Open(firmwareFile + ".enc", System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
            _rawFile = System.IO.File.Open(firmwareFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
            
        }

        

        internal bool Start()
        {
            // Passing true for wantsToUpdate keeps GetFirmwareVersions from sending a device that
            // sits in the bootloader back to its application before the information is returned.
            var getFirmwareVersions = new GetFirmwareVersions(_bootloader, true, ReceivedFirmwareInformation);

            if (!getFirmwareVersions.Start())
                return false;

            _finished = false;

            // Paired with the FinishedStep at the top of ReceivedFirmwareInformation.
            _progressMonitor.StartStep("Retrieving firmware information");
            return true;
        }

        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info, ResultInformation result)
        {
            if (_finished) return;

            _progressMonitor.FinishedStep();

            // Null info means GetFirmwareVersions reported a failure, so the download ends.
            if (info != null)
            {
                _firmwareInformation = (FirmwareInformation)info;

                // If the device is already in the bootloader, the jump is skipped and
                // GoneToBootloader is called directly with this as sender and null args.
                if (_firmwareInformation.BMSState != BootloaderStateRegister.States.Bootloader)
                {
                    _progressMonitor.StartStep("Jump to the bootloader");
                    // A false return means the jump command could not be issued, so the download
                    // ends without waiting for a callback.
                    if (!_bootloader.ControlRegister.GotoBootloader(GoneToBootloader))
                        DownloadFailed();
                }
                else
                    GoneToBootloader(this, null);
            }
            else
                DownloadFailed();
        }

        private void GoneToBootloader(object sender, ISBSResponse args)
        {
            if (_finished) return;

            // sender == this marks the direct call from ReceivedFirmwareInformation, which has no
            // response to check; any other caller needs a successful response.
            if (sender != this && (args == null || !args.Success)) 
                DownloadFailed();
            else
                _bootloader.StateRegister.Read(CheckInBootloader);           
        }

        private void CheckInBootloader(object sender, ISBSResponse args)
        {
            if (_finished) return;

            // Re-reads the state register until a successful read reports Bootloader; there is no
            // retry limit here.
            if (args.Success && _bootloader.StateRegister.State == BootloaderStateRegister.States.Bootloader)
            {
                // The step count is one step per data-register-sized block plus 5 for the other
                // stages, e.g. ApplicationSize 65536 and a register length of 64 give 1024 + 5 =
                // 1029.
                _progressMonitor.FinishedStep();
                // approx steps for firmware download
                _progressMonitor.SetStepCount((int)(_firmwareInformation.ApplicationSize / _bootloader.DataRegister.Length) + 5);
                StartDownloading();
            }
            else 
                _bootloader.StateRegister.Read(CheckInBootloader); 
        }

        private void StartDownloading()
        {
            if (_finished) return;
            _progressMonitor.StartStep("Start downloading firmware");

            // Tells the bootloader to begin reading at ApplicationStartAddress; the data then
            // comes out through DataRegister, one block per read.
            _bootloader.ControlRegister.ReadData(_firmwareInformation.ApplicationStartAddress, ReadDataStarted);
        }

        private void ReadDataStarted(object sender, ISBSResponse args)
        {
            if (_finished) return;

            // Once the read command is accepted, the status register must report Ok before the
            // first data block is fetched.
            if (args.Success)
                _bootloader.StatusRegister.Read(CheckReadStatus);
            else
                DownloadFailed();
        }
     
        private void CheckReadStatus(object o, CommandResponse status)
        {
            if (_finished) return;

            // Ok fetches the next block; CommunicationError falls through to Busy, and both poll
            // the status again without a limit; any status not listed throws
            // NotImplementedException.
            switch (status.Status)
            {
                case BootloaderResponse.Ok:
                    ReadData();
                    break;

                case BootloaderResponse.CommunicationError:
                    // try again
                case BootloaderResponse.Busy:
                    _bootloader.StatusRegister.Read(CheckReadStatus);
                    break;

                // The bootloader refused the read, so the download fails.
                case BootloaderResponse.Failed:
                case BootloaderResponse.UnexpectedCommand:
                case BootloaderResponse.UnexpectedParameter:

                    DownloadFailed();
                    break;

                default:
                    throw new NotImplementedException("BootloaderStatusMask." + status);
            }
        }

        private void ReadData()
        {
            if (_finished) return;

            // Shows KB with one decimal for the downloaded part, e.g. 3072 bytes downloaded of
            // 65536 reads "Downloading 3.0 of 64 KB's".
            _progressMonitor.StartStep(string.Format("Downloading {0:0.0} of {1} KB's", _totalDownloaded / 1024.0, _firmwareInformation.ApplicationSize / 1024.0));

            _bootloader.DataRegister.Read(DataReceived);

        }

        private void DataReceived(object sender, ISBSResponse args)
        {
            if (_finished) return;

            if (args.Success) {
                _progressMonitor.FinishedStep();

                // Both files receive each block as the device hands it out.
                int read = _bootloader.DataRegister.Value.Length;


                _encFile.Write(_bootloader.DataRegister.Value, 0, _bootloader.DataRegister.Value.Length);
                _rawFile.Write(_bootloader.DataRegister.Value, 0, read);

                // The count grows by the whole block length, so the last block may push it past
                // ApplicationSize; the >= test below still ends the loop.
                _totalDownloaded += _bootloader.DataRegister.Value.Length;

                // When done, both streams are closed before the optional jump back; otherwise the
                // cycle of status check, ReadData and DataReceived repeats.
                if (_totalDownloaded >= _firmwareInformation.ApplicationSize)
                {
                    _encFile.Close();
                    _rawFile.Close();
                    // Decides whether the device is left in the bootloader or sent back and
                    // confirmed by polling before success is reported.
                    if (_bootloader.MustReturnToApplication)
                    {
                        _progressMonitor.StartStep("Jump to the Application");
                        _bootloader.ControlRegister.GotoApplication(GoneToApplication);
                    }
                    else
                        DownloadSuccessful();
                    
                }
                else
                    _bootloader.StatusRegister.Read(CheckReadStatus);
            }
            else
                DownloadFailed();
        }

        private void GoneToApplication(object sender, ISBSResponse args)
        {
            if (_finished) return;

            if (args.Success)
                _bootloader.StateRegister.Read(CheckInApplication);
            else
                DownloadFailed();
        }
     
        private void CheckInApplication(object sender, ISBSResponse args)
        {
            if (_finished) return;

            // Polls the state register without a limit until a successful read shows any state
            // other than Bootloader.
            if (args.Success && _bootloader.StateRegister.State != BootloaderStateRegister.States.Bootloader)
                DownloadSuccessful();
            else 
                _bootloader.StateRegister.Read(CheckInApplication); 
        }

        private void DownloadSuccessful()
        {
            // Setting _finished first makes any later response get ignored before the caller
            // receives Success.
            _finished = true;
            _progressMonitor.Done();

            _callback.InvokeAndClear(BMSPrepeareResult.Success, ResultInformation.FinishedSuccessful("Successfully read the firmware"));
        }

        private void DownloadFailed()
        {
            // Reached from any failed step, including after DataReceived already closed the
            // streams, and reports ProgrammingFailure to the caller.
            _finished = true;
            _progressMonitor.Done();

            _rawFile.Close();
            _encFile.Close();
            
            _callback.InvokeAndClear(BMSPrepeareResult.ProgrammingFailure, ResultInformation.Failure("Failed to download the firmware"));
        }
    }
}
