/*
 * Reads the application firmware out of a device into a file through a chain of asynchronous
 * register callbacks. After GetFirmwareVersions reports, the device is moved into its bootloader
 * if needed. A read is then started at the application start address, and the status register is
 * polled before each data block until ApplicationSize bytes have arrived. The device is then sent
 * back to its application if the bootloader requires it. Every callback checks _finished first, so
 * once DownloadSuccessful or DownloadFailed sets it, late responses do nothing, and the outcome
 * reaches the caller through _callback.
 */
namespace DalteVo.Firmware.LibUpdate.StateProcesses
{
    using System;
    using System.IO;
    using Atomics;
    using RegisterTypes;
    using RegisterSets;
    using UI;

    internal class Download
    {
        private readonly AtomicAction<UpdateResult, ResultInformation> _callback = new AtomicAction<UpdateResult, ResultInformation>();

        /// <summary>
        /// Running byte count, compared with ApplicationSize to decide when the last block has
        /// arrived.
        /// </summary>
        private Int32 _totalDownloaded;

        private readonly Stream _encFile;
        /// <summary>
        /// Set by the two finishing methods and read at the top of each callback; volatile so each
        /// read sees the latest write.
        /// </summary>
        private volatile bool _finished;
        private readonly Stream _rawFile;

        private readonly Bootloader _bootloader;
        private FirmwareInformation _firmwareInformation;
        private FirmwareInformation _bootloaderInformation;

        private readonly IProgressMonitor _progressMonitor;

        internal Download(Bootloader bootloader, String firmwareFile, IProgressMonitor progressMonitor, Action<UpdateResult, ResultInformation> callback)
        {
            if (bootloader == null) throw new ArgumentNullException("bootloader");
            if (firmwareFile == null) throw new ArgumentNullException("firmwareFile");
            if (progressMonitor == null)
            {
                progressMonitor = ProgressUI.CreateAsyncDialog();
            }

            _progressMonitor = progressMonitor;
            _bootloader = bootloader;
            _callback.Set(callback);

            // CreateNew makes the constructor throw if either file already exists. Both files stay
            // open from here until the data is complete or the download fails.
            _encFile = File.Open(firmwareFile + ".enc", FileMode.CreateNew, FileAccess.Write);
            _rawFile = File.Open(firmwareFile, FileMode.CreateNew, FileAccess.Write);
        }

        internal bool Start()
        {
            var process = new GetFirmwareVersions(_bootloader, true, ReceivedFirmwareInformation);

            if (!process.Start()) return false;
            _finished = false;

            _progressMonitor.StartStep("Retrieving firmware information");
            return true;
        }

        private void ReceivedFirmwareInformation(Object sender, IFirmwareInformation info, ResultInformation result)
        {
            if (_finished) return;
            _progressMonitor.FinishedStep();

            if (info != null)
            {
                _firmwareInformation = (FirmwareInformation) info;

                if (_firmwareInformation.BootloaderState != StateRegister.States.Bootloader)
                {
                    _progressMonitor.StartStep("Jump to the bootloader");
                    // A false return from GotoBootloader fails the download at once.
                    if (!_bootloader.ControlRegister.GotoBootloader(GoneToBootloader))
                    {
                        DownloadFailed();
                    }
                }
                else
                {
                    // Calling with sender this and null args marks the jump as already done,
                    // because GoneToBootloader treats a self-sent call as success.
                    GoneToBootloader(this, null);
                }
            }
            else
            {
                DownloadFailed();
            }
        }

        private void GoneToBootloader(Object sender, ICommunicationResponse args)
        {
            if (_finished) return;


            if (sender != this && (args == null || !args.Success))
            {
                DownloadFailed();
            }
            else
            {
                _bootloader.StateRegister.Read(CheckInBootloader);
            }
        }

        private void CheckInBootloader(Object sender, ICommunicationResponse args)
        {
            if (_finished) return;

            // The state register is read again, with no retry limit, until a read succeeds and
            // reports the bootloader state.
            if (args.Success && _bootloader.StateRegister.State == StateRegister.States.Bootloader)
            {
                _progressMonitor.FinishedStep();
                // One step per data block plus five. For example, a 65536-byte application with a
                // 256-byte data register gives 256 + 5 = 261 steps; the cast truncates a partial
                // last block.
                _progressMonitor.SetStepCount((Int32)(_firmwareInformation.ApplicationSize/_bootloader.DataRegister.Length) + 5);
                StartDownloading();
            }
            else _bootloader.StateRegister.Read(CheckInBootloader);
        }

