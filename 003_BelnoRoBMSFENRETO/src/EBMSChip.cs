namespace BelnoRo.BMS.FENRETO
{
    /// <summary>
    /// The chip modes the plugin offers: FENRETO is read directly on the SMBus; BGMS is a FENRETO
    /// behind a BGMS, read through the cable adapter, which has a bootloader of its own.
    /// </summary>
    public enum EBMSChip
    {
        FENRETO,
        BGMS
    }
}
