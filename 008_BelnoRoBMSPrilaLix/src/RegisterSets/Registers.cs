/*
 * Numeric register codes that are passed to the register constructors. The values are not
 * contiguous, so new members need their explicit code.
 */
namespace BelnoRo.BMS.PrilaLix.RegisterSets {
    public enum Registers {
        Temperature = 0x08,
        Voltage = 0x09,
        Current = 0x0a,
        AverageCurrent = 0x0b,
        RelativeStateOfCharge = 0x0d,
        AbsoluteStateOfCharge = 0x0e,
        RemainingCapacity = 0x0f,
        FullChargeCapacity = 0x10,
        CycleCount = 0x17,
        VoltageData1 = 0x24,
        VoltageData2 = 0x25,
        LastChargeTime = 0x47,
        MaximumChargeTimeInterval = 0x48,
    }
}
