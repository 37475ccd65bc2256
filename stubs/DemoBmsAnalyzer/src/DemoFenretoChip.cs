// Stand-in for a battery's FENRETO BMS chip on the BMS bus (SMBus address 0x0B), as the FENRETO
// plug-in (003) reads it: only the registers that the plug-in's reads and writes touch, in its
// register layout. No chip is rebuilt: its readings are worked out from the demo channel's simulated
// voltage, current and charge, and it keeps an event log of what happened to the battery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Devices.DemoBmsAnalyzer
{
    /// <summary>
    /// The BMS chip of the demo battery. Its pack is the channel's simulated battery (the demo's
    /// parameters give its design values and its number of cells, one per 4.2 V of charge voltage):
    /// at rest it takes its state of charge from the open-circuit voltage, under current it counts
    /// the charge that the channel counts. The event log holds 12-byte entries (UTC seconds since
    /// 1970, the event code, the voltage in mV, the current in mA, the relative state of charge,
    /// CRC-8); a readout hands them out one per read of the log data register.
    /// </summary>
    public class DemoFenretoChip : SmBusDevice
    {
        public const byte BusAddress = 0x0B;

        private const string ManufacturerName = "Northwind Labs";
        private const string DeviceName = "Demo pack";
        private const string DeviceChemistry = "LION";
        internal const ushort SerialNumber = 1001;
        private static readonly DateTime ManufactureDate = new DateTime(2023, 3, 14);
        /// <summary>
        /// The vendor of the plug-in's vendor table, whose service commands are password-protected.
        /// </summary>
        public const ushort VendorId = 0x0001;
        public const ushort ProductId = 0x0007;
        /// <summary>
        /// Smart Battery 1.1 with packet error code.
        /// </summary>
        private const ushort SpecificationInfo = 0x0031;

        private const double CellChargeVoltage = 4.2;
        /// <summary>
        /// The cells the plug-in reads at most.
        /// </summary>
        private const int MaxCells = 15;
        private const double CellSpread = 0.002;
        private const double AmbientTemperature = 25;
        private const double HeatingPerSquareAmpere = 0.08;
        private const double AveragingTimeMs = 60000;
        private const int MaxLogEntries = 500;

        private const ushort FullyDischargedFlag = 0x0010;
        private const ushort FullyChargedFlag = 0x0020;
        private const ushort DischargingFlag = 0x0040;
        private const ushort InitializedFlag = 0x0080;
        private const ushort OverTemperatureFlag = 0x1000;
        private const double OverTemperature = 55;

        private const ushort TransportCommand = 0x0001;
        private const ushort ResetCommand = 0x0002;
        private const ushort LogDoneCommand = 0x0000;
        private const ushort LogReadoutCommand = 0x0001;
        private const ushort LogEraseCommand = 0x0002;

        private enum EventCode : ushort
        {
            PowerOn = 0x0001,
            ChargeStarted = 0x0010,
            ChargeEnded = 0x0011,
            FullyCharged = 0x0012,
            DischargeStarted = 0x0020,
            DischargeEnded = 0x0021,
            FullyDischarged = 0x0022,
            TransportMode = 0x0030,
            Reset = 0x0031,
            ClockSet = 0x0032
        }

        private static readonly ChecksumCRC8 EntryCrc = new ChecksumCRC8();

        private readonly object _lock = new object();
        private readonly List<byte[]> _log = new List<byte[]>();
        private byte[][] _readout;
        private int _nextEntry;

        private DemoParameters _parameters = new DemoParameters();
        private double _voltage;
        private double _loadVoltage;
        private double _current;
        private double _averageCurrent;
        private double _remaining;
        private double _runCharge;
        private double _lastDischarge;
        private double _discharged;
        private bool _transport;
        private bool _fullReported;
        private bool _emptyReported;
        private ChargeControl.ChargeControlMode _chargeControl = ChargeControl.ChargeControlMode.ChargeControlOn;
        private TimeSpan _clockOffset;

        public DemoFenretoChip()
        {
            _voltage = _loadVoltage = _parameters.MinimumVoltage;
            _remaining = FullCharge * OpenCircuitStateOfCharge(_voltage);
            Record(EventCode.PowerOn);
        }

        public override byte Address => BusAddress;

        /// <summary>
        /// The battery the channel simulates from now on.
        /// </summary>
        public void UseParameters(DemoParameters parameters)
        {
            lock (_lock)
            {
                _parameters = parameters;
            }
        }

        /// <summary>
        /// One reading of the channel: the battery voltage without and with load, the current
        /// (charging positive) and the charge counted since the charge or discharge started.
        /// </summary>
        public void Measured(double voltage, double loadVoltage, double current, double runCharge)
        {
            lock (_lock)
            {
                var moved = runCharge >= _runCharge ? runCharge - _runCharge : runCharge;
                _runCharge = runCharge;
                var was = Math.Sign(_current);
                var now = Math.Sign(current);
                _voltage = voltage;
                _loadVoltage = loadVoltage;
                _current = current;

                if (now == 0)
                {
                    _remaining = FullCharge * OpenCircuitStateOfCharge(voltage);
                }
                else
                {
                    _remaining = Math.Max(0, Math.Min(FullCharge, _remaining + now * moved));
                }

                if (now < 0)
                {
                    _lastDischarge = runCharge;
                    _discharged += moved;
                }

                if (was != now)
                {
                    if (was != 0)
                    {
                        Record(was > 0 ? EventCode.ChargeEnded : EventCode.DischargeEnded);
                    }
                    if (now != 0)
                    {
                        Record(now > 0 ? EventCode.ChargeStarted : EventCode.DischargeStarted);
                    }
                    _transport &= now <= 0;
                    _fullReported &= now > 0;
                    _emptyReported &= now < 0;
                }

                if (now > 0 && !_fullReported && _remaining >= FullCharge)
                {
                    _fullReported = true;
                    Record(EventCode.FullyCharged);
                }
                if (now < 0 && !_emptyReported && voltage <= _parameters.MinimumVoltage)
                {
                    _emptyReported = true;
                    Record(EventCode.FullyDischarged);
                }
            }
        }

        /// <summary>
        /// Simulated time passed; the average current follows the current over about a minute.
        /// </summary>
        public void Elapsed(int milliseconds)
        {
            lock (_lock)
            {
                _averageCurrent += (_current - _averageCurrent) * Math.Min(1, milliseconds / AveragingTimeMs);
            }
        }

        private double FullCharge => _parameters.RatedCapacity;

        private int Cells => Math.Max(1, Math.Min(MaxCells, (int)Math.Round(_parameters.ChargeVoltage / CellChargeVoltage)));

        private double StateOfCharge => FullCharge > 0 ? _remaining / FullCharge : 0;

        private double Temperature => AmbientTemperature + HeatingPerSquareAmpere * _averageCurrent * _averageCurrent;

        private BmsMode Mode => _transport ? BmsMode.Transport
            : _current > 0 ? (_remaining >= FullCharge ? BmsMode.Balancing : BmsMode.Charging)
            : BmsMode.Discharging;

        private ushort Status =>
            (ushort)(InitializedFlag
                     | (_current <= 0 ? DischargingFlag : 0)
                     | (_remaining >= FullCharge ? FullyChargedFlag : 0)
                     | (_remaining <= 0 || _voltage <= _parameters.MinimumVoltage ? FullyDischargedFlag : 0)
                     | (Temperature > OverTemperature ? OverTemperatureFlag : 0));

        private double OpenCircuitStateOfCharge(double voltage) =>
            Math.Max(0, Math.Min(1, (voltage - _parameters.MinimumVoltage) / (_parameters.ChargeVoltage - _parameters.MinimumVoltage)));

        protected override FailureCode Read(int register, out byte[] value, out bool block)
        {
            lock (_lock)
            {
                block = false;
                value = ReadWord((Registers)register);
                if (value != null)
                {
                    return FailureCode.None;
                }

                block = true;
                value = ReadBlock((Registers)register);
                return value != null ? FailureCode.None : FailureCode.RegisterNak;
            }
        }

        private byte[] ReadWord(Registers register)
        {
            switch (register)
            {
                case Registers.BatteryMode:
                    // capacities in mAh (CAPACITY_MODE clear)
                    return Word(0);
                case Registers.SpecificationInfo:
                    return Word(SpecificationInfo);
                case Registers.SerialNumber:
                    return Word(SerialNumber);
                case Registers.ManufactureDate:
                    return Word(((ManufactureDate.Year - 1980) << 9) | (ManufactureDate.Month << 5) | ManufactureDate.Day);
                case Registers.VendorID:
                    return Word(VendorId);
                case Registers.ProductID:
                    return Word(ProductId);
                case Registers.DesignCapacity:
                    return Word(_parameters.RatedCapacity * 1000);
                case Registers.DesignVoltage:
                    return Word(_parameters.NominalVoltage * 1000);
                case Registers.CycleCount:
                    return Word(_parameters.RatedCapacity > 0 ? Math.Floor(_discharged / _parameters.RatedCapacity) : 0);
                case Registers.Temperature:
                    return Word((Temperature + 273.15) * 10);
                case Registers.Voltage:
                    return Word(_voltage * 1000);
                case Registers.Current:
                    return SignedWord(_current * 1000);
                case Registers.AverageCurrent:
                    return SignedWord(_averageCurrent * 1000);
                case Registers.RelativeStateOfCharge:
                case Registers.AbsoluteStateOfCharge:
                    return Word(StateOfCharge * 100);
                case Registers.RemainingCapacity:
                    return Word(_remaining * 1000);
                case Registers.FullChargeCapacity:
                    return Word(FullCharge * 1000);
                case Registers.AtRateTimeToFull:
                case Registers.AverageTimeToFull:
                    return Minutes(FullCharge - _remaining, register == Registers.AverageTimeToFull ? _averageCurrent : _current);
                case Registers.AtRateTimeToEmpty:
                case Registers.RunTimeToEmpty:
                    return Minutes(_remaining, -_current);
                case Registers.AverageTimeToEmpty:
                    return Minutes(_remaining, -_averageCurrent);
                case Registers.ChargingCurrent:
                    return Word(_remaining >= FullCharge ? 0 : _parameters.ChargeCurrent * 1000);
                case Registers.ChargingVoltage:
                    return Word(_parameters.ChargeVoltage * 1000);
                case Registers.BatteryStatus:
                    return Word(Status);
                case Registers.ChargeControl:
                    return Word((ushort)_chargeControl);
                case Registers.State:
                    return Word((ushort)Mode);
                case Registers.LogControl:
                    return Word(_readout?.Length ?? _log.Count);
                default:
                    return null;
            }
        }

        private byte[] ReadBlock(Registers register)
        {
            switch (register)
            {
                case Registers.ManufacturerName:
                    return Encoding.ASCII.GetBytes(ManufacturerName);
                case Registers.DeviceName:
                    return Encoding.ASCII.GetBytes(DeviceName);
                case Registers.DeviceChemistry:
                    return Encoding.ASCII.GetBytes(DeviceChemistry);
                case Registers.CellVoltages:
                    return CellValues(_loadVoltage / Cells * 1000);
                case Registers.CellOcVoltages:
                    return CellValues(_voltage / Cells * 1000);
                case Registers.CellDischargeCapacities:
                    return CellValues(_lastDischarge * 1000);
                case Registers.LogData:
                    // the next entry of the readout that was started
                    return _readout != null && _nextEntry < _readout.Length ? _readout[_nextEntry++] : null;
                default:
                    return null;
            }
        }

        protected override FailureCode Write(int register, byte[] value)
        {
            lock (_lock)
            {
                var word = value.Length == 2 ? BitConverter.ToUInt16(value, 0) : -1;
                switch ((Registers)register)
                {
                    case Registers.ManufacturerAccess when word == TransportCommand:
                        _transport = true;
                        Record(EventCode.TransportMode);
                        return FailureCode.None;
                    case Registers.ManufacturerAccess when word == ResetCommand:
                        _transport = false;
                        _chargeControl = ChargeControl.ChargeControlMode.ChargeControlOn;
                        _readout = null;
                        Record(EventCode.Reset);
                        return FailureCode.None;
                    case Registers.ChargeControl when word >= 0 && word <= (int)ChargeControl.ChargeControlMode.ChargeControlOn:
                        _chargeControl = (ChargeControl.ChargeControlMode)word;
                        return FailureCode.None;
                    case Registers.RealTimeClock when value.Length == 4:
                        _clockOffset = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(value, 0)) - DateTimeOffset.UtcNow;
                        Record(EventCode.ClockSet);
                        return FailureCode.None;
                    case Registers.LogControl when word == LogDoneCommand:
                        _readout = null;
                        return FailureCode.None;
                    case Registers.LogControl when word == LogReadoutCommand:
                        _readout = _log.ToArray();
                        _nextEntry = 0;
                        return FailureCode.None;
                    case Registers.LogControl when word == LogEraseCommand:
                        _log.Clear();
                        _readout = null;
                        return FailureCode.None;
                    case Registers.ManufacturerAccess:
                    case Registers.ChargeControl:
                    case Registers.RealTimeClock:
                    case Registers.LogControl:
                        return FailureCode.DataNak;
                    default:
                        return FailureCode.RegisterNak;
                }
            }
        }

        private void Record(EventCode code)
        {
            var entry = BitConverter.GetBytes((uint)(DateTimeOffset.UtcNow + _clockOffset).ToUnixTimeSeconds())
                .Concat(BitConverter.GetBytes((ushort)code))
                .Concat(Word(_voltage * 1000))
                .Concat(SignedWord(_current * 1000))
                .Concat(new[] { (byte)Math.Round(StateOfCharge * 100) })
                .ToArray();
            if (_log.Count >= MaxLogEntries)
            {
                _log.RemoveAt(0);
            }
            _log.Add(entry.Concat(new[] { EntryCrc.CalculateStd(entry) }).ToArray());
        }

        private byte[] CellValues(double average) =>
            Enumerable.Range(0, Cells).SelectMany(cell => Word(average * (1 + (cell - (Cells - 1) / 2.0) * CellSpread))).ToArray();

        private static byte[] Minutes(double charge, double current) =>
            Word(current > 0.001 ? Math.Min(ushort.MaxValue - 1, charge / current * 60) : ushort.MaxValue);

        private static byte[] Word(double value) => BitConverter.GetBytes((ushort)Math.Max(0, Math.Min(ushort.MaxValue, Math.Round(value))));

        private static byte[] SignedWord(double value) => BitConverter.GetBytes((short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(value))));
    }
}
