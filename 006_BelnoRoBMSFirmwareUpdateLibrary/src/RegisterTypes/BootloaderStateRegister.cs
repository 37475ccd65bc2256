/*
 * Reads the 16-bit register at Registers.BmsState and casts its raw value to the nested States
 * enum. ToString prints the resulting state name.
 */
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    internal class BootloaderStateRegister : UInt16Register
    {
        internal BootloaderStateRegister(IParentDevice dev)
            : base(dev, Registers.BmsState)
        {
        }

        internal States State => (States) Value;

        public override string ToString()
        {
            return State.ToString();
        }

        /// <summary>
        /// Members take the default values 0 to 14 in order, so raw 0 is Bootloader. A raw value
        /// outside this range still casts, and ToString then prints the number.
        /// </summary>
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
    }
}
