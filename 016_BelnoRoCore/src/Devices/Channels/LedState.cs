/*
 * LED modes passed with an LedColor when setting a channel's LED.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public enum LedState
    {
        Off,
        Constant,
        BlinkSlow,
        BlinkFast
    }
}
