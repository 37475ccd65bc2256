using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// A little-endian word: bytes {0x34, 0x12} give 0x1234.
    /// </summary>
    [Serializable]
    public class UInt16Register : BmsRegister<ushort>
    {
        internal UInt16Register(IParentDevice dev, Registers reg) : base(dev, reg) { }

        public override byte Length => 2;

        protected override ushort _TryParse(byte[] data) => BitConverter.ToUInt16(data, 0);

        protected override byte[] Compose(ushort value) => BitConverter.GetBytes(value);

        public override string ToString() => Value.ToString("0");
    }
}
