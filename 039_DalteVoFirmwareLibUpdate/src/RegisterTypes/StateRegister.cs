using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    class StateRegister : UInt16Register
    {
        internal StateRegister(IParentDevice dev) : base(dev, Registers.BmsState) { }
        internal enum States
        {
            Bootloader,
            Initial,
            Transport,
            Discharging,
            SafetyPause,
            ChargingPre,
            ChargingFast,
            ChargingFinalStart,
            ChargingFinalCheck,
            ChargingFinalOdd,
            ChargingFinalEven,
            ChargingFinalRelax,
            ChargingTrickle,
            Storage,
            StorageDischarge
        }

        /// <summary>
        /// Casts without a range check; a raw value of 15 or higher has no named member and prints
        /// as a number.
        /// </summary>
        internal States State => (States) Value;
        public override string ToString() => State.ToString();
    }
}
