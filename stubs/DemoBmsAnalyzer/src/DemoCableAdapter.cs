// Stand-in for the BMS cable adapter between an analyzer's BMS bus and a battery with a FENRETO
// connector, as the cable unlocker (015) polls, unlocks, locks and updates it: only the registers
// of its register map that the unlocker and the firmware update library touch, and the CAN data
// registers through which the unlocker's channel wrapper reaches the battery. No cable is rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// The adapter (address 0x54, with its own firmware bootloader) that a battery with a FENRETO
    /// connector sits behind. It authenticates itself with its device ID, which it also holds
    /// encoded with its TEA key; unlock data that decodes to its device ID unlocks it, and a write
    /// to its state register or a restart locks it. While its application runs it takes the logic
    /// state commands and counts its status clears and restarts, and only while it is unlocked do
    /// its CAN data registers (<see cref="CanPort"/>) pass transfers on to the battery.
    /// </summary>
    public class DemoCableAdapter : DemoBootloader
    {
        public const ushort VendorId = 0x088D;
        public const ushort ProductId = 0x0002;

        private const byte InitialVersion = 30;
        private const int Seed = 0x088D;
        private const int SettingsRegister = 0x00;
        private const ushort HsiSetpoint = 8000;
        private const ushort HsiTolerance = 10;
        private const byte HsiTrim = 0x40;
        private const ushort LockValue = 0x7A00;

        /// <summary>
        /// The ADC counts of the adapter's controller: connector, internal reference, temperature
        /// and VBAT, then the factory calibration of the reference (3.3 V) and of the temperature
        /// at 30 and 110 degrees.
        /// </summary>
        private static readonly ushort[] AnalogCounts = { 2048, 1500, 1019, 3724, 1500, 1000, 1300 };

        private readonly byte[] _deviceIdEncoded;
        private byte[] _unlockData = new byte[16];
        private ushort _cableDetect;
        private ushort _hsiSetpoint = HsiSetpoint;
        private ushort _hsiTolerance = HsiTolerance;
        private byte _logicState;
        private ushort _clearCount;
        private ushort _resetCount;
        private CanPort _can;

        /// <param name="identityKey">the key its device ID was encoded with; a genuine adapter's is its own</param>
        public DemoCableAdapter(byte[] identityKey = null)
            : base(VendorId, ProductId, 128, 8, InitialVersion, Seed)
        {
            _deviceIdEncoded = BlockTea.EncodeCableBlock(DeviceId.Concat(new byte[] { 1, 2, 3, 4 }).ToArray(), identityKey ?? Key);
        }

        public bool Unlocked { get; private set; }

        private bool Bridging => Running && Unlocked;

        /// <summary>
        /// The adapter's CAN data registers, with the battery's BMS chip and bootloader behind them.
        /// </summary>
        public CanPort Behind(IDemoBusDevice application, IDemoBusDevice bootloader) => _can = new CanPort(this, application, bootloader);

        protected override void Restarted()
        {
            Unlocked = false;
            _logicState = 0;
            _resetCount++;
            _can?.Clear();
        }

        protected override FailureCode Read(int register, out byte[] value, out bool block)
        {
            lock (Lock)
            {
                value = !Running ? null : OwnRegister((Registers)register);
                if (value == null)
                    return base.Read(register, out value, out block);
                block = value.Length != 2;
                return FailureCode.None;
            }
        }

        private byte[] OwnRegister(Registers register)
        {
            switch (register)
            {
                case Registers.State:
                    return Word(Unlocked ? 1 : 0);
                case Registers.UnlockData:
                    return _unlockData;
                case Registers.CableDetect:
                    return Word(_cableDetect);
                case Registers.HsiStatus:
                    return new[] { _hsiSetpoint, _hsiTolerance, (ushort)(_hsiSetpoint + 1) }.SelectMany(BitConverter.GetBytes).Concat(new byte[] { HsiTrim, 1 }).ToArray();
                case Registers.CanStatus:
                    return new[] { _logicState }.Concat(Word((int)CanConnectorType.ConnectorType_FENRETO)).Concat(Word(_clearCount)).Concat(Word(_resetCount)).ToArray();
                case Registers.AnalogData:
                    return AnalogCounts.SelectMany(BitConverter.GetBytes).ToArray();
                case Registers.HardwareRevision:
                    return Word('A');
                case Registers.DeviceIDEncoded:
                    return _deviceIdEncoded;
                default:
                    return null;
            }
        }

        protected override FailureCode Write(int register, byte[] value)
        {
            lock (Lock)
            {
                if (!Running)
                    return base.Write(register, value);
                var word = value.Length == 2 ? BitConverter.ToUInt16(value, 0) : -1;
                switch ((Registers)register)
                {
                    case (Registers)SettingsRegister when value.Length == 2 && value[0] == 1 && Enum.IsDefined(typeof(Commands), value[1]):
                        // a command byte, a block of one that goes over the bus as a word
                        if (value[1] == (byte)Commands.ResetFifo)
                            _can?.Clear();
                        else if (value[1] >= (byte)Commands.LogicState_NoBattery || value[1] == (byte)Commands.None)
                            _logicState = value[1];
                        return FailureCode.None;
                    case Registers.State when word == LockValue:
                        Unlocked = false;
                        return FailureCode.None;
                    case Registers.UnlockData when value.Length == _deviceIdEncoded.Length:
                        if (!BlockTea.DecodeCableBlock(value, Key).Take(DeviceId.Length).SequenceEqual(DeviceId))
                            return FailureCode.DataNak;
                        _unlockData = value;
                        Unlocked = true;
                        return FailureCode.None;
                    case Registers.CableDetect when word >= 0:
                        _cableDetect = (ushort)word;
                        return FailureCode.None;
                    case Registers.ForceConnectorDetect when word >= 0:
                    case Registers.DisableHsiTrimming when word >= 0:
                        return FailureCode.None;
                    case Registers.HsiStatus when value.Length == 4:
                        _hsiSetpoint = BitConverter.ToUInt16(value, 0);
                        _hsiTolerance = BitConverter.ToUInt16(value, 2);
                        return FailureCode.None;
                    case Registers.CanStatus when word >= 0:
                        _clearCount++;
                        return FailureCode.None;
                    default:
                        return base.Write(register, value);
                }
            }
        }

        /// <summary>
        /// The adapter's CAN data registers (address 0x50), as the unlocker's channel wrapper
        /// uses them: a CAN message written to 0x20 (its 4-byte ID, its length and up to 8 bytes)
        /// goes to the battery's BMS chip (IDs 0xE0 write, 0xE1 read; device 11) or bootloader
        /// (0xF0, 0xF1; device 84), and its answer is read from 0x10 (18 bytes). A register read
        /// is asked for with [index, length, register] and then [index] for each further 7-byte
        /// piece of the answer, which comes as [index, piece]; a write is sent as
        /// [0, length + 1, register, up to 5 bytes] and [index, up to 7 bytes], each answered
        /// with its index. A transfer the battery does not take is answered with index 0xFF.
        /// </summary>
        public class CanPort : SmBusDevice
        {
            public const byte BusAddress = 0x50;

            private const int ReceiveRegister = 0x10;
            private const int SendRegister = 0x20;
            private const int ReceiveLength = 18;
            private const uint ApplicationWrite = 0xE0, ApplicationRead = 0xE1, BootloaderWrite = 0xF0, BootloaderRead = 0xF1;
            private const int FirstPiece = 5, Piece = 7;
            private const byte Refused = 0xFF;

            private readonly DemoCableAdapter _adapter;
            private readonly IDemoBusDevice _application;
            private readonly IDemoBusDevice _bootloader;
            private byte[] _answer;
            private byte[] _read;
            private readonly List<byte> _written = new List<byte>();
            private int _writeRegister;
            private int _writeLength;

            internal CanPort(DemoCableAdapter adapter, IDemoBusDevice application, IDemoBusDevice bootloader)
            {
                _adapter = adapter;
                _application = application;
                _bootloader = bootloader;
            }

            public override byte Address => BusAddress;

            internal void Clear()
            {
                _answer = _read = null;
                _written.Clear();
            }

            protected override FailureCode Read(int register, out byte[] value, out bool block)
            {
                lock (_adapter.Lock)
                {
                    block = true;
                    value = _answer ?? new byte[ReceiveLength];
                    return !_adapter.Bridging ? FailureCode.DeviceNak : register == ReceiveRegister ? FailureCode.None : FailureCode.RegisterNak;
                }
            }

            protected override FailureCode Write(int register, byte[] value)
            {
                lock (_adapter.Lock)
                {
                    if (!_adapter.Bridging)
                        return FailureCode.DeviceNak;
                    if (register != SendRegister || value.Length < 6 || value.Length < 5 + value[4])
                        return FailureCode.DataNak;
                    var id = BitConverter.ToUInt32(value, 0);
                    var message = value.Skip(5).Take(value[4]).ToArray();
                    var device = id == ApplicationRead || id == ApplicationWrite ? _application : id == BootloaderRead || id == BootloaderWrite ? _bootloader : null;
                    if (device == null)
                        return FailureCode.DataNak;
                    var config = new BMSChannelConfiguration { Address = device.Address, SoftwareExtension = BMSExtensionMode.Sbs };
                    var index = message[0];
                    if (id == ApplicationRead || id == BootloaderRead)
                    {
                        // the first request reads the register; each request is answered with its piece
                        if (index == 0 && message.Length >= 3)
                            _read = device.Transfer(BMSAction.Read, config, message[2], null, message[1], out var reply) == FailureCode.None ? reply : null;
                        Answer(id, _read == null ? new[] { Refused } : new[] { index }.Concat(_read.Skip(index * Piece).Take(Piece)).ToArray());
                        return FailureCode.None;
                    }

                    if (index == 0 && message.Length >= 3)
                    {
                        _writeLength = message[1] - 1;
                        _writeRegister = message[2];
                        _written.Clear();
                        _written.AddRange(message.Skip(3).Take(FirstPiece));
                    }
                    else
                    {
                        _written.AddRange(message.Skip(1).Take(Piece));
                    }
                    var taken = _written.Count < _writeLength || device.Transfer(BMSAction.Write, config, _writeRegister, _written.ToArray(), 0, out _) == FailureCode.None;
                    Answer(id, new[] { taken ? index : Refused });
                    return FailureCode.None;
                }
            }

            private void Answer(uint id, byte[] message) =>
                _answer = BitConverter.GetBytes(id).Concat(new[] { (byte)message.Length }).Concat(message).Concat(new byte[ReceiveLength]).Take(ReceiveLength).ToArray();
        }
    }
}
