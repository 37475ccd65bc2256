namespace BelnoRo.BMS.SmartBat
{
    /// <summary>
    /// Version nibble of the battery's SpecificationInfo register (bits 4 to 7 of register 0x1A).
    /// </summary>
    public enum SmartBatteryProtocol
    {
        SBS_1_0 = 1,
        SBS_1_1 = 2,
        SBS_1_1_PEC = 3,
    }
}
