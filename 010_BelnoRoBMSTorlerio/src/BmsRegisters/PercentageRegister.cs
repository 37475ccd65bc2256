namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A word in percent.
    /// </summary>
    [Serializable]
    public class PercentageRegister : UInt16Register
    {
        public PercentageRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        public override string ToString() => string.Format("{0} %", Value);
    }
}
