using System;
using System.IO;
using System.Linq;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Commands;
using BelnoRo.Devices.Inverters.Bootloaders.V2.Responses;

namespace BelnoRo.Devices.Inverters.Bootloaders.V2
{
    /// <summary>
    /// Drives the controller's serial bootloader over the inverter connection: it synchronises with
    /// it, erases and programs the bootloader or application region and starts the application.
    /// </summary>
    public class Bootloader
    {
        /// <summary>
        /// The bootloader answers it with Ack (Nack once synchronised), a running application with
        /// App.
        /// </summary>
        private const byte Synchronize = 0x7F;
        private const int BlockLength = 256;
        private const int ReplyTimeout = 1000;
        private const int EraseTimeout = 10000;

        private readonly ICommunication _comm;

        public Bootloader(ICommunication comm)
        {
            _comm = comm ?? throw new ArgumentNullException(nameof(comm));
        }

        public FlashLayout FlashLayout { get; set; }

        /// <summary>
        /// The version and commands of the bootloader found by the last successful Initialize.
        /// </summary>
        public GetResponse Context { get; private set; }

        public IProgressMonitor ProgressMonitor { get; set; }

        /// <summary>
        /// True when the bootloader answers; resetFound tells that the application answered
        /// instead, so it is running.
        /// </summary>
        public bool Initialize(out bool resetFound)
        {
            resetFound = false;
            _comm.Timeout = ReplyTimeout;
            _comm.ResetInput();
            try
            {
                var answer = _comm.WriteRead(new[] { Synchronize }, 1)[0];
                resetFound = answer == ResponseCode.App.GetByte();
                if (answer != ResponseCode.Ack.GetByte() && answer != ResponseCode.Nack.GetByte())
                    return false;
                Context = Get.Do(_comm);
                return true;
            }
            catch (Exception ex) when (ex is TimeoutException || ex is NotSupportedException)
            {
                return false;
            }
        }

        public void EraseApplication() => Erase(FlashLayout.ApplicationStartAddress, FlashLayout.ApplicationLength);

        public void EraseBootloader() => Erase(FlashLayout.BootloaderStartAddress, FlashLayout.BootloaderLength);

        public void ProgramApplication(Stream image) => Program(image, FlashLayout.ApplicationStartAddress, FlashLayout.ApplicationLength, "application");

        public void ProgramBootloader(Stream image) => Program(image, FlashLayout.BootloaderStartAddress, FlashLayout.BootloaderLength, "bootloader");

        public FirmwareInformation GetFirmwareInformation()
        {
            _comm.Timeout = ReplyTimeout;
            var address = FlashLayout.ApplicationStartAddress + (uint)(FlashLayout.ApplicationLength - FirmwareInformation.Length);
            return new FirmwareInformation(ReadMemory.Do(_comm, address, FirmwareInformation.Length));
        }

        /// <summary>
        /// Asks the running application to restart into the bootloader, with the jump command of
        /// the first bootloader framed as the application's commands are.
        /// </summary>
        public void JumpToBootloader()
        {
            _comm.WriteRead(Encoding.ASCII.GetBytes("\u007F" + V1.Bootloader.CmdJumpToBootloader), 0);
        }

        /// <summary>
        /// Starts the application.
        /// </summary>
        public bool Run()
        {
            _comm.Timeout = ReplyTimeout;
            return Go.Do(_comm, FlashLayout.ApplicationStartAddress);
        }

        private void Erase(uint startAddress, int length)
        {
            _comm.Timeout = EraseTimeout;
            ExtendedErase.DoAddressErase(_comm, startAddress, length, FlashLayout.PageSize, FlashLayout.BootloaderStartAddress);
        }

        /// <summary>
        /// Writes the image in blocks of 256 bytes from the start of its region; the last block is
        /// filled up to whole words with 0xFF, the value of erased flash.
        /// </summary>
        private void Program(Stream image, uint startAddress, int regionLength, string name)
        {
            byte[] data;
            using (var copy = new MemoryStream())
            {
                image.CopyTo(copy);
                data = copy.ToArray();
            }
            if (data.Length > regionLength)
                throw new ArgumentException($"The {name} image ({data.Length} bytes) does not fit its region ({regionLength} bytes)", nameof(image));

            data = data.Concat(Enumerable.Repeat((byte)0xFF, (4 - data.Length % 4) % 4)).ToArray();
            _comm.Timeout = ReplyTimeout;
            ProgressMonitor?.SetStepCount((data.Length + BlockLength - 1) / BlockLength);
            for (var offset = 0; offset < data.Length; offset += BlockLength)
            {
                var block = data.Skip(offset).Take(BlockLength).ToArray();
                WriteMemory.Do(_comm, startAddress + (uint)offset, block);
                ProgressMonitor?.Step($"Updating inverter {name} {(offset + block.Length).ToKB():0.0} KB of {data.Length.ToKB():0.0} KB");
            }
        }
    }
}
