using System;
using System.Linq;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    /// <summary>
    /// Read: the firmware information of the running program (application or bootloader). Write:
    /// a bootloader command, one command byte followed by a little-endian uint argument where the
    /// command takes one; the device acts on that write and reports through the status register.
    /// </summary>
    class BootloaderControlRegister : ByteArrayRegister
    {
        internal BootloaderControlRegister(IParentDevice dev) : base(dev, Registers.BootloaderControl, BootloaderInformation.Size) { }

        protected override byte[] Parse(byte[] data)
        {
            Information = BootloaderInformation.Parse(data);
            return data;
        }

        internal BootloaderInformation Information { get; private set; }

        internal bool ErasePage(uint page, Action<object, ISBSResponse> callback) => Send(Commands.ErasePage, callback, page);

        internal bool WriteData(uint address, Action<object, ISBSResponse> callback) => Send(Commands.WriteData, callback, address);

        internal bool ReadData(uint address, Action<object, ISBSResponse> callback) => Send(Commands.ReadData, callback, address);

        internal bool CheckCRC(Action<object, ISBSResponse> callback) => Send(Commands.CheckCRC, callback);

        /// <summary>
        /// The callback runs when the mode-switch write is acknowledged; the state register tells
        /// when the device has switched.
        /// </summary>
        internal bool GotoApplication(Action<object, ISBSResponse> callback) => Send(Commands.GotoApplication, callback);

        internal bool GotoBootloader(Action<object, ISBSResponse> callback) => Send(Commands.GotoBootloader, callback);

        private bool Send(Commands command, Action<object, ISBSResponse> callback, params uint[] argument)
            => WriteRegister(new[] { (byte)command }.Concat(argument.SelectMany(BitConverter.GetBytes)).ToArray(), callback);

        /// <summary>
        /// The command codes of the DalteVo bootloader (EraseChip, 2, is not used here).
        /// </summary>
        private enum Commands : byte
        {
            ErasePage = 0x01,
            WriteData = 0x03,
            ReadData,
            CheckCRC,
            GotoBootloader,
            GotoApplication
        }
    }

    /// <summary>
    /// The control register as the device sends it, little endian: firmware version, hardware
    /// revision (a letter, 0xff when not set), then flash size, application size, number of pages,
    /// page size, application start page and application start address as uint.
    /// </summary>
    internal struct BootloaderInformation
    {
        internal const int Size = 26;

        internal byte FirmwareVersion;
        internal byte HardwareRevision;
        internal uint FlashSize;
        internal uint ApplicationSize;
        internal uint NumberOfPages;
        internal uint PageSize;
        internal uint ApplicationStartPage;
        internal uint ApplicationStartAddress;

        internal static BootloaderInformation Parse(byte[] data) => new BootloaderInformation
        {
            FirmwareVersion = data[0],
            HardwareRevision = data[1],
            FlashSize = BitConverter.ToUInt32(data, 2),
            ApplicationSize = BitConverter.ToUInt32(data, 6),
            NumberOfPages = BitConverter.ToUInt32(data, 10),
            PageSize = BitConverter.ToUInt32(data, 14),
            ApplicationStartPage = BitConverter.ToUInt32(data, 18),
            ApplicationStartAddress = BitConverter.ToUInt32(data, 22)
        };
    }
}
