namespace BelnoRo.Devices.Inverters.Bootloaders.V2
{
    /// <summary>
    /// Where the bootloader, the application and the EEPROM emulation lie in the controller's flash,
    /// which is erased in pages of PageSize bytes counted from BootloaderStartAddress.
    /// </summary>
    public class FlashLayout
    {
        public uint BootloaderStartAddress { get; set; }
        public int BootloaderLength { get; set; }
        public uint ApplicationStartAddress { get; set; }
        public int ApplicationLength { get; set; }
        public uint PageSize { get; set; }
        public uint EepromStartAddress { get; set; }
        public int EepromLength { get; set; }
    }
}
