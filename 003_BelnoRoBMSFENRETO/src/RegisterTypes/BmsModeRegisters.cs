using System;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterTypes
{
    /// <summary>
    /// The state the BMS reports in its state register; 0 is the bootloader, as the firmware
    /// update library reads it. Member order gives the values: the states from Error_Over_Charge
    /// to Energy_Destruction are only reached with a charger attached.
    /// </summary>
    public enum BmsMode : ushort
    {
        Bootloader,
        Initial,
        Transport,
        Discharging,
        Error_Over_Charge,
        Charging,
        Balancing,
        Energy_Destruction,
        Error
    }

    [Serializable]
    public class BmsStateRegister : BmsRegister<BmsMode>
    {
        public BmsStateRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.State, mode, name) { }
        public override byte Length => 2;
        public BmsMode Mode => Value;
        protected override BmsMode Parse(byte[] data) => (BmsMode)BitConverter.ToUInt16(data, 0);
        protected override byte[] Compose(BmsMode value) => BitConverter.GetBytes((ushort)value);
        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// The Smart Battery mode word.
    /// </summary>
    [Serializable]
    public class BatteryModeRegister : FlagRegister
    {
        public BatteryModeRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.BatteryMode, mode, name) { }

        /// <summary>
        /// True when capacities are given in mAh, that is with the CAPACITY_MODE bit (15) clear.
        /// </summary>
        public bool CapacityMode => (Value & 0x8000) == 0;
    }

    /// <summary>
    /// The Smart Battery specification info: revision, version and the voltage and current scales.
    /// </summary>
    [Serializable]
    public class BmsProtocolRegister : FlagRegister
    {
        public BmsProtocolRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.SpecificationInfo, mode, name) { }
    }

    /// <summary>
    /// How the BMS controls the charger.
    /// </summary>
    public struct ChargeControl
    {
        public enum ChargeControlMode : ushort
        {
            ChargeControlOff,
            ChargeControlOn
        }

        public ChargeControlMode Mode;
    }

    [Serializable]
    public class ChargeControlRegister : BmsRegister<ChargeControl>
    {
        public ChargeControlRegister(IParentDevice dev, ReadMode mode, string name) : base(dev, Registers.ChargeControl, mode, name) { }
        public override byte Length => 2;
        public ChargeControl ChargeControl => Value;
        protected override ChargeControl Parse(byte[] data) => new ChargeControl { Mode = (ChargeControl.ChargeControlMode)BitConverter.ToUInt16(data, 0) };
        protected override byte[] Compose(ChargeControl value) => BitConverter.GetBytes((ushort)value.Mode);
        public override string ToString() => Value.Mode.ToString();
    }
}
