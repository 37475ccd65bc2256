/*
 * Buttons a channel can expose; only the start button is defined.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public enum ChannelButtons
    {
        StartButton
    }
}
