namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A word, low byte first.
    /// </summary>
    [Serializable]
    public class UInt16Register : BmsRegister<ushort>
    {
        public UInt16Register(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        protected override ushort _TryParse(byte[] data) => data.ToUshort();

        public override string ToString() => Value.ToString("0");
    }
}
