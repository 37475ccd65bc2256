/*
 * Devices a bootloader can target; Invalid is 0. IFirmwareUpdate takes these values.
 */
namespace BelnoRo.Core.Plugins
{
    public enum BootloadDevice
    {
        Invalid = 0,
        BMS = 1,
        Cable = 2
    }
}
