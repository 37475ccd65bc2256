namespace BelnoRo.BMS.Torlerio.RegisterSets
{
    /// <summary>
    /// Smart Battery commands of the Torlerio BMS; the value is the command byte sent on the bus.
    /// </summary>
    public enum Registers
    {
        Temperature = 0x08,
        Voltage = 0x09,
        Current = 0x0a,
        AverageCurrent = 0x0b,
        RelativeStateOfCharge = 0x0d,
        AbsoluteStateOfCharge = 0x0e,
        RemainingCapacity = 0x0f,
        FullChargeCapacity = 0x10,
        ChargingCurrent = 0x14,
        CycleCount = 0x17,
        VoltageData1 = 0x24,
        VoltageData2 = 0x25,
        LastChargeTime = 0x47,
        MaximumChargeTimeInterval = 0x48,
    }

    /// <summary>
    /// A set of registers, read and exported field by field.
    /// </summary>
    public interface IRegisterSet
    {
    }

    /// <summary>
    /// A set made of custom sets, each exported in a tag of this format with its index as {0}.
    /// </summary>
    public interface IDynamicRegisterSet : IRegisterSet
    {
        string DynamicTagFormat { get; }
    }

    /// <summary>
    /// One of the sets a dynamic set is made of.
    /// </summary>
    public interface ICustomRegisterSet : IRegisterSet
    {
    }
}
