using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    [Serializable]
    internal class InterfaceObjectTypeRegister : BmsRegister<CanConnectorType>
    {
        public InterfaceObjectTypeRegister(IParentDevice dev) : base(dev, Registers.InterfaceObjectType)
        {
        }

        public override byte Length => 2;

        /// <summary>
        /// Little-endian 16-bit on this platform; replies shorter than two bytes throw and are
        /// treated as a parse failure.
        /// </summary>
        protected override CanConnectorType _TryParse(byte[] data)
        {
            var type = (CanConnectorType) BitConverter.ToUInt16(data, 0);
            AppliedConnectorType = type;
            return type;
        }

        protected override byte[] Compose(CanConnectorType value)
        {
            return BitConverter.GetBytes((ushort) value);
        }

        /// <summary>
        /// Remembers the requested type so ConnectorTypeApplied can compare it with the applied
        /// one.
        /// </summary>
        public bool SetAllowedConnectorType(CanConnectorType type, Action<object, ISBSResponse> callback)
        {
            RequestedConnectorType = type;
            return Write(type, callback);
        }

        public CanConnectorType AppliedConnectorType { get; private set; }

        public CanConnectorType RequestedConnectorType { get; private set; }

        public bool ConnectorTypeApplied => AppliedConnectorType == RequestedConnectorType;

        public override string ToString()
        {
            return $"0x{(ushort) Value:X4}";
        }
    }
}
