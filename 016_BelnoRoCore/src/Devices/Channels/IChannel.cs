/*
 * Base contract for a device channel: its parent device, channel ID and names, plus helpers that
 * start named timers, one-shot or periodic, and a named thread.
 */
#region + Imports +

using BelnoRo.Core.LowLevelInterface;
using System.Threading;

#endregion

namespace BelnoRo.Core.Devices.Channels
{
    public interface IChannel
    {
        IDevice Parent { get; }
        Channel ID { get; }
        string FullName { get; }
        string Name { get; }
        string ChannelString { get; }

        JalmetecTimer StartJalmetecTimer(int dueTime, TimerCallback callback, string name);
        JalmetecTimer StartJalmetecTimer(int dueTime, int period, TimerCallback callback, string name);

        JalmetecThread StartJalmetecThread(System.Action<JalmetecThread> run, string name);
    }
}
