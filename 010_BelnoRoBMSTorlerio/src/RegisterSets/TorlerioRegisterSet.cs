namespace BelnoRo.BMS.Torlerio.RegisterSets
{
    using System;
    using BmsRegisters;
    using Core.GUI;
    using Core.Plugins;

    /// <summary>
    /// The registers of the Torlerio BMS. A read takes those registers that take part in every bit of
    /// its read mode; a field with a PrintSettingsProperty is printed when the settings' Print flag of
    /// its name is set.
    /// </summary>
    [Serializable]
    public class TorlerioRegisterSet : IRegisterSet
    {
        [PrintSettingsProperty]
        public VoltageRegister Voltage = new VoltageRegister(Registers.Voltage, ReadMode.Tracking, Resource.Voltage);
        [PrintSettingsProperty]
        public AmpereRegister Current = new AmpereRegister(Registers.Current, ReadMode.Tracking, Resource.Current);
        [PrintSettingsProperty]
        public AmpereRegister AverageCurrent = new AmpereRegister(Registers.AverageCurrent, ReadMode.All, Resource.AverageCurrent);
        [PrintSettingsProperty]
        public TemperatureRegister Temperature = new TemperatureRegister(Registers.Temperature, ReadMode.Tracking, Resource.Temperature);
        public PercentageRegister RelativeStateOfCharge = new PercentageRegister(Registers.RelativeStateOfCharge, ReadMode.All, Resource.RelativeStateOfCharge);
        [PrintSettingsProperty]
        public PercentageRegister AbsoluteStateOfCharge = new PercentageRegister(Registers.AbsoluteStateOfCharge, ReadMode.All, Resource.AbsoluteStateOfCharge);
        [PrintSettingsProperty]
        public CapacityRegister RemainingCapacity = new CapacityRegister(Registers.RemainingCapacity, ReadMode.Tracking, Resource.RemainingCapacityAh);
        [PrintSettingsProperty]
        public CapacityRegister FullChargedCapacity = new CapacityRegister(Registers.FullChargeCapacity, ReadMode.All, Resource.FullChargedCapacityAh);
        [PrintSettingsProperty]
        public UInt16Register CycleCount = new UInt16Register(Registers.CycleCount, ReadMode.BatteryIdentification, Resource.CycleCount);
        public AmpereRegister AdvicedChargeCurrent = new AmpereRegister(Registers.ChargingCurrent, ReadMode.All, Resource.AdvicedChargeCurrent);
        public UInt16Register LastChargeTime = new UInt16Register(Registers.LastChargeTime, ReadMode.All, Resource.LastChargeTime);
        public UInt16Register MaximumChargeTimeInterval = new UInt16Register(Registers.MaximumChargeTimeInterval, ReadMode.All, Resource.MaximumChargeTimeInterval);
        public VoltageRegister VoltageData1 = new VoltageRegister(Registers.VoltageData1, ReadMode.All, Resource.VoltageData1);
        public VoltageRegister VoltageData2 = new VoltageRegister(Registers.VoltageData2, ReadMode.All, Resource.VoltageData2);
    }
}
