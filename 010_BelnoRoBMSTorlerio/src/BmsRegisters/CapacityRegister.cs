namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A word in mAh, held in Ah.
    /// </summary>
    [Serializable]
    public class CapacityRegister : BmsRegister<double>
    {
        public CapacityRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        protected override double _TryParse(byte[] data) => data.ToUshort() / 1000.0;

        public override string ToString() => Value.ToString("0.000");
    }
}
