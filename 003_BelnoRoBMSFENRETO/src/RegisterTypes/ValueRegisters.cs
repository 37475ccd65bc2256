using System;
using System.Linq;
using System.Text;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;
using DynamicIdentifier = BelnoRo.BMS.FENRETO.BmsDynamicDataProvider.DynamicIdentifier;

namespace BelnoRo.BMS.FENRETO.RegisterTypes
{
    /// <summary>
    /// A little-endian word: bytes {0x34, 0x12} give 0x1234.
    /// </summary>
    [Serializable]
    public class UInt16Register : BmsRegister<ushort>
    {
        public UInt16Register(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }
        public override byte Length => 2;
        protected override ushort Parse(byte[] data) => BitConverter.ToUInt16(data, 0);
        protected override byte[] Compose(ushort value) => BitConverter.GetBytes(value);
        public override string ToString() => Value.ToString("0");
    }

    /// <summary>
    /// Shown as four hex digits so each bit stays readable, for example 0x0041.
    /// </summary>
    [Serializable]
    public class FlagRegister : UInt16Register
    {
        public FlagRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }
        public override string ToString() => $"0x{Value:X4}";
    }

    /// <summary>
    /// A word scaled into a physical value, value = raw * scale + offset, that also serves as a
    /// dynamic data source under its Identifier.
    /// </summary>
    [Serializable]
    public class NumberRegister : BmsRegister<double>, IDynamicDataSource<DynamicIdentifier>
    {
        private readonly string _unit;
        private readonly double _scale, _offset;
        private readonly bool _signed;
        private DynamicIdentifier _identifier;

        public NumberRegister(IParentDevice dev, Registers reg, ReadMode mode, string name, string unit, double scale, double offset = 0, bool signed = false)
            : base(dev, reg, mode, name)
        {
            _unit = unit;
            _scale = scale;
            _offset = offset;
            _signed = signed;
        }

        public override byte Length => 2;
        public DynamicIdentifier Identifier { set => _identifier = value; }
        public int DynamicDataID => (int)_identifier;
        public double DynamicDataValue => Value;

        protected override double Parse(byte[] data) => (_signed ? BitConverter.ToInt16(data, 0) : BitConverter.ToUInt16(data, 0)) * _scale + _offset;
        protected override byte[] Compose(double value) => BitConverter.GetBytes((ushort)Math.Round((value - _offset) / _scale));
        public override string ToString() => $"{Value:0.###} [{_unit}]";
    }

    /// <summary>
    /// Millivolts, e.g. 12600 gives 12.6 V.
    /// </summary>
    [Serializable]
    public class VoltageRegister : NumberRegister
    {
        public VoltageRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name, "V", 0.001) { }
    }

    /// <summary>
    /// Signed milliamperes, discharge negative: 0xFA24 gives -1.5 A.
    /// </summary>
    [Serializable]
    public class AmpereRegister : NumberRegister
    {
        public AmpereRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name, "A", 0.001, signed: true) { }
    }

    /// <summary>
    /// Milliampere hours, e.g. 4400 gives 4.4 Ah.
    /// </summary>
    [Serializable]
    public class CapacityRegister : NumberRegister
    {
        public CapacityRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name, "Ah", 0.001) { }
    }

    /// <summary>
    /// Tenths of a kelvin, e.g. 2982 gives 25.05 °C.
    /// </summary>
    [Serializable]
    public class TemperatureRegister : NumberRegister
    {
        public TemperatureRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name, "°C", 0.1, -273.15) { }
    }

    [Serializable]
    public class PercentageRegister : NumberRegister
    {
        public PercentageRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name, "%", 1) { }
    }

    /// <summary>
    /// A block of ASCII text; trailing zero bytes are dropped.
    /// </summary>
    [Serializable]
    public class StringRegister : BmsRegister<string>
    {
        public StringRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }
        public override byte Length => 32;
        protected override string Parse(byte[] data) => Encoding.ASCII.GetString(data).TrimEnd('\0');
        protected override byte[] Compose(string value) => Encoding.ASCII.GetBytes(value);
        public override string ToString() => Value;
    }

    /// <summary>
    /// A Smart Battery date word: day in bits 0-4, month in bits 5-8, years since 1980 above.
    /// </summary>
    [Serializable]
    public class DateRegister : BmsRegister<DateTime>
    {
        public DateRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }
        public override byte Length => 2;

        protected override DateTime Parse(byte[] data)
        {
            var date = BitConverter.ToUInt16(data, 0);
            return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F);
        }

        protected override byte[] Compose(DateTime value) => BitConverter.GetBytes((ushort)(((value.Year - 1980) << 9) | (value.Month << 5) | value.Day));
        public override string ToString() => Value.ToString("yyyy-MM-dd");
    }

    [Serializable]
    public class ByteArrayRegister : BmsRegister<byte[]>
    {
        public ByteArrayRegister(IParentDevice dev, Registers reg, ReadMode mode, string name, byte length) : base(dev, reg, mode, name)
        {
            Length = length;
        }

        public override byte Length { get; }
        protected override byte[] Parse(byte[] data) => data;
        protected override byte[] Compose(byte[] value) => value;
        public override string ToString() => Value.ToAsciiArray();
    }

    /// <summary>
    /// One word per cell, cell 1 first, scaled like a NumberRegister; each cell is a dynamic data
    /// source so the lowest and highest can be picked out.
    /// </summary>
    [Serializable]
    public class CellValuesRegister : BmsRegister<double[]>
    {
        private readonly string _unit;
        private readonly double _scale;

        public CellValuesRegister(IParentDevice dev, Registers reg, ReadMode mode, string name, string unit, double scale) : base(dev, reg, mode, name)
        {
            _unit = unit;
            _scale = scale;
        }

        public override byte Length => FENRETO.MaxNumberOfCells * 2;

        /// <summary>
        /// The cells read last, one source each.
        /// </summary>
        public IDynamicDataSource<DynamicIdentifier>[] Cells => Value?.Select(v => (IDynamicDataSource<DynamicIdentifier>)new Cell(v)).ToArray();

        protected override double[] Parse(byte[] data) => Enumerable.Range(0, data.Length / 2).Select(i => BitConverter.ToUInt16(data, i * 2) * _scale).ToArray();
        protected override byte[] Compose(double[] value) => value.SelectMany(v => BitConverter.GetBytes((ushort)Math.Round(v / _scale))).ToArray();
        public override string ToString() => string.Join(" - ", Value.Select(v => $"{v:0.###} [{_unit}]"));

        private class Cell : IDynamicDataSource<DynamicIdentifier>
        {
            private DynamicIdentifier _identifier;

            internal Cell(double value)
            {
                DynamicDataValue = value;
            }

            public DynamicIdentifier Identifier { set => _identifier = value; }
            public int DynamicDataID => (int)_identifier;
            public double DynamicDataValue { get; }
        }
    }
}
