using System;
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    [Serializable]
    class UInt16Register : Register<ushort>
    {
        public UInt16Register(IParentDevice dev, Registers reg) : base(dev, reg) { }
        public override ushort Length => 2;
        protected override ushort _TryParse(byte[] data)
            => MakeUShort(data);

        protected override byte[] Compose(ushort value)
            => FromUShort(value);

        /// <summary>
        /// Shows the raw number in decimal, with no scaling.
        /// </summary>
        public override string ToString() => Value.ToString("0");
    }
}
