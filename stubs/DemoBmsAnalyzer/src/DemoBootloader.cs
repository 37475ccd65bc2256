// Stand-in for the firmware bootloader of a device on the BMS bus (SMBus address 0x54), as the BMS
// firmware update library (006) reads and writes it: only the registers of its register map that
// the library's version read, update and download touch. No device is rebuilt: it keeps the
// application that is written, so a download reads it back.
using System;
using System.Linq;
using BelnoRo.Core.Devices.Channels.BMS;
using DalteVo.Firmware.LibFiles.HashEngines;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// A device that runs its application or its bootloader (state 1 or 0). The application
    /// takes only the command that starts the bootloader; the bootloader erases application pages,
    /// takes the data blocks written after the write command (decrypted with the device's TEA key,
    /// which the authentication data register holds), hands out those after the read command,
    /// checks the application and starts it. Each command's outcome and flash address are read
    /// from the status register. An application image keeps its version in its first byte and
    /// its checksum in its last four (041's checksum slot, STM CRC-32), which the check verifies.
    /// </summary>
    public class DemoBootloader : SmBusDevice
    {
        public const byte BusAddress = 0x54;

        private const byte BootloaderVersion = 14;
        private const byte HardwareRevision = (byte)'A';
        private const ushort ApplicationState = 1;
        private const int DataBlockLength = 32;

        // the register map of the firmware update library
        private const int VersionRegister = 26;
        private const int StateRegister = 84;
        private const int ControlRegister = 0x60;
        private const int DataRegister = 0x61;
        private const int StatusRegister = 0x62;
        private const int VendorIdRegister = 0x63;
        private const int ProductIdRegister = 0x64;
        private const int DeviceIdRegister = 0x65;
        private const int AuthenticationRegister = 0x81;

        private enum Command : byte
        {
            ErasePage = 0x01,
            WriteData = 0x03,
            ReadData,
            CheckCrc,
            GotoBootloader,
            GotoApplication
        }

        private enum Result : byte
        {
            Ok,
            Failed
        }

        protected readonly object Lock = new object();

        private readonly ushort _vendorId;
        private readonly ushort _productId;
        private readonly uint _pageSize;
        private readonly uint _startPage;
        private readonly uint _pages;
        private readonly byte[] _application;
        private readonly byte[] _status = new byte[5];
        private uint _pointer;
        private bool _reading;
        private bool _writing;

        /// <param name="seed">makes the device ID, the TEA key and the application it holds at first</param>
        public DemoBootloader(ushort vendorId, ushort productId, uint pageSize, uint applicationPages, byte applicationVersion, int seed)
        {
            _vendorId = vendorId;
            _productId = productId;
            _pageSize = pageSize;
            _startPage = applicationPages;
            _pages = 2 * applicationPages;
            var random = new Random(seed);
            random.NextBytes(DeviceId);
            random.NextBytes(Key);
            _application = new byte[applicationPages * pageSize];
            random.NextBytes(_application);
            _application[0] = applicationVersion;
            new HashStCRC32().CalculateHash(_application, (uint)_application.Length - 4, null, (uint)_application.Length).CopyTo(_application, _application.Length - 4);
            Running = true;
        }

        public override byte Address => BusAddress;

        public byte[] DeviceId { get; } = new byte[12];

        public byte[] Key { get; } = new byte[64];

        /// <summary>
        /// Whether the application runs (else the bootloader).
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// The application's version, the first byte of its image.
        /// </summary>
        public byte FirmwareVersion => _application[0];

        public byte[] Application
        {
            get
            {
                lock (Lock)
                {
                    return (byte[])_application.Clone();
                }
            }
        }

        /// <summary>
        /// A write-protected flash refuses to be erased (the status reports the erase failed).
        /// </summary>
        public bool WriteProtected { get; set; }

        private uint StartAddress => _startPage * _pageSize;

        private bool Valid => new HashStCRC32().CalculateHash(_application, (uint)_application.Length - 4, null, (uint)_application.Length)
            .SequenceEqual(_application.Skip(_application.Length - 4));

        /// <summary>
        /// The application starts again; a device with more firmware than its bootloader resets
        /// its own state here.
        /// </summary>
        protected virtual void Restarted()
        {
        }

        protected override FailureCode Read(int register, out byte[] value, out bool block)
        {
            lock (Lock)
            {
                block = true;
                value = null;
                switch (register)
                {
                    case VersionRegister:
                        value = Word(Running ? FirmwareVersion : BootloaderVersion);
                        break;
                    case StateRegister:
                        value = Word(Running ? ApplicationState : 0);
                        break;
                    case VendorIdRegister:
                        value = Word(_vendorId);
                        break;
                    case ProductIdRegister:
                        value = Word(_productId);
                        break;
                    case ControlRegister:
                        value = new[] { Running ? FirmwareVersion : BootloaderVersion, HardwareRevision }
                            .Concat(new[] { _pages * _pageSize, (uint)_application.Length, _pages, _pageSize, _startPage, StartAddress }.SelectMany(BitConverter.GetBytes)).ToArray();
                        break;
                    case StatusRegister:
                        value = (byte[])_status.Clone();
                        break;
                    case DeviceIdRegister:
                        value = DeviceId;
                        break;
                    case AuthenticationRegister:
                        value = Key;
                        break;
                    case DataRegister when _reading && Offset(DataBlockLength):
                        value = _application.Skip((int)(_pointer - StartAddress)).Take(DataBlockLength).ToArray();
                        _pointer += DataBlockLength;
                        break;
                }
                block = value != null && value.Length != 2;
                return value != null ? FailureCode.None : FailureCode.RegisterNak;
            }
        }

        protected override FailureCode Write(int register, byte[] value)
        {
            lock (Lock)
            {
                if (register == DataRegister && _writing && Offset(value.Length))
                {
                    BlockTea.DecodeFirmwareBlock(value, Key).CopyTo(_application, _pointer - StartAddress);
                    Report(Result.Ok, _pointer);
                    _pointer += (uint)value.Length;
                    return FailureCode.None;
                }

                // a command alone is a block of one byte, which goes over the bus as a word
                var command = value.Length == 2 && value[0] == 1 ? value.Skip(1).ToArray() : value;
                if (register != ControlRegister || command.Length == 0 || Running && command[0] != (byte)Command.GotoBootloader)
                    return FailureCode.DataNak;
                var argument = command.Length == 5 ? BitConverter.ToUInt32(command, 1) : 0;
                _reading = _writing = false;
                switch ((Command)command[0])
                {
                    case Command.GotoBootloader:
                        Running = false;
                        Report(Result.Ok, 0);
                        break;
                    case Command.GotoApplication:
                        Running = true;
                        Report(Result.Ok, _pointer);
                        Restarted();
                        break;
                    case Command.ErasePage when argument >= _startPage && argument < _pages && !WriteProtected:
                        for (var i = (argument - _startPage) * _pageSize; i < (argument - _startPage + 1) * _pageSize; i++)
                            _application[i] = 0xFF;
                        Report(Result.Ok, 0);
                        break;
                    case Command.WriteData:
                    case Command.ReadData:
                        _pointer = argument;
                        _writing = command[0] == (byte)Command.WriteData;
                        _reading = !_writing;
                        Report(Result.Ok, _reading ? _pointer : 0);
                        break;
                    case Command.CheckCrc:
                        _pointer = StartAddress + (uint)_application.Length;
                        Report(Valid ? Result.Ok : Result.Failed, _pointer);
                        break;
                    default:
                        Report(Result.Failed, 0);
                        break;
                }
                return FailureCode.None;
            }
        }

        /// <summary>
        /// The next block of this length lies inside the application.
        /// </summary>
        private bool Offset(int length) => _pointer >= StartAddress && _pointer + length <= StartAddress + _application.Length;

        private void Report(Result result, uint address)
        {
            _status[0] = (byte)result;
            BitConverter.GetBytes(address).CopyTo(_status, 1);
        }

        protected static byte[] Word(int value) => BitConverter.GetBytes((ushort)value);
    }
}
