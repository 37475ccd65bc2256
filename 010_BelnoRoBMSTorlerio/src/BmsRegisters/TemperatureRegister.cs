namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A word in 0.1 K, held in °C: 2982 gives 25.05 °C.
    /// </summary>
    [Serializable]
    public class TemperatureRegister : BmsRegister<double>
    {
        public TemperatureRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        protected override double _TryParse(byte[] data) => data.ToUshort() * 0.1 - 273.15;

        public override string ToString() => Value.ToString("0.0");
    }
}
