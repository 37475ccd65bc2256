/*
 * Option values for the cable unlocker's clock source and GPIO output speed commands.
 */
namespace BelnoRo.Core.Devices.Channels.BMS.Framers
{
    public enum ClockSourceSelection
    {
        HSI = 0xC0DE, //49374
        HSE = 0xBEEF  //48879
    }

    public enum GpioSpeedSelection
    {
        Low = 0x101,
        Medium = 0x202,
        High = 0x404
    }
}
