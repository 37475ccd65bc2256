namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A signed word in mA, negative while discharging, held in A.
    /// </summary>
    [Serializable]
    public class AmpereRegister : BmsRegister<double>
    {
        public AmpereRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        protected override double _TryParse(byte[] data) => data.ToShort() / 1000.0;

        public override string ToString() => Value.ToString("0.000");
    }
}
