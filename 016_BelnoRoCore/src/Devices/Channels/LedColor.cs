/*
 * LED colours passed with an LedState when setting a channel's LED.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public enum LedColor
    {
        Green,
        Red,
        Orange
    }
}
