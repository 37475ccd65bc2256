/*
 * Configures a demo channel's parameters and its step duration in milliseconds.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public interface IDemoChannel
    {
        void SetUsedParameters(Data.DemoParameters parameters);
        void SetStepDuration(int stepInMilliSeconds);
    }
}
