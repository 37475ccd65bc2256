using System;
using System.Linq;
using System.Runtime.InteropServices;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The HSI status register as the cable sends it: the cable trims its internal oscillator (HSI)
    /// until the measured count lies within the tolerance around the setpoint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HsiStatus
    {
        public ushort Setpoint;
        public ushort Tolerance;
        public ushort Measured;
        public byte Trim;
        private byte _stable;

        public bool Stable => _stable != 0;

        public override string ToString() => $"stable: {Stable} - measured: {Measured} - setpoint: {Setpoint} +/- {Tolerance} - trim: {Trim}";
    }

    [Serializable]
    internal class HsiStatusRegister : BmsRegister<HsiStatus>
    {
        private static readonly byte MarshalSize = (byte)Marshal.SizeOf(typeof(HsiStatus));

        internal HsiStatusRegister(IParentDevice dev) : base(dev, Registers.HsiStatus) { }

        public override byte Length => MarshalSize;

        internal HsiStatus HsiStatus => Value;

        /// <summary>
        /// The last reply held a whole HSI status; a firmware without HSI trimming answers
        /// shorter.
        /// </summary>
        internal bool IsValidHsiResponse { get; private set; }

        protected override HsiStatus _TryParse(byte[] data)
        {
            IsValidHsiResponse = data.Length >= MarshalSize;
            Utils.ByteArrayToStructure(IsValidHsiResponse ? data : new byte[MarshalSize], out HsiStatus status);
            bool hasChanged = !status.Equals(Value);
            Value = status;
            if (hasChanged)
            {
                Parent.NotifyChanged(this);
            }
            return status;
        }

        protected override byte[] Compose(HsiStatus value) => Utils.StructureToByteArray(value);

        /// <summary>
        /// Writes a new setpoint and tolerance; the cable trims towards them.
        /// </summary>
        internal bool UpdateConfiguration(ushort setpoint, ushort tolerance, Action<object, ISBSResponse> callback)
        {
            return Write(BitConverter.GetBytes(setpoint).Concat(BitConverter.GetBytes(tolerance)).ToArray(), callback);
        }

        internal void Reset()
        {
            Value = default(HsiStatus);
            IsValidHsiResponse = false;
        }
    }
}
