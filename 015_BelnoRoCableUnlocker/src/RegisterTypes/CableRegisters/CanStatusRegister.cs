using System;
using System.Runtime.InteropServices;
using BelnoRo.CableUnlocker.BatteryInterfaces;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The CAN status register as the cable sends it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CanStatus
    {
        /// <summary>
        /// The last logic state command the cable took.
        /// </summary>
        private Commands _logicState;
        public CanConnectorType CableConnectorType;
        /// <summary>
        /// Counts the clear requests the cable has taken.
        /// </summary>
        public ushort ClearCount;
        /// <summary>
        /// Counts the restarts of the cable.
        /// </summary>
        public ushort ResetCount;

        public LogicState LogicState => _logicState.ToLogicState();

        public override string ToString() => $"connector: {CableConnectorType} - state: {LogicState} - clears: {ClearCount} - resets: {ResetCount}";
    }

    [Serializable]
    internal class CanStatusRegister : BmsRegister<CanStatus>
    {
        private static readonly byte MarshalSize = (byte)Marshal.SizeOf(typeof(CanStatus));

        internal CanStatusRegister(IParentDevice dev) : base(dev, Registers.CanStatus) { }

        public override byte Length => MarshalSize;

        internal CanStatus CanStatus => Value;

        /// <summary>
        /// A short reply throws, which reports the read as failed. A changed status is stored
        /// before the parent is told.
        /// </summary>
        protected override CanStatus _TryParse(byte[] data)
        {
            if (data.Length < MarshalSize)
            {
                throw new ArgumentException("CAN status too short", nameof(data));
            }
            Utils.ByteArrayToStructure(data, out CanStatus status);
            bool hasChanged = !status.Equals(Value);
            Value = status;
            if (hasChanged)
            {
                Parent.NotifyChanged(this);
            }
            return status;
        }

        protected override byte[] Compose(CanStatus value) => Utils.StructureToByteArray(value);

        /// <summary>
        /// Asks the cable to clear its CAN counters; the cable counts each request in ClearCount.
        /// The answer is not awaited.
        /// </summary>
        internal bool SendClear(ushort counters)
        {
            return Write(BitConverter.GetBytes(counters), (o, response) => { });
        }

        internal void Reset()
        {
            Value = default(CanStatus);
        }
    }
}
