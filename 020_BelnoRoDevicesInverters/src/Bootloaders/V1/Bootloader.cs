/*
 * Sends a firmware file to the inverter as 32-byte blocks in a request-reply loop. The constructor
 * reads the whole file into memory. StartProgramming queues the start command and then blocks on
 * an event. Each valid reply is dispatched on its first character: 'L' sends the next block, whose
 * reply returns through BlockProgressed to the same dispatch, while 'G', 'E', any other character,
 * an invalid reply or a null reply ends the exchange. CloseBootloadHandling runs the done callback
 * and then releases the waiting caller.
 */
using System;
using System.IO;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V1
{
    class Bootloader
    {
        private const string CmdStartProgramming = "P\r";
        internal const string CmdStartApplication = "X\r";
        internal const string CmdJumpToBootloader = "BL\r";
        /// <summary>
        /// First characters of a reply that ReceivedMessage dispatches on.
        /// </summary>
        private const char RequestNextBlock = 'L';
        private const char ProgrammingFailed = 'E';
        private const char ProgrammedCorrectly = 'G';
        /// <summary>
        /// Bytes of file data per block; each sent frame is the 'D' marker plus these 32 bytes, 33
        /// in all.
        /// </summary>
        private const int ProgramBlockLength = 32;
        /// <summary>
        /// Released by CloseBootloadHandling; being auto-reset, one Set lets one WaitOne through
        /// and then closes again.
        /// </summary>
        private readonly AutoResetEvent _updateFinished = new AutoResetEvent(false);
        private byte[] _fileBuffer;
        private int _fileLength;
        /// <summary>
        /// Start of the next block in _fileBuffer; it grows by 32 per block sent, so after a padded
        /// last block it passes _fileLength.
        /// </summary>
        private int _currentOffset;
        private readonly InverterCommunication _comm;
        internal IProgressMonitor ProgressMonitor { get; set; }
        /// <summary>
        /// Set by StartProgramming, replacing any earlier handler, and invoked from
        /// CloseBootloadHandling.
        /// </summary>
        private event Action InverterBootloaderDone;

        public Bootloader(InverterCommunication comm)
        {
            if (comm == null)
            {
                throw new ArgumentNullException("comm");
            }
            _comm = comm;

            // Reading the file here makes a missing file throw FileNotFoundException before any
            // command reaches the inverter.
            LoadFirmwareFile();
        }

        public void StartProgramming(Action inverterBootloaderDone)
        {
            if (inverterBootloaderDone == null)
            {
                throw new ArgumentNullException("inverterBootloaderDone");
            }
            InverterBootloaderDone = inverterBootloaderDone;

            SetProgressSteps();
            _comm.Iface.QueueInverterCommand(CmdStartProgramming, ProgrammingStarted);
            // Blocks the caller until CloseBootloadHandling sets the event. That happens on a
            // result, on a rejected, null or unknown reply.
            _updateFinished.WaitOne();
        }

        private void SetProgressSteps()
        {
            if (ProgressMonitor == null)
            {
                return;
            }
            // Integer division drops a partial last block from the count: a 1000-byte file gives
            // 31 steps, while 32 blocks are sent.
            ProgressMonitor.SetStepCount(_fileBuffer.Length / ProgramBlockLength);
            ProgressMonitor.Step("Starting inverter firmware update");
        }

        /// <summary>
        /// Reply to the start command; a null or invalid reply ends the exchange, and a valid one
        /// goes to the first-character dispatch.
        /// </summary>
        private void ProgrammingStarted(object sender, IDischargerBootloader response)
        {
            if (response == null)
            {
                CloseBootloadHandling();
                return;
            }
            if (response.Valid)
            {
                ReceivedMessage(response.Message);
            }
            else
            {
                CloseBootloadHandling();
            }
        }

        private void ReceivedMessage(string message)
        {
            // Any first character other than L, G or E closes the process. An empty message throws.
            switch (message[0])
            {
                case RequestNextBlock:
                    SendNextBlock();
                    return;
                case ProgrammedCorrectly:
                    CloseBootloadHandling();
                    return;
                case ProgrammingFailed:
                    RetryIfMay();
                    return;
                default:
                    CloseBootloadHandling();
                    return;
            }
        }

        private void SendNextBlock()
        {
            var buffer = new byte[ProgramBlockLength + 1];
            buffer[0] = (byte)'D';
            for (var x = 0; x < ProgramBlockLength; x++)
            {
                // A last block shorter than 32 bytes is filled up with 0xFF, the value of erased
                // flash.
                buffer[x + 1] = _currentOffset + x < _fileLength ? _fileBuffer[_currentOffset + x] : (byte)0xFF;
            }
            // Example: for a 1000-byte file the block at offset 992 carries 8 file bytes and 24
            // bytes of 0xFF, and the offset becomes 1024.
            _currentOffset += ProgramBlockLength;

            if (ProgressMonitor != null)
            {
                // The progress text reports the offset after this block, not before it.
                ProgressMonitor.Step(string.Format("Updating firmware {0:0.0} KB of {1:0.0} KB", _currentOffset.ToKB(), _fileBuffer.Length.ToKB()));
            }
            // Its reply is handled by BlockProgressed, which keeps the loop going while the
            // inverter answers 'L'.
            _comm.Iface.QueueInverterCommand(buffer, BlockProgressed);
        }

        private void BlockProgressed(object sender, IDischargerBootloader response)
        {
            // A null reply here closes the process, as a null start reply does in ProgrammingStarted.
            if (response == null)
            {
                CloseBootloadHandling();
                return;
            }
            if (response.Valid)
            {
                ReceivedMessage(response.Message);
            }
            else
            {
                CloseBootloadHandling();
            }
        }

        private void CloseBootloadHandling()
        {
            // Copied to a local so the null check and the call use the same delegate.
            var action = InverterBootloaderDone;
            if (action != null)
            {
                action();
            }
            // Set after the callback, so StartProgramming returns only once the callback has
            // finished.
            _updateFinished.Set();
        }

        private void RetryIfMay()
        {
            // An 'E' reply ends the exchange the same way as 'G'; no block is sent again.
            CloseBootloadHandling();
        }

        private void LoadFirmwareFile()
        {
            var fileNamePath = Path.Combine(Utils.ApplicationPath, "FirmwareFiles",
                _comm.Iface.DischargerFirmwareFileName);
            if (!File.Exists(fileNamePath))
            {
                throw new FileNotFoundException("Can't find inverter firmware file", fileNamePath);
            }
            using (var fileReader = new BinaryReader(File.Open(fileNamePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                _fileLength = (int)fileReader.BaseStream.Length;
                _fileBuffer = new byte[_fileLength];
                fileReader.Read(_fileBuffer, 0, _fileLength);
            }
        }

        internal void JumpToBootloader()
        {
            // The status reply is ignored, and the 25 ms pause follows the queued command before
            // the method returns.
            _comm.SendCommand(CmdJumpToBootloader, (object o, IDischargerStatus status) => { });
            Thread.Sleep(25);
        }

        internal void JumpToApplication()
        {
            _comm.SendCommand(CmdStartApplication, (object o, IDischargerStatus status) => { });
            Thread.Sleep(25);
        }
    }
}
