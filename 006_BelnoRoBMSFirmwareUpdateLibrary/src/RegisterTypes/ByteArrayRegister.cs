using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    [Serializable]
    class ByteArrayRegister : SbsRegister<byte[]>
    {
        internal ByteArrayRegister(IParentDevice dev, Registers reg, int length)
            : base(dev, reg)
        {
            Length = (byte)length;
        }
        public override byte Length { get; }
        protected override byte[] Parse(byte[] data) => data;
        protected override byte[] Compose(byte[] value) => value;
        /// <summary>
        /// Prints hex pairs such as "0A-FF"; throws while Value is null, which PrintableValue
        /// catches.
        /// </summary>
        public override string ToString() => BitConverter.ToString(Value);
    }
}
