using System.Runtime.InteropServices;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// The hardware information block of the device; its raw bytes stay in Value, since they are
    /// part of the device signature.
    /// </summary>
    class HardwareInfoRegister : ByteArrayRegister
    {
        private static readonly ushort StructLength = (ushort)Marshal.SizeOf(typeof(HardwareInformation));

        internal HardwareInfoRegister(IParentDevice dev) : base(dev, Registers.HardwareInfo) { }
        public override ushort Length => StructLength;
        protected override byte[] _TryParse(byte[] data)
        {
            Information = HardwareInformation.Parse(data);
            return data;
        }

        internal HardwareInformation Information { get; private set; }
    }
}
