namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// What a tester kept of its last failure: missed watchdogs, where the previous program run
    /// ended and the exception it reported.
    /// </summary>
    public class DeviceErrorStatsNative
    {
        public uint MissingWatchdogs;
        public string PreviousProgramStats;
        public string Exception;
    }
}