        private void StartDownloading()
        {
            if (_finished) return;
            _progressMonitor.StartStep("Start downloading firmware");
            // Asks the bootloader to begin reading from the application's start address; the data
            // then arrives block by block through DataRegister.
            _bootloader.ControlRegister.ReadData(_firmwareInformation.ApplicationStartAddress, ReadDataStarted);
        }

        private void ReadDataStarted(Object sender, ICommunicationResponse args)
        {
            if (_finished) return;

            if (args.Success)
            {
                _bootloader.StatusRegister.Read(CheckReadStatus);
            }
            else
            {
                DownloadFailed();
            }
        }

        private void CheckReadStatus(Object o, CommandResponse status)
        {
            if (_finished) return;

            // Ok means a block is ready. Busy and communication errors poll again. A rejected read
            // fails the download.
            switch (status.Status)
            {
                case BootloaderResponse.Ok:
                    ReadData();
                    break;
                case BootloaderResponse.CommunicationError:
                case BootloaderResponse.Busy:
                    _bootloader.StatusRegister.Read(CheckReadStatus);
                    break;
                case BootloaderResponse.Failed:
                case BootloaderResponse.UnexpectedParameter:
                case BootloaderResponse.UnexpectedCommand:
                    DownloadFailed();
                    break;
                default:
                    // Any other status value is thrown as an exception instead of being reported
                    // as a failed download.
                    throw new NotImplementedException("BootloaderStatusMask." + status);
            }
        }

        private void ReadData()
        {
            if (_finished) return;
            // For example, after 2048 of 65536 bytes the step reads "Downloading 2.0 of 64 KB's".
            _progressMonitor.StartStep(String.Format("Downloading {0:0.0} of {1} KB's", _totalDownloaded / 1024.0, _firmwareInformation.ApplicationSize / 1024.0));
            _bootloader.DataRegister.Read(DataReceived);
        }

        private void DataReceived(Object sender, ICommunicationResponse args)
        {
            if (_finished) return;

            if (args.Success)
            {
                _progressMonitor.FinishedStep();

                // Both files receive each block as the device hands it out.
                _encFile.Write(_bootloader.DataRegister.Value, 0, _bootloader.DataRegister.Value.Length);
                _rawFile.Write(_bootloader.DataRegister.Value, 0, _bootloader.DataRegister.Value.Length);
                // The count grows by the actual block length, so a final block that runs past
                // ApplicationSize still ends the loop through the >= test.
                _totalDownloaded += _bootloader.DataRegister.Value.Length;
                if (_totalDownloaded >= _firmwareInformation.ApplicationSize)
                {
                    // The files are closed as soon as the data is complete, before any jump back,
                    // so a later failure still leaves the full data on disk.
                    _encFile.Close();
                    _rawFile.Close();

                    if (_bootloader.MustReturnToApplication)
                    {
                        _progressMonitor.StartStep("Jump to the Application");
                        _bootloader.ControlRegister.GotoApplication(GoneToApplication);
                    }
                    else
                    {
                        DownloadSuccessful();
                    }
                }
                else
                {
                    // Another status poll must report Ok before the next block is read.
                    _bootloader.StatusRegister.Read(CheckReadStatus);
                }
            }
            else
            {
                DownloadFailed();
            }
        }

        private void GoneToApplication(Object sender, ICommunicationResponse args)
        {
            if (_finished)
            {
                return;
            }

            if (args.Success)
            {
                _bootloader.StateRegister.Read(CheckInApplication);
            }
            else
            {
                DownloadFailed();
            }
        }

        private void CheckInApplication(Object sender, ICommunicationResponse args)
        {
            if (_finished)
            {
                return;
            }

            // Keeps polling, with no retry limit, while reads fail or the device still reports the
            // bootloader state.
            if (!args.Success || _bootloader.StateRegister.State == StateRegister.States.Bootloader)
            {
                _bootloader.StateRegister.Read(CheckInApplication);
            }
            else
            {
                DownloadSuccessful();
            }
        }

        private void DownloadSuccessful()
        {
            // _finished is set before the callback runs, so responses still in flight are ignored.
            _finished = true;
            _progressMonitor.Done();
            _callback.InvokeAndClear(UpdateResult.Success, ResultInformation.FinishedSuccessful("Successfully read the firmware"));
        }

        private void DownloadFailed()
        {
            _finished = true;
            _progressMonitor.Done();
            // This also runs when the files were already closed after the last block and only the
            // return to the application failed.
            _rawFile.Close();
            _encFile.Close();
            // Every failure, from whichever stage, is reported as CommunicationError with the same
            // message.
            _callback.InvokeAndClear(UpdateResult.CommunicationError, ResultInformation.Failure("Failed to download the firmware"));
        }
    }
}
