namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// A plugin whose stored data identifies the battery (a BMS plugin); one plugin can serve
    /// several chips and is switched to one of them before use.
    /// </summary>
    public interface IBatteryIdentificationProvider
    {
        void UsingChipMode(string chip);
    }
}
