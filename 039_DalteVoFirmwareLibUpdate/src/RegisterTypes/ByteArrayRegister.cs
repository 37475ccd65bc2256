using System;
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    [Serializable]
    class ByteArrayRegister : Register<byte[]>
    {
        /// <summary>
        /// Defaults to 32 bytes; subclasses may override Length instead of passing it in.
        /// </summary>
        internal ByteArrayRegister(IParentDevice dev, Registers reg, int length = 32) 
            : base(dev, reg)
        {
            Length = (ushort)length;
        }
        public override ushort Length { get; }
        protected override byte[] _TryParse(byte[] data)
            => data;
        protected override byte[] Compose(byte[] value) => value;
        /// <summary>
        /// Prints hex pairs such as "0A-FF"; throws while Value is null, which PrintableValue
        /// catches.
        /// </summary>
        public override string ToString() => BitConverter.ToString(Value);
    }
}
